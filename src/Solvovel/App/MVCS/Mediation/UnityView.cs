/*
 * View base that hands itself to the mediation binder when Awake runs and again when it is
 * destroyed, so its mediator lives as long as the view does.
 */
using Zenject;

namespace Solvovel.App.MVCS.Mediation
{
	public class UnityView : Presenter, IView
	{
        [Inject]
        private IMediationBinder _mediationBinder;

        public UnityView()
        {}

        protected override void OnRegister()
        {
            // Without scene injection, the first Context whose container binds IMediationBinder
            // injects this view. If none is found, the field stays null and the call below throws.
            if( _mediationBinder == null )
            {
                SearchForContext();
            }
            _mediationBinder.OnAdded(this);
            base.OnRegister();
        }

        private void SearchForContext()
        {
            var contextList = FindObjectsOfType<Context>();

            foreach (var value in contextList)
            {
                bool active = value.Container.HasBinding<IMediationBinder>();
                if (active)
                {
                    value.Container.Inject(this);
                    break;
                }
            }
        }

        protected override void OnRemove()
        {
            _mediationBinder.OnRemoved(this);
            base.OnRemove();
        }
	}
}
