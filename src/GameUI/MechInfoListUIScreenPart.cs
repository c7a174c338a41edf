/*
 * Extends the mech list view with an info panel for the selected mech: a shield row showing health
 * points, a speed row and, when the mech has an ability name, a separator and an ability row. The
 * rows are created through robotInfoPanel on the first fill with a non-null mech; after that only
 * their text or image changes, so repeated selections reuse the same rows. Snaps of the 3D list
 * and OnMechSelected both lead to FillMechInfo, which subclasses may override. After filling,
 * OnMechSelected calls the SaveState hook. UpdateMechInfo first reloads the selected mech from the
 * player's garage by id.
 */
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class MechInfoListUIScreenPart : MechsListViewUIScreenPart
	{
		public BaseInfoPanel robotInfoPanel;

		#region Mech Info

		[SerializeField]
		private ItemNameAndLevelBlock _mechInfoUi;
		/// <summary>
		/// Cached rows that stay null until FillBaseMechInfo first creates them.
		/// </summary>
		private BaseInfoPanelElement _sheildIcon;
		private BaseInfoPanelElement _speedIcon;

		private BaseInfoPanelElement _abilitySeparator;
		private BaseInfoPanelElement _abilityIcon;

		#endregion Mech Info

		public Image infoPanelBack;
		public float[] infoPanelBackWidth;

		protected virtual void FillMechInfo(MechFullInfo mech)
		{
			FillBaseMechInfo(mech);
		}

		protected void FillBaseMechInfo(MechFullInfo mech)
		{
			if (_mechInfoUi != null)
			{
				_mechInfoUi.Set(mech);
			}

			// A null mech still reaches _mechInfoUi.Set above, but the icon rows keep their
			// previous values.
			if (mech == null)
			{
				return;
			}

			if (_sheildIcon == null)
			{
				// Health and speed are formatted with RoundRule.Ceiling, which rounds them up.
				_sheildIcon = AddMechInfo("UI/Icons/Params/ch_Shield", UIUtils.GetStringForBigValues(mech.HealthPoints, UIUtils.RoundRule.Ceiling));
			}
			else
			{
				_sheildIcon.SetText(UIUtils.GetStringForBigValues(mech.HealthPoints, UIUtils.RoundRule.Ceiling));
			}

			if (_speedIcon == null)
			{
				_speedIcon = AddMechInfo("UI/Icons/Params/ch_Speed", UIUtils.GetStringForBigValues(mech.Speed, UIUtils.RoundRule.Ceiling) + " " + Localization.GetText("m/s"));
			}
			else
			{
				_speedIcon.SetText(UIUtils.GetStringForBigValues(mech.Speed, UIUtils.RoundRule.Ceiling) + " " + Localization.GetText("m/s"));
			}

			string abilityTranslationKey = mech.GetAbilityName();
			string abilityIconPath = string.Format("UI/Icons/Params/{0}", mech.GetAbilityIcon());

			// When there is no ability name, the separator and the ability row are deactivated
			// rather than destroyed, so the next mech that has an ability can reactivate them.
			if (!string.IsNullOrEmpty(abilityTranslationKey))
			{
				if (_abilitySeparator == null)
				{
					_abilitySeparator = AddInfoSeparator();
				}

				_abilitySeparator.gameObject.SetActive(true);
			}
			else
			{
				if (_abilitySeparator != null)
				{
					_abilitySeparator.gameObject.SetActive(false);
				}
			}

			if (!string.IsNullOrEmpty(abilityTranslationKey))
			{
				if (_abilityIcon == null)
				{
					_abilityIcon = AddMechInfo(abilityIconPath, Localization.GetText(abilityTranslationKey));
				}

				// A newly created row already has its image and text from AddMechInfo; after that,
				// both are rewritten only when infoIcon's object name differs from the computed
				// path.
				if (_abilityIcon.infoIcon.name != abilityIconPath)
				{
					_abilityIcon.SetImage(abilityIconPath);
					_abilityIcon.SetText(Localization.GetText(abilityTranslationKey));
				}

				_abilityIcon.gameObject.SetActive(true);
			}
			else
			{
				if (_abilityIcon != null)
				{
					_abilityIcon.gameObject.SetActive(false);
				}
			}
		}

		protected virtual void SaveState()
		{

		}

		protected virtual void ClearSavedState()
		{

		}

		protected virtual void ActivateSavedMode()
		{

		}

		protected override void RefreshMechsInfo()
		{
			base.RefreshMechsInfo();
			UpdateMechInfo();
		}

		protected virtual void UpdateMechInfo()
		{
			if (_selectedMech == null)
			{
				FillMechInfo(null);
				return;
			}

			// Fetched again by id so that the panel shows the garage's current data for the mech,
			// not the object held from the earlier selection.
			_selectedMech = Player.garage.GetMechInfoById(_selectedMech.Id);

			if (_mechsList3D != null)
			{
				_mechsList3D.SelectMechAndSnap(_selectedMech.Id);
			}

			FillMechInfo(_selectedMech);
		}

		protected virtual BaseInfoPanelElement AddMechInfo(string iconPath, string paramValue)
		{
			var param = robotInfoPanel.AddElement("UI/InfoElements/RobotInfoElement");
			param.SetImage(iconPath);
			param.SetText(paramValue);
			return param;
		}

		protected virtual void AddMechInfoIcon(string iconPath)
		{
			BaseInfoPanelElement param = robotInfoPanel.AddElement("UI/InfoElements/RobotInfoIcon");
			param.SetImage(iconPath);
		}

		protected virtual void AddMechSlotInfo(int slotsCount, string iconPath, string nameText)
		{
			if (slotsCount <= 0)
			{
				return;
			}

			var slot = robotInfoPanel.AddElement("UI/InfoElements/RobotSlotInfoElement");
			slot.SetImage(iconPath);
			// For example, a name key that translates to "Missile" with slotsCount 3 gives
			// "Missile x3".
			slot.SetText(string.Format("{0} x{1}", Localization.GetText(nameText, true), slotsCount));
		}

		protected virtual BaseInfoPanelElement AddInfoSeparator()
		{
			return robotInfoPanel.AddElement("UI/InfoElements/RobotInfoSeparator");
		}

		protected virtual void SetInfoBackSizeForSlots(int amountOfSlots)
		{
			var rect = (RectTransform)infoPanelBack.transform;
			float newInfoPanelBackSize = 496f;
			// The slot count is clamped to the range from 1 to the array length and then used as a
			// one-based index. With 4 widths and 6 slots this reads infoPanelBackWidth[3]; with 0
			// slots it reads infoPanelBackWidth[0].
			amountOfSlots = Mathf.Clamp(amountOfSlots, 1, infoPanelBackWidth.Length);
			newInfoPanelBackSize = infoPanelBackWidth[amountOfSlots - 1];
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newInfoPanelBackSize);
		}

		protected override void On3DListSnapped(Garage3DMechList list3D)
		{
			// The start and the end of a snap both select the list's current snappedIndex.
			SelectMech(list3D.snappedIndex);
		}

		protected override void On3DListStartSnapping(Garage3DMechList list3D)
		{
			SelectMech(list3D.snappedIndex);
		}

		protected override void OnMechSelected()
		{
			base.OnMechSelected();

			FillMechInfo(_selectedMech);

			SaveState();
		}
	}
}
