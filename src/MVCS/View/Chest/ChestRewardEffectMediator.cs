/*
 * Closes the chest reward effect popup once the popup reports that its effect animation has
 * finished.
 */
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Zenject;

namespace MVCS.View.Chest
{
    public class ChestRewardEffectMediator : IMediator
    {
        [Inject] private ChestRewardEffectPopup _view;

        public void OnRegister()
        {
            // Bound to the view's disposables so OnRemove releases it.
            _view.AnimationFinished.MapListener(AnimationFinished).DisposeWith(_view);
        }

        public void OnRemove()
        {
            _view.DisposeBy();
        }

        private void AnimationFinished()
        {
            _view.Close();
        }
    }
}
