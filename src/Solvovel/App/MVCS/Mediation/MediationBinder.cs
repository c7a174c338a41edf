/*
 * Pairs view types with mediator types and creates one mediator for each live view. Bind records
 * the pair, registers the view in the context container and registers the mediator in the
 * subcontainer. OnAdded injects the view into a new mediator and calls OnRegister. OnRemoved calls
 * OnRemove and forgets the mediator.
 */
using System;
using System.Collections.Generic;
using Solvovel.App.MVCS.Installer;
using Zenject;

namespace Solvovel.App.MVCS.Mediation
{
	public class MediationBinder : IMediationBinder
	{
        [Inject(Id = MVCSInstallerKeys.ContextContainer)]
        private DiContainer _container;
        [Inject]
        private DiContainer _subContainer;

	    private Dictionary<Type, Type> _bindings = new Dictionary<Type, Type>();
        private Dictionary<IView, IMediator> _activeMeditors = new Dictionary<IView, IMediator>(); 

        public MediationBinder()
        { }

        public void Bind<TView, TMediator>()
            where TView : IView
            where TMediator : IMediator
        {
            var viewType = typeof(TView);
            var mediatorType = typeof(TMediator);

            if (!_container.HasBinding<TView>())
            {
                _container.Bind<TView>()
                    .AsTransient();
            }

            // Each view type maps to one mediator type, so binding the same view type again
            // throws.
            if (_bindings.ContainsKey(viewType))
            {
                throw new ArgumentException(string.Format("View with type [{0}] already binded!", viewType));
            }

            _bindings.Add(viewType, mediatorType);

            if (!_subContainer.HasBinding<TMediator>())
            {
                _subContainer.Bind<TMediator>()
                    .AsTransient();
            }
        }

        public void OnAdded(IView view)
        {
            var viewType = view.GetType();
            // The view's exact runtime type must have been bound. A subclass of a bound view type
            // is not matched, and the indexer throws.
            var mediatorType = _bindings[viewType];

            GetParentTypes(viewType, parentTypes);

            // The view is bound under its own type and every base type up to object, only for
            // injection into this mediator type.
            _subContainer
                .Bind(parentTypes)
                .FromInstance(view)
                .WhenInjectedInto(mediatorType)
                .NonLazy();

            var mediator = (IMediator) _subContainer.Resolve(mediatorType);

            //View could be not destroyed at scene changing
            //So, after injection we shuld unbind view type to inject it in the next scene
            parentTypes.ForEach(x => _subContainer.Unbind(x));

            // Adding the same view instance twice makes Dictionary.Add throw.
            _activeMeditors.Add(view, mediator);
            mediator.OnRegister();
        }

        /// <summary>
        /// A reused buffer; GetParentTypes clears it on each call.
        /// </summary>
        private readonly List<Type> parentTypes = new List<Type>();
        private void GetParentTypes(Type type, ICollection<Type> buffer)
        {
            buffer.Clear();
            for (var t = type; t != null; t = t.BaseType)
            {
                buffer.Add(t);
            }
        }

        /// <summary>
        /// A view never passed to OnAdded throws here.
        /// </summary>
        public void OnRemoved(IView view)
        {
            IMediator mediator;
            if (!_activeMeditors.TryGetValue(view, out mediator))
            {
                throw new ArgumentException(string.Format("Undefined mediator binding for view [{0}]", view));
            }
            mediator.OnRemove();
            _activeMeditors.Remove(view);
        }
	}
}
