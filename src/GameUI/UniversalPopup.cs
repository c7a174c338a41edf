/*
 * Provides a general popup window driven by UniversalPopupParameters. Create instantiates a
 * prefab, using the default path when none is given, and ResetParams applies the caption, text,
 * hide button and a rebuilt button set. The static helpers build parameters for common cases:
 * system message, opening a slot, confirmation, info text and OK with an unclickable background.
 * Every helper goes through Create. Start then picks one DialogBehaviour prefab by DialogType,
 * instantiates it and attaches it to this window. Buttons can be wrapped so a click also closes
 * the popup, and one button can supply the hide button's action.
 */
using System;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UniversalPopup : Window
    {
        private const string _openNewSlotTag = "openNewSlot";
        private const string _prefabPath = "UI/Popups/UniversalPopup";
        public const string OkTag = "OK";
        public const string CancelTag = "Cancel";

        /// <summary>
        /// Prefabs that Start chooses from by DialogType; the Default type uses BaseBehaviourPrefab
        /// instead of any of these.
        /// </summary>
        public DialogBehaviour _systemPopupBehaviour;
        public DialogBehaviour _infoPopupBehaviour;
        public DialogBehaviour _dialogPopupBehaviour;
        public DialogBehaviour _dialogWithUnclickableBgPopupBehaviour;
        public DialogBehaviour _interruptDialogsBehaviour;
        public DialogBehaviour _dialogWithoutResourcesBehaviour;

        /// <summary>
        /// Protected so subclasses such as ConfirmationPopupWithPlayerInfo can lock or unlock it.
        /// </summary>
        [SerializeField] protected GameObject _hideButton;
        [SerializeField]
        private  Text _captionText;
        [SerializeField]
        private  Text _infoText;

        public HorizontalButtonsForPopup ButtonsContainer;

        private UniversalPopupParameters _parameters;

        public override void Start()
        {
            // _parameters must already be set through Create or ResetParams. Each of the seven
            // PopupType values has its own case, so exactly one behaviour is instantiated.
            switch (_parameters.DialogType)
            {
                case UniversalPopupParameters.PopupType.Default:
                    Instantiate(BaseBehaviourPrefab).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.Dialog:
                    Instantiate(_dialogPopupBehaviour).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.DialogWithUnclickableBg:
                    Instantiate(_dialogWithUnclickableBgPopupBehaviour).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.SystemPopup:
                    Instantiate(_systemPopupBehaviour).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.InfoPopup:
                    Instantiate(_infoPopupBehaviour).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.InterruptDialogs:
                    Instantiate(_interruptDialogsBehaviour).SetParentWindow(this);
                    break;
                case UniversalPopupParameters.PopupType.DialogWithoutResources:
                    Instantiate(_dialogWithoutResourcesBehaviour).SetParentWindow(this);
                    break;
            }
        }

        public static UniversalPopup Create(UniversalPopupParameters parameters, string prefabPath = null)
        {
            // Null or empty falls back to the standard popup prefab; subclasses pass their own
            // prefab path.
            if(string.IsNullOrEmpty(prefabPath))
            {
                prefabPath = _prefabPath;
            }
            // GetComponent<UniversalPopup> also finds derived components, which is what lets
            // subclasses cast the result. Parameters are applied immediately, before Start runs.
            UniversalPopup toReturn = UIUtils.InstantinateElement(prefabPath).GetComponent<UniversalPopup>();
            toReturn.ResetParams(parameters);
            return toReturn;
        }

        public static UniversalPopup CreateSystemPopup(string textKey, string buttonKey, Action onOk)
        {
            // There is no hide button because HideButton stays false. HideAfterAnyButtonClick
            // keeps its default of true, so the single button runs onOk and then closes the popup.
            UniversalPopupParameters parameters = new UniversalPopupParameters();

            parameters.MainText = Game.Localization.Localization.GetText(textKey);
            parameters.DialogType = UniversalPopupParameters.PopupType.SystemPopup;
            parameters.Buttons = new ButtonForPopupParameters[]
                                 {
                                     new ButtonForPopupParameters
                                     {
                                         Text = Game.Localization.Localization.GetText(buttonKey, true),
                                         OnClick = onOk
                                     }
                                 };
            return Create(parameters);
        }

        public static UniversalPopup CreateOpenSlot(Action onOk)
        {
            UniversalPopupParameters parameters = new UniversalPopupParameters();
            // The button price is read from Player.nextGarageSlotPrice when the popup is created
            // and is not updated afterwards.
            parameters.MainText = Game.Localization.Localization.GetText(_openNewSlotTag);
            parameters.DialogType = UniversalPopupParameters.PopupType.Dialog;
            parameters.HideButton = true;
            // DefaultCancelButton has no OnClick, so the closing wrapper added in SetParams turns
            // it into a plain close.
            parameters.Buttons = new[]
                                 {
                                    DefaultCancelButton,
                                     new ButtonForPopupParameters
                                     {
                                         Text = Game.Localization.Localization.GetText("open", true),
                                         Decision = ButtonDecisionColor.Good,
                                         OnClick = onOk,
                                         Price = Player.nextGarageSlotPrice
                                     }
                                 };
            return Create(parameters);

        }

        /// <summary>
        /// An empty okText or cancelText falls back to the localized OK or Cancel text. Cancel is
        /// listed first and also becomes the hide action, so dismissing through the hide button
        /// runs onCancel.
        /// </summary>
        public static UniversalPopup CreateConfirmation(string captionText, string mainText, Action onOk, Action onCancel = null, string okText = "" ,string cancelText = "",ButtonDecisionColor okDecision = ButtonDecisionColor.Good)
        {
            var parameters = new UniversalPopupParameters();
            parameters.CaptionText = captionText;
            parameters.MainText = mainText;
            parameters.HideButton = true;
            parameters.DialogType =UniversalPopupParameters.PopupType.DialogWithoutResources;
            parameters.Buttons = new[]
            {
                new ButtonForPopupParameters
                {
                    OnClick = onCancel,
                    Text = string.IsNullOrEmpty(cancelText)?Localization.GetText(CancelTag,true):cancelText,
                    PropagateBehaviorOnHideClick = true,
                    Sound = UISounds.Cancel
                },
                new ButtonForPopupParameters
                    {
                        Text = string.IsNullOrEmpty(okText)?Localization.GetText(OkTag,true):okText,
                        Decision = okDecision,
                        OnClick = onOk,
                        Sound = UISounds.Click
                    }
            };
            return Create(parameters);
        }

        public static UniversalPopup CreateSimple(string mainText, Action onClick = null)
        {
            // The caption is left empty.
            return CreateSimple(string.Empty,mainText,onClick);
        }

        public static UniversalPopup CreateSimple(string captionText, string mainText, Action onClick = null)
        {
            // No buttons are given, so SetParams hides the button container; the popup is
            // dismissed through the hide button, which runs onClick via OnHideAction.
            return Create(new UniversalPopupParameters
                          {
                              CaptionText = captionText,
                              MainText = mainText,
                              HideButton = true,
                              OnHideAction = onClick,
                              DialogType = UniversalPopupParameters.PopupType.InfoPopup
                          });
        }

        public static void CreateOkWithUnclickableBackground(String message, Action onClick)
        {
            // The hide button stays hidden and the created popup is not returned.
            // HideAfterAnyButtonClick makes OK run onClick and then close.
            var parameters = new UniversalPopupParameters
            {
                CaptionText = string.Empty,
                MainText = message,
                HideButton = false,
                DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
                HideAfterAnyButtonClick = true,
                Buttons = new[]
                {
                    new ButtonForPopupParameters
                    {
                        Text = Localization.GetText(OkTag, true),
                        PropagateBehaviorOnHideClick = true,
                        OnClick = onClick,
                        Sound = UISounds.Click

                    }
                }
            };

            Create(parameters);
        }

        /// <summary>
        /// These setters write to the Text directly, unlike SetParams, which goes through
        /// SetValueToText.
        /// </summary>
        public string CaptionText
        {
            get { return _captionText.text; }
            set { _captionText.text = value; }
        }

        public string InfoText
        {
            get { return _infoText.text; }
            set { _infoText.text = value; }
        }

        /// <summary>
        /// Can be called again on a live popup; SetParams destroys the old buttons, and layout runs
        /// only after the new ones are added.
        /// </summary>
        public void ResetParams(UniversalPopupParameters parameters)
        {
            _parameters = parameters;
            SetParams();
            ButtonsContainer.SetButtonsBySides();
        }

        private void SetParams()
        {

            _hideButton.TrySetActive(_parameters.HideButton);

            _captionText.SetValueToText(_parameters.CaptionText);
            _infoText.SetValueToText(_parameters.MainText);
            // OnHideAction is only the starting value, because any button with
            // PropagateBehaviorOnHideClick replaces it, and with several such buttons the last one
            // wins.
            _onHideClicked = _parameters.OnHideAction;
            if(_parameters.Buttons == null)
            {
                // Replacing null with an empty array keeps the Length check and the loop below
                // valid, and hides the container.
                _parameters.Buttons = new ButtonForPopupParameters[0];
            }

                ButtonsContainer.gameObject.SetActive(_parameters.Buttons.Length > 0);
                // Unity's Destroy takes effect at the end of the frame, so children stay in place
                // while this index-based loop walks them.
                for (var i = 0; i < ButtonsContainer.transform.childCount; i++)
                {
                    Destroy(ButtonsContainer.transform.GetChild(i).gameObject);
                }


                foreach (var buttonParam in _parameters.Buttons)
                {
                    var i = buttonParam;
                    // The original callback is captured per iteration so each wrapper calls its
                    // own button's action and not the last one's.
                    var action = i.OnClick;
                    Action onClick = () => CallAndClose(action);
                    //if true this window closing everytime player clicks button in popup
                    if (_parameters.HideAfterAnyButtonClick)
                    {
                        i.OnClick = onClick;
                    }
                    // The hide action gets i.OnClick after any wrapping above; with
                    // HideAfterAnyButtonClick it both runs the callback and closes.
                    if (i.PropagateBehaviorOnHideClick)
                    {
                        _onHideClicked = i.OnClick;
                    }

                    ButtonsContainer.AddButton(buttonParam);
                }
        }

        private void CallAndClose(Action onClick = null)
        {
            // A null callback is allowed and the popup still closes.
            if (onClick != null)
            {
                onClick();
            }
            Close();
        }

        /// <summary>
        /// Each get returns a new instance, so callers can change it without affecting other
        /// popups; it has no OnClick of its own.
        /// </summary>
        public static ButtonForPopupParameters DefaultOkButton
        {
            get
            {
                return new ButtonForPopupParameters
                {
                    Decision = ButtonDecisionColor.Neutral,
                    Text = Localization.GetText(OkTag, true),
                    Sound = UISounds.Click
                };
            }
        }

        /// <summary>
        /// Same pattern as DefaultOkButton, with the Minor decision colour and the cancel sound.
        /// </summary>
        public static ButtonForPopupParameters DefaultCancelButton
        {
            get
            {
                return new ButtonForPopupParameters
                {
                    Decision = ButtonDecisionColor.Minor,
                    Text = Localization.GetText(CancelTag, true),
                    Sound = UISounds.Cancel
                };
            }
        }
    }
}
