/*
 * Mediates the buff info popup. On register it maps the close click to closing the view, with the
 * listener tied to the view through DisposeWith. It then passes the injected chosen buff to the
 * view's SetData.
 */
using BattleMechs.Client.Message.Buff;
using Game.Core;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Buffs
{
    public class BuffInfoPopupMediator : IMediator
    {
        [Inject(Id = "ChoosenBuffId")] private BuffInfo _buff;
        [Inject] private BuffInfoPopupView _view;

        public void OnRegister()
        {
            _view.OnCloseClick.MapListener(CloseClickHandler).DisposeWith(_view);
            
            _view.SetData(_buff);
        }

        /// <summary>
        /// Nothing needs releasing here because the close listener is tied to the view.
        /// </summary>
        public void OnRemove()
        {
        }

        private void CloseClickHandler()
        {
            _view.Close();
        }
    }
}
