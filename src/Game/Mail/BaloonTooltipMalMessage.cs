/*
 * Carries a balloon tooltip request: a localization key, an idle duration, an image flag and an
 * optional click callback.
 */
using System;

namespace Game.Mail
{
	public class BaloonTooltipMalMessage : MailMessage
	{
        /// <summary>
        /// Uses the parameterless MailMessage constructor, so no storage type or message id is
        /// passed here.
        /// </summary>
        public BaloonTooltipMalMessage(string key, float idleDuration, bool showImage = false, Action onClick = null)
		{
			LocalizationKey = key;
			IdleDuration = idleDuration;
		    ShowImage = showImage;
		    OnClick = onClick;
		}

		public string LocalizationKey
		{
			get;
			protected set;
		}

		public float IdleDuration
		{
			get;
			protected set;
		}

	    public bool ShowImage { get; private set; }

        public Action OnClick { get; private set; }
	}
}
