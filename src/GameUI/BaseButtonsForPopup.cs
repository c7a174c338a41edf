/*
 * Builds a row of popup buttons from parameter objects and keeps them in ButtonList in creation
 * order. InstantiateButton loads each prefab under this object, wires its click to an optional
 * async action and subscribes to the button's OnStarted. The first button to start launches
 * UpButtons, which waits for layout and then stretches shorter buttons to the tallest height.
 * Async actions show loading on their button, may first ask for confirmation in a separate popup,
 * and can close the parent Window. The holder that an action's execution returns is kept in
 * _holder and released on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UI_2._0.Popups;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Scripts.Utils.Extensions;

namespace GameUI
{
	public class BaseButtonsForPopup : MonoBehaviour
	{
		/// <summary>
		/// Set by the first OnButtonStarted and never cleared, so the height pass runs at most once
		/// per instance, even after Clear and new buttons.
		/// </summary>
		private Coroutine _cor;
		private float _buttonSize;
		private Window _parentPopup;
		private Game.Core.Holder _holder;

		public List<ButtonForPopup> ButtonList { get; private set; }

		protected virtual void Awake()
		{
			_parentPopup = GetComponentInParent<Window>();
		}

		protected void OnDestroy()
		{
			Game.Core.Holder.SafeRelease(ref _holder);
		}

		public virtual ButtonForPopup AddButton(ButtonForPopupParameters parameters)
		{
			if (ButtonList == null)
				ButtonList = new List<ButtonForPopup>();

			return InstantiateButton(parameters);
		}

		public virtual void SetTimer(int index, float second, System.Action OnStop)
		{
			if (ButtonList != null && index < ButtonList.Count && ButtonList[index] != null)
				ButtonList[index].SetTimer(second, OnStop);
		}

		public bool TryGetButtonByIndex(int index, out ButtonForPopup button) 
		{
			if (ButtonList != null && index >= 0 && ButtonList.Count > index) {
				button = ButtonList[index];
				return true;
			}
			button = null;
			return false;
		}

		protected virtual ButtonForPopup InstantiateButton(ButtonForPopupParameters parameters)
		{
			// The added click handler goes onto this new object p, not onto the caller's
			// parameters variable.
			ButtonForPopupParameters p = new ButtonForPopupParameters(parameters);

			string prefabPath = p.PrefabPath;
			ButtonForPopup b = null;

			if (Game.Core.MenuContext.CoreGameUI.LoadUIPrefab(ref b, prefabPath, null, gameObject.transform))
			{
				b.OnStarted += OnButtonStarted;

				if (p.ButtonAction != null)
				{
					// += keeps any OnClick already in the parameters, so both it and the action
					// handler run once Set copies p.OnClick onto the button.
					p.OnClick += BuildOnClickFor(b, p.ButtonAction);
				}

				b.Set(p);
				b.gameObject.SetActive(true);
				ButtonList.Add(b);
			}

			b.name = Extensions.SafeRemoveCloneSubstring(b.name);
			// Appends the caller's Text to the cleaned instance name so buttons can be told apart
			// in the hierarchy.
			b.name += parameters.Text;

			return b;
		}

		protected System.Action BuildOnClickFor(ButtonForPopup button, ContextActions.IAsyncButtonAction action)
		{
			// Shows the spinner, runs the action and stores its holder; the first callback hides
			// the spinner and closes the parent popup when ShouldPopupClose is set, the second
			// only hides the spinner.
			System.Action OnConfirmed = () =>
			{
				button.ShowLoading();
				_holder = action.Execute(() =>
				{
					button.HideLoading();
					if (action.ShouldPopupClose)
					{
						_parentPopup.Close();
					}
				}, button.HideLoading);
			};

			// Confirmable actions open a dialog instead; only its OK button runs OnConfirmed,
			// while Cancel has no OnClick of its own.
			return action.IsConfirmable
				? (System.Action)(() =>
				{
					UniversalPopup.Create(new UniversalPopupParameters
					{
						MainText = action.ConfirmText,
						HideButton = true,
						DialogType = UniversalPopupParameters.PopupType.DialogWithoutResources,
						Buttons = new ButtonForPopupParameters[]
						{
							new ButtonForPopupParameters
							{
								Text = Game.Localization.Localization.GetText("Cancel"),
								Sound = UISounds.Cancel
							},
							new ButtonForPopupParameters
							{
								Text = Game.Localization.Localization.GetText("OK"),
								Decision = ButtonDecisionColor.Neutral,
								OnClick = OnConfirmed,
								Sound = UISounds.Click,
							},
						},
					});
				})
				: OnConfirmed;
		}

		protected virtual IEnumerator UpButtons()
		{
			// Waits until the end of the frame so every button's RectTransform has its laid-out
			// height before it is measured.
			yield return new WaitForEndOfFrame();
			// Example: heights 80, 100 and 90 give _buttonSize 100, and the buttons at 80 and 90
			// are then forced to 100.
			_buttonSize = 0;
			for (int i = 0; i < ButtonList.Count; i++)
			{
				if (ButtonList[i].button != null)
				{
					RectTransform rt = ButtonList[i].button.transform as RectTransform; 
					if (rt.rect.height > _buttonSize)
						_buttonSize = rt.rect.height;
				}
			}

			if (_buttonSize > 0)
			{
				for (int i = 0; i < ButtonList.Count; i++)
				{
					if (ButtonList[i].button != null)
					{
						RectTransform rt = ButtonList[i].button.transform as RectTransform;
						if (rt.rect.height < _buttonSize)
						{
							// ForceHeight first disables the button's ContentSizeFitter, so the
							// fitter does not shrink it back.
							ButtonList[i].ForceHeight(_buttonSize);
						}
					}
				}
			}
		}

		public virtual void SetSpacing(float newSpacing)
		{
		}

		public virtual void Clear()
		{
			if (ButtonList == null)
				return;

			foreach (var button in ButtonList)
			{
				// Destroys each button's GameObject and then empties the list, so indices restart
				// at zero for later AddButton calls.
				Destroy(button.gameObject);
			}

			ButtonList.Clear();
		}

		protected virtual void OnButtonStarted()
		{
			if (_cor == null)
			{
				_cor = Game.Core.ApplicationContext.CoroutineRunner.Start(UpButtons());
			}
		}
	}
}
