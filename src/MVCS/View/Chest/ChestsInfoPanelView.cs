/*
 * Regular-chest info panel that switches between a waiting state and a chest-available state. On
 * register it resolves its button, timer, notification counter, animator, chest icon and glow
 * under the "#chestExistAnimation" node, and forwards button clicks as OnOpenRegularChests.
 * SetData stores the latest status message and redraws it, and OnEnable redraws the stored one
 * again. With at least one chest the panel shows the count, sets the HasChest animator bool and
 * lights the glow; otherwise it shows the timer. SetDeltaTime feeds that timer independently of
 * the stored message.
 */
using BattleMechs.Client.Message.Chest;
using Game.Core;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Chest
{
    public class ChestsInfoPanelView : UnityView
    {
        [HideInInspector] public readonly Signal OnOpenRegularChests = new Signal();
        /// <summary>
        /// Public so a view-side trigger can request a status reload, which ChestsInfoPanelMediator
        /// maps to a refresh.
        /// </summary>
        [HideInInspector] public readonly Signal OnUpdateRegularChests = new Signal();

        private Animator _animator;
        private ButtonLinks _openRegularChestsScreenButtonLink;

        private TimerWidget _timerWidget;
        private NotificationWidget _notificationWidget;
        private RegularChestStatusMessage _data;
        private readonly LinkNode _rootLinkNode = new LinkNode();

        /// <summary>
        /// Animator parameter hash computed once per instance instead of hashing the "HasChest"
        /// string on each state change.
        /// </summary>
        private readonly int _hasChestHash = Animator.StringToHash("HasChest");

        private ChangeIconById _chestIcon;
        private GameObject _chestGlow;

        protected override void OnRegister()
        {
            // The link node must be rooted before the lookups. All paths go through
            // "#chestExistAnimation", the object that also carries the animator.
            _rootLinkNode.SetRoot(transform);

            _openRegularChestsScreenButtonLink = _rootLinkNode.RequireLinks<ButtonLinks>("#chestExistAnimation#openRegularChestsButton");
            _openRegularChestsScreenButtonLink.OnClick.MapListener(OnOpenRegularChests.Dispatch)
                .DisposeWith(this);
            
            _timerWidget = _rootLinkNode.GetComponent<TimerWidget>("#chestExistAnimation#timerWidget");
            _notificationWidget = _rootLinkNode.GetComponent<NotificationWidget>("#chestExistAnimation#notificationWidget");

            _animator = _rootLinkNode.GetComponent<Animator>("#chestExistAnimation");
            _chestIcon = _rootLinkNode.GetComponent<ChangeIconById>("#chestExistAnimation#openRegularChestsButton");
            _chestGlow = _rootLinkNode.GetGameObject("#chestExistAnimation#chestGlow");

            // Unlike the battle panel, base registration runs after the children are resolved.
            base.OnRegister();
        }

        protected override void OnRemove()
        {
            base.OnRemove();
            // Releases everything registered with DisposeWith(this), such as the button click
            // mapping.
            this.DisposeBy();
        }

        public void SetData(RegularChestStatusMessage chestStatus)
        {
            _data = chestStatus;
            UpdateChestSubViews(_data);
        }

        /// <summary>
        /// Re-enabling the panel reapplies the stored state, so the animator bool, glow and widgets
        /// are set again. Before any data arrives, _data is null and nothing happens.
        /// </summary>
        private void OnEnable()
        {
            UpdateChestSubViews(_data);
        }

        /// <summary>
        /// Expects a non-null RegularChestInfoLite whenever data is non-null; the mediator only
        /// passes such messages. For example, CurrentCount 2 shows the counter at 2 with the glow,
        /// and 0 shows the timer.
        /// </summary>
        private void UpdateChestSubViews(RegularChestStatusMessage data)
        {
            if (data == null)
            {
                return;
            }
            
            // The icon is switched by chest type in both states.
            ChangeIconById.Change(data.RegularChestInfoLite.ChestType, _chestIcon.gameObject);

            if (data.RegularChestInfoLite.CurrentCount > 0)
            {
                SetRegularChestExistsState(data.RegularChestInfoLite.CurrentCount);
            }
            else
            {
                SetWaitingState();
            }
        }

        private void SetWaitingState()
        {
            _timerWidget.TrySetActive(true);
            _notificationWidget.TrySetActive(false);

            _animator.SetBool(_hasChestHash, false);
            _chestGlow.gameObject.SetActive(false);
        }

        private void SetRegularChestExistsState(int chestCurrentCount)
        {
            _timerWidget.TrySetActive(false);
            _notificationWidget.TrySetActive(true);
            
            _notificationWidget.SetNotificationCount(chestCurrentCount);

            _animator.SetBool(_hasChestHash, true);
            _chestGlow.gameObject.SetActive(true);
        }

        /// <summary>
        /// The value is the remaining time to the next chest from the service. It is passed to the
        /// timer's end-time setter on every late update.
        /// </summary>
        public void SetDeltaTime(float newDeltaTime)
        {
            _timerWidget.SetServerEndTime(newDeltaTime);
        }
    }
}
