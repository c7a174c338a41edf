/*
 * Mediates the buff conflict popup. On register it wires the close and buy clicks to handlers tied
 * to the view through DisposeWith. It then looks up the currently active buff and the new buff in
 * the shop service, using the ids in the injected conflict message, and passes both to the view.
 * Buying closes the popup and asks the service to replace the active buff with the new one.
 */
using System;
using BattleMechs.Client.Message.Buff;
using Game.Core;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Buffs
{
    public class BuffConflictPopupMediator : IMediator
    {
        [Inject(Id = "ConflictedBuffIds")] private BuffActivateConflictMessage _conflictMessage;
        [Inject] private BuffConflictPopupView _view;
        [Inject] private IBuffShopService _service;
        private BuffInfo _active;
        private BuffInfo _conflict;

        public void OnRegister()
        {
            _view.OnCloseClick.MapListener(CloseClickHandler).DisposeWith(_view);
            _view.OnBuyClick.MapListener(BuyClickHandler).DisposeWith(_view);

            // Both buffs are looked up once, at register time. Both SetData and the buy handler
            // read their members.
            _active =
                _service.Find(x => x.Id.Equals(_conflictMessage.CurrentBuffId.id));
            _conflict =
                _service.Find(x => x.Id.Equals(_conflictMessage.NewBuffId.id));

            _view.SetData(_active, _conflict);
        }

        public void OnRemove()
        {
        }

        private void CloseClickHandler()
        {
            _view.Close();
        }

        private void BuyClickHandler()
        {
            _view.Close();
            // Replace uses the ids of the buffs found at register time, even if the service has
            // changed since.
            _service.Replace(_active.Id, _conflict.Id);
        }
    }
}
