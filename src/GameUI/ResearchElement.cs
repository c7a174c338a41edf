/*
 * Base class for laboratory slot views. It holds the shared labels, the slot's research info and
 * parent, and a research screen part found on demand. Fill stores the research, and OnClick
 * reports the tap to ClickDisabler.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Message;

namespace GameUI
{
	public class ResearchElement : MonoBehaviour
	{
		public Text boostPrice;
		public Text startPrice;
		public Image progressBar;
		public Text reward;
		public Text timeStatus;
		public Text action;
		public int levelAvailable = -1;

		public bool isPremium = false;
		public CommonResearchElement parent;
		public ResearchInfo researchInfo;

		private LaboratoryResearchUIScreenPart _screenPart;

		protected LaboratoryResearchUIScreenPart screenPart
		{
			get
			{
				// The screen part is found by a scene search on first use and then cached.
				if (_screenPart == null)
				{
					_screenPart = FindObjectOfType<LaboratoryResearchUIScreenPart>();
				}
				return _screenPart;
			}
		}

		public virtual void Fill(ResearchInfo research)
		{
			researchInfo = research;
		}

		public virtual void OnClick()
		{
			ClickDisabler.instance.Clicked(-1);
		}
	}
}
