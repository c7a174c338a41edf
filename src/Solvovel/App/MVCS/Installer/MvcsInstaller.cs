/*
 * Zenject installer that registers the container under the ContextContainer id, then installs
 * MediationBinder and SignalCommandBinder, each in its own subcontainer, before running the
 * subclass hook Install.
 */
using Solvovel.App.MVCS.Commands;
using Solvovel.App.MVCS.Mediation;
using Zenject;

namespace Solvovel.App.MVCS.Installer
{
    public class MvcsInstaller : MonoInstaller
    {
        protected IMediationBinder _mediatorBinder;
        protected ICommandBinder _commandBinder;

        public override void InstallBindings()
        {
            // Binders inject this id to reach the outer container, while their plain DiContainer
            // injection gets their subcontainer.
            Container.Bind<DiContainer>()
                .WithId(MVCSInstallerKeys.ContextContainer)
                .FromInstance(Container)
                .AsSingle();

            _mediatorBinder = InstallSystem<MediationBinder>();
            _commandBinder = InstallSystem<SignalCommandBinder>();

            Install();
        }

        protected virtual void Install()
        {
        }

        public TSystem InstallSystem<TSystem>()
        {
            // The system is single inside its subcontainer and is exposed outside by its
            // interfaces and its own type.
            Container.BindInterfacesAndSelfTo<TSystem>()
                .FromSubContainerResolve()
                .ByMethod(
                    subContainer => subContainer.BindInterfacesAndSelfTo<TSystem>().AsSingle()
                )
                .AsSingle();

            return Container.Resolve<TSystem>();
        }
	}
}
