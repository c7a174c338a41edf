/*
 * Debug bar that shows the build id, the local time derived from server time, the build config
 * name, the server balance short version and, during a match, its damage and HP settings. The text
 * is rebuilt on each Update. An optional image is tinted by the hangar client's connection state.
 * SetCanvas, Show and Hide place the bar and toggle it.
 */
using System;
using Game.Core;
using Game.Match;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class BuildInfoBar : MonoBehaviour
	{
		[SerializeField]
		private float _updatePeriod;

		[SerializeField]
		private Text _text;

		[SerializeField]
		private bool _withEOL;

		[SerializeField]
		private Image _connectionStateImage;

		private float _timePassed;

		private string _formattingPattern = "B:{0} T:{1} C:{2} SB:{3} {4}";

		private string _buildId = "UNDEF";

		protected virtual void Awake()
		{
			this._buildId = Diagnostics.NativeUtils.GetBuildId();
			if (string.IsNullOrEmpty(this._buildId))
			{
				// A null or empty build id from the native call is shown as "Release".
				this._buildId = "Release";
			}
		}

		private string MatchConfig()
		{
			// Outside a match, the match part of the text is an empty string.
			if (Match.Match.instance == null)
			{
				return string.Empty;
			}
			Match.IMatch instance = Match.Match.instance;
			// _withEOL puts each match setting on its own line; the same flag also turns '%' into
			// line breaks in the full text.
			string format = (!this._withEOL ? "\nDamage:[{0}] DisableUpdateHP:[{1}] HpMS:[{2}]" : "\nDamage:[{0}]\nDisableUpdateHP:[{1}]\nHpMS:[{2}]");
			return string.Format(format, instance.DamageCalculatedOnServer, instance.DisableClientUpdateHP, instance.UpdateHPTimeoutMillis);
		}

		public void SetCanvas(Canvas canvas)
		{
			// Passing false keeps the local layout instead of world position, and moving it to the
			// last sibling draws the bar above the canvas's other children.
			base.transform.SetParent(canvas.transform, false);
			base.transform.SetAsLastSibling();
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		private void Update()
		{
			this._timePassed -= Time.unscaledDeltaTime;
			if (this._timePassed < 0f)
			{
				this._timePassed += this._updatePeriod;
			}
			string infoText = string.Format(this._formattingPattern, new object[] { this._buildId, DateTimeConverter.CulturalStyle(ServerTimeUtils.LocalTimeFromServerTime(), "g"), BuildSettings.BuildInfo.CurrentConfigName, ApplicationContext.ServerBalanceService.ShortVersion, this.MatchConfig() });
			if (this._withEOL)
			{
				infoText = infoText.Replace("%", "\n");
			}
			this._text.text = infoText;
			if (this._connectionStateImage != null)
			{
				// Gray means there is no hangar client, or its state is not one of the three
				// listed below.
				Color stateColor = Color.gray;
				if (ApplicationContext.HangarClient != null)
				{
					switch(ApplicationContext.HangarClient.State)
					{
						case HangarClientState.CREATED:
							{
								stateColor = Color.red;
								break;
							}
						case HangarClientState.CONNECTING:
							{
								stateColor = Color.yellow;
								break;
							}
						case HangarClientState.READY:
							{
								stateColor = Color.green;
								break;
							}
					}
				}
				this._connectionStateImage.color = stateColor;
			}
		}
	}
}
