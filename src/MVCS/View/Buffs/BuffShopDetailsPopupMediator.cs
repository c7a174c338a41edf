/*
 * Mediates the buff shop details popup. Its only job is to close the view when the view raises
 * OnCloseClick, with that listener tied to the view through DisposeWith.
 */
using Game.Core;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Buffs
{
    public class BuffShopDetailsPopupMediator : IMediator
    {
        [Inject] private BuffShopDetailsPopupView _view;

        public void OnRegister()
        {
            _view.OnCloseClick.MapListener(CloseClickHandler).DisposeWith(_view);
        }

        public void OnRemove()
        {
        }

        private void CloseClickHandler()
        {
            _view.Close();
        }
    }
}
