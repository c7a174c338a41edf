/*
 * Connects UpgradePopup to the upgrade service. On each state request it resolves the popup state
 * for the current item and rebuilds or updates the trait rows for that state. It reacts to item
 * updates pushed by mail, and turns the buy and skip buttons into upgrade, skip, promotion or
 * video-ad requests. View listeners are disposed with the view; the mail subscription and the
 * pending ad and upgrade holders are released in OnRemove.
 */
using Game;
using Game.Core;
using Game.Mail;
using MVCS.Services.Player;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine.Advertisements;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Upgrade
{
    public class UpgradePopupMediator : IMediator, IMailSubscriber<ItemUpdatedMessage>
    {
        private const string VideoAdErrorTag = "videoad/error_popup";
        private const string PromotionPopupSource = "upgrage_popup";

        [Inject]
        private IUpgradeService _upgradeService;

        [Inject]
        private UpgradePopup _view;

        Holder _upgradeByVideoHolder;
        Holder _showAdHolder;

        /// <summary>
        /// Listeners are tied to the view's lifetime through DisposeWith, so OnRemove's DisposeBy
        /// drops them together.
        /// </summary>
        void IMediator.OnRegister()
        {
            _view.OnShown.MapListener(OnPopupShown).DisposeWith(_view);
            _view.OnStateRequested.MapListener(OnStateRequested).DisposeWith(_view);
            _view.OnClose.MapListener(_view.Close).DisposeWith(_view);
            _view.OnBuy.MapListener(OnBuy).DisposeWith(_view);
            _view.OnSkip.MapListener(OnSkip).DisposeWith(_view);
            MailMessenger.Subscribe<ItemUpdatedMessage>(this);
        }

        void IMediator.OnRemove()
        {
            _view.DisposeBy();
            MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);

            Holder.SafeRelease(ref _upgradeByVideoHolder);
            Holder.SafeRelease(ref _showAdHolder);
        }

        private void OnPopupShown()
        {
            var datas = TraitsCollection.CreateWithCommand(TraitCommand.Init, _view.Item, _view.TraitsSettings);
            _view.TraitDataGroup.SetData(datas);
        }

        /// <summary>
        /// Resolves a state only when the view is Undefined, and keeps any state already set by the
        /// popup or by a mail update. Every state not listed below uses TraitCommand.Set.
        /// </summary>
        private void OnStateRequested()
        {
            var from = _view.Item;

            if (_view.State == UpgradePopupState.Undefined)
            {
                _view.State = ResolveState(from, from.CloneNextLevel());
            }

            var command = TraitCommand.Set;

            switch (_view.State)
            {
                case UpgradePopupState.LevelUp:
                    command = TraitCommand.Advance;
                    break;
                case UpgradePopupState.InProgress:
                    command = TraitCommand.Progress;
                    break;
                case UpgradePopupState.EnhanceRequired:
                    command = TraitCommand.ForceMax;
                    break;
            }

            var newData = TraitsCollection.CreateWithCommand(command, from, _view.TraitsSettings);
            var group = _view.TraitDataGroup;
            // A different row count means the rows no longer match, so the list is rebuilt.
            // Otherwise each existing renderer gets its new data in order.
            if (newData.Count != group.Items.Count)
            {
                group.SetData(newData);
                return;
            }

            for (int i = 0, n = newData.Count; i < n; i++)
            {
                group.Items[i].SetData(newData[i]);
            }
        }

        /// <summary>
        /// Checks run in priority order, e.g. an item that is upgrading while the player level is
        /// too low still shows InProgress. The level requirement is read from the next-level clone.
        /// </summary>
        private UpgradePopupState ResolveState(IUpgradableItem from, IUpgradableItem to)
        {
            if (_upgradeService.IsUpgrading(from))
            {
                return UpgradePopupState.InProgress;
            }

            if (!from.IsUpgradable)
            {
                return UpgradePopupState.MaxedOut;
            }

            if (Player.level < to.MinPlayerLevel)
            {
                return UpgradePopupState.LevelRestricted;
            }
            
            if (from.NextUpgradeRank)
            {
                return UpgradePopupState.EnhanceRequired;
            }

            return UpgradePopupState.Ready;
        }

        void IMailSubscriber<ItemUpdatedMessage>.MailReceived(ItemUpdatedMessage message)
        {
            var from = _view.Item;
            var to = message.Item;

            if (!to.Id.Equals(from.Id))
            {
                return;
            }

            // A raised level triggers the level-up animation while the view still holds the old
            // item, which SetLevelUp replaces with its next-level clone. A running timer instead
            // adopts the updated item as InProgress.
            if (from.Level < to.Level)
            {
                _view.State = UpgradePopupState.LevelUp;
                OnStateRequested();
            }
            else if (to.UpgradeRestTimeSec > 0f)
            {
                _view.Item = to;
                _view.State = UpgradePopupState.InProgress;
                OnStateRequested();
            }
        }

        private void OnBuy()
        {
            switch (_view.State)
            {
                // A fast upgrade closes the popup at once. Otherwise input is blocked until the
                // service answers: a returned item switches to InProgress, and null re-enables the
                // buttons.
                case UpgradePopupState.Ready:
                    if (_upgradeService.TryToUpgradeFast(_view.Item))
                    {
                        _view.Close();
                        break;
                    }

                    _view.PlaySound(UISounds.Upgrade);
                    _view.WaitingForServer = true;
                    _upgradeService.StartUpgrade(_view.Item, _view.Source, item =>
                    {
                        if (item != null)
                        {
                            _view.Item = item;
                            _view.State = UpgradePopupState.InProgress;
                            OnStateRequested();
                        }
                        else
                        {
                            _view.WaitingForServer = false;
                        }
                    });
                    break;
                case UpgradePopupState.InProgress:
                    _view.PlaySound(UISounds.UpgradeSkip);
                    _view.WaitingForServer = true;
                    // Success only updates Source and leaves WaitingForServer set; failure
                    // re-enables the buttons.
                    _upgradeService.SkipUpgrade(_view.Item, _view.Source, item =>
                    {
                        if (item != null)
                        {
                            _view.Source = "pop-up/upgrade";
                        }
                        else
                        {
                            _view.WaitingForServer = false;
                        }
                    });
                    break;
                case UpgradePopupState.EnhanceRequired:
                    _view.Close();
                    GameUI.PromotionPopup.CreatePromotionPopup(_view.Item, PromotionPopupSource);
                    break;
                // LevelRestricted, LevelUp and Undefined have no buy action.
                case UpgradePopupState.MaxedOut:
                    _view.Close();
                    break;
            }
        }

        private void OnSkip()
        {
            // Stores both holders so OnRemove can release a pending ad or video upgrade when the
            // popup is torn down.
            _showAdHolder = PlayerContext.AdsService.ShowAd(VideoAdInGame.UpgradePopupProgress, () =>
            {
                _upgradeByVideoHolder = MenuContext.UpgradeController.UpgardeByVideo(_view.Item, VideoAdInGame.UpgradePopupProgress,
                    item =>
                    {
                        // Ignores the reply unless Holder.SafeCheck still accepts the stored
                        // holder, then releases it.
                        if (!Holder.SafeCheck(_upgradeByVideoHolder))
                        {
                            return;
                        }

                        Holder.SafeRelease(ref _upgradeByVideoHolder);
                    },
                    (status, code, message) =>
                    {
                        if (!Holder.SafeCheck(_upgradeByVideoHolder))
                        {
                            return;
                        }

                        Holder.SafeRelease(ref _upgradeByVideoHolder);
                        _view.RefreshSkipButton();
                    });
            }, result =>
            {
                // On ad failure an error dialog appears and the skip button is refreshed.
                var errorDialogParameters = new GameUI.UniversalPopupParameters()
                {
                    DialogType = GameUI.UniversalPopupParameters.PopupType.Dialog,
                    MainText = Game.Localization.Localization.GetText(VideoAdErrorTag, false),
                    HideButton = true
                };

                GameUI.UniversalPopup.Create(errorDialogParameters, null);
                _view.RefreshSkipButton();
            });
        }
    }
}
