/*
 * Level-up popup that lists the features, mechs and items unlocked at the last level-up. The first
 * OnShow deactivates the popup and runs CachingCoroutine on the application's coroutine runner,
 * behind a loading splash. That coroutine creates one list element per frame, then reactivates the
 * popup, sets the header and switches to a compact layout if the content fits.
 * OnScrollPositionChanged drives the arrows and fades, and OnHide fires the level-up tooltip
 * trigger.
 */
using Extensions = Scripts.Utils.Extensions;
using Solvovel.App.Utils.Extensions;
using static Scripts.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
namespace GameUI
{
	public class LevelUpPopup : Window
	{
		private const string PrefabPath = "UI/Popups/LevelUpPopup";
		[SerializeField] private RectTransform _window;
		[SerializeField] private Text _title;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private GameObject _scrollbar;
		[SerializeField] private RectTransform _content;
		[SerializeField] private RectTransform _levelBlock;
		[SerializeField] private RectTransform _featuresBlock;
		[SerializeField] private RectTransform _mechsBlock;
		[SerializeField] private RectTransform _equipmentsBlock;
		[SerializeField] private GameObject _topArrow;
		[SerializeField] private GameObject _bottomArrow;
		[SerializeField] private CanvasGroup _topFade;
		[SerializeField] private CanvasGroup _bottomFade;
		private const string LevelUpWindowHeaderTag = "level_up/window_header";
		/// <summary>
		/// Set only when the build finishes, so later OnShow calls return without rebuilding.
		/// </summary>
		private bool _alreadyFilled = false;
		public static LevelUpPopup Create()
		{
			return UIUtils.InstantinateElement(PrefabPath).GetComponent<LevelUpPopup>();
		}
		public override void OnShow()
		{
			if (_alreadyFilled)
			{
				return;
			}
			UISoundsController.instance.PlaySound(UISounds.LevelUp);
			// The popup stays hidden while it is being built. The external runner is used because
			// an inactive MonoBehaviour cannot run its own coroutines.
			gameObject.SetActive(false);
			Game.Core.ApplicationContext.CoroutineRunner.Start(CachingCoroutine(() =>
			{
				gameObject.SetActive(true);
				base.OnShow();
				_title.text = Game.Localization.Localization.GetFormattedText(LevelUpWindowHeaderTag, true, Player.level);
				EmptyLevelUpListElement.Create(Player.lastLevelUpInfo, _levelBlock);
				// Forcing a canvas update makes the content and viewport heights reflect the new
				// elements before they are compared.
				Canvas.ForceUpdateCanvases();
				if (_content.rect.height <= _scrollRect.GetComponent<RectTransform>().rect.height)
				{
					SetModeCompact();
				}
				_alreadyFilled = true;
			}));
		}
		public override void OnHide()
		{
			Game.Core.MenuContext.OfferTooltipsService.Initiate("TRIGGER_LEVEL_UP");
			base.OnHide();
		}
		public void MoveTo(float value)
		{
			_content.anchoredPosition = _content.anchoredPosition + new Vector2(0, value);
		}
		public void OnScrollPositionChanged(Vector2 pos)
		{
			// pos is the normalized scroll position, where y = 1 is the top: the top arrow hides
			// above 0.9 and the bottom arrow hides below 0.1.
			_topArrow.SetActive(pos.y < 0.9f);
			_bottomArrow.SetActive(pos.y > 0.1f);
			// The top fade is min(1, (1 - y) * 10): y = 0.95 gives 0.5, and any y at or below 0.9
			// gives 1. The bottom fade is y * 10, so y = 0.05 gives 0.5.
			_topFade.alpha = (1f - pos.y) * 10f > 1f ? 1f : (1f - pos.y) * 10f;
			_bottomFade.alpha = pos.y * 10f;
		}
		private void SetModeCompact()
		{
			var size = _window.sizeDelta;
			// The window shrinks by the viewport's spare height: a 600 viewport holding 400 of
			// content makes the window 200 shorter.
			size.y -= _scrollRect.GetComponent<RectTransform>().rect.height - _content.rect.height;
			_window.sizeDelta = size;
			_scrollRect.enabled = false;
			_scrollbar.SetActive(false);
			_topArrow.SetActive(false);
			_bottomArrow.SetActive(false);
		}
		private IEnumerator CachingCoroutine(System.Action onFinished)
		{
			Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash();
			foreach (var feature in Player.lastLevelUpInfo.unlockedFeatures)
			{
				// Each block is activated only when its loop has at least one entry, so empty
				// categories stay hidden.
				_featuresBlock.gameObject.SetActive(true);
				FeatureLevelUpListElement.Create(feature, _featuresBlock);
				yield return new WaitForEndOfFrame();
			}
			foreach (var mech in Player.lastLevelUpInfo.unlockedMechs)
			{
				_mechsBlock.gameObject.SetActive(true);
				MechLevelUpListElement.Create(mech, _mechsBlock);
				yield return new WaitForEndOfFrame();
			}
			foreach (var equip in Player.lastLevelUpInfo.unlockedItems)
			{
				_equipmentsBlock.gameObject.SetActive(true);
				EquipmentLevelUpListElement.Create(equip, _equipmentsBlock);
				yield return new WaitForEndOfFrame();
			}
			// The extra frame lets the last element settle before the splash is removed and the
			// callback measures the layout.
			yield return new WaitForEndOfFrame();
			Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
			onFinished();
		}
	}
}
