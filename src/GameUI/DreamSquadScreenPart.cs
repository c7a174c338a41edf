/*
 * Lists the dream squad's members and lets the player share a rendered snapshot of the squad. On
 * show, a list item is created under _robotBlock for each member that has a mech, and the share
 * button stays interactable only while the squad is full. Sharing runs in order: prepare the
 * squad, render a snapshot from a prefab, then hand the image to the share service. The loading
 * splash is shown at the start and hidden on failure. _holder guards the prepare callback: once it
 * is released, a late result only hides the splash.
 */
using BattleMechs.Client.Message;
using Game.Core;
using Game.Snapshot;
using UnityEngine;

namespace GameUI
{
    public class DreamSquadScreenPart : BaseUIScreenPart
    {
        [SerializeField] private Transform _robotBlock;
        [SerializeField] private UnityEngine.UI.Button _shareButton;
        /// <summary>
        /// Created on each share click and checked in the prepare callback; releasing it on hide
        /// makes SafeCheck fail for a result that arrives after the screen is gone.
        /// </summary>
        private Holder _holder;
        private const string SnapshotPrefabName = "UI/Snapshot/DreamSquadSnapshotUI";
        private SnapshotRequest _snapshotRequest;

        /// <summary>
        /// The snapshot is rendered at 1200 by 630; the squad is filled in just before each
        /// request.
        /// </summary>
        private DreamSquadSnapshotSettings _snapshotSettings =
            new DreamSquadSnapshotSettings {w = 1200, h = 630};
        
        public void OnBackButtonClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
        }

        protected override void OnShowActions()
        {
            DreamSquad squad = MenuContext.DreamSquadService.Squad;
            // The member index is passed even when earlier members were skipped. For example,
            // mechs at slots 0 and 2 create items with indices 0 and 2.
            for (int i = 0; i < squad.Members.Length; i++)
            {
                if (squad.Members[i].HasMech())
                {
                    DreamSqualListItem.Create(squad.Members[i], i, _robotBlock);
                }
            }

            MenuContext.DreamSquadService.Squad.OnMembersUpdated += OnDreamSquadMembersUpdated;
            
            // Called once directly so the share button's state is correct before any update event
            // fires.
            OnDreamSquadMembersUpdated();
            
            base.OnShowActions();
        }
        
        protected override void OnHideActions()
        {
            Holder.SafeRelease(ref _holder);
            MenuContext.DreamSquadService.Squad.OnMembersUpdated -= OnDreamSquadMembersUpdated;
            
            base.OnHideActions();
        }

        public void OnFbButtonClick()
        {
            _holder = new SimpleHolder();
            
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            // Snapshotting continues only if the holder is still valid and preparation succeeded;
            // otherwise the splash is hidden. The holder is released in both cases.
            MenuContext.DreamSquadService.PrepareDreamSquad(success => {
                if (Holder.SafeCheck(_holder) && success)
                {
                    MakeSnaphsot();
                }
                else
                {
                    MenuContext.CoreGameUI.HideLoadingSplash();
                }
                Holder.SafeRelease(ref _holder);
            });
        }
        
        private void MakeSnaphsot()
        {
            // The component is disabled while the request runs and re-enabled in
            // OnSnapshotFinished. This is separate from interactable, which
            // OnDreamSquadMembersUpdated controls.
            _shareButton.enabled = false;
            
            _snapshotSettings.Squad = MenuContext.DreamSquadService.Squad;
            _snapshotRequest = new SnapshotRequest(SnapshotPrefabName, OnSnapshotSuccess, OnSnapshotFailure,
                _snapshotSettings, gameObject, "SnapshotAgent");
            
            _snapshotRequest.Launch();
        }
        
        private void OnDreamSquadMembersUpdated()
        {
            _shareButton.interactable = MenuContext.DreamSquadService.Squad.IsFull();
        }
        
        private void OnSnapshotSuccess(SnapshotRequest sender)
        {
            Collection<IdWithString> dreamSquadForSnapshot = MenuContext.DreamSquadService.GetDreamSquadForSnapshot();
            // On a successful share, OnShareScreenshotSuccess returns to the previous screen; no
            // failure callback is given.
            MenuContext.ShareService.ShareScreenshot(PostInfo.PostType.DreamSquad, sender.Snapshot,
                dreamSquadForSnapshot, OnShareScreenshotSuccess, null);
            
            OnSnapshotFinished();
        }
        
        private void OnSnapshotFailure(SnapshotRequest sender)
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            OnSnapshotFinished();
        }
        
        private void OnSnapshotFinished()
        {
            _snapshotRequest = null;
            _shareButton.enabled = true;
        }

        private void OnShareScreenshotSuccess()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
        }
    }
}
