// Stand-in for Zenject (namespace Zenject): MonoInstaller, Context and SceneContext, the
// MonoBehaviours that install a scene's bindings. On Awake the scene context builds the scene
// container, injects and runs its installers (the serialized list, in order), injects the
// MonoBehaviours of its scene that have [Inject] members, creates the NonLazy bindings and calls
// Initialize on every IInitializable bound in it; on destroy it disposes every IDisposable bound in
// it, last first. As in the engine, the installers must be set before the context wakes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
	public class MonoInstaller : MonoBehaviour
	{
		[Inject]
		private DiContainer _container;

		protected DiContainer Container
		{
			get { return _container; }
		}

		public virtual void InstallBindings()
		{
		}
	}

	public abstract class Context : MonoBehaviour
	{
		[SerializeField]
		private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();

		public abstract DiContainer Container { get; }

		public IEnumerable<MonoInstaller> Installers
		{
			get { return _monoInstallers; }
			set { _monoInstallers = value == null ? new List<MonoInstaller>() : value.ToList(); }
		}

		protected void InstallInstallers(DiContainer container)
		{
			foreach (var installer in _monoInstallers)
			{
				if (installer != null)
				{
					container.Inject(installer);
					installer.InstallBindings();
				}
			}
		}
	}

	public class SceneContext : Context
	{
		private DiContainer _container;
		private List<IDisposable> _disposables = new List<IDisposable>();

		public override DiContainer Container
		{
			get { return _container; }
		}

		private void Awake()
		{
			_container = new DiContainer();
			InstallInstallers(_container);

			foreach (var root in gameObject.scene.GetRootGameObjects())
			{
				foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
				{
					if (!(behaviour is MonoInstaller) && !(behaviour is Context))
					{
						_container.Inject(behaviour);
					}
				}
			}

			_container.ResolveNonLazy();
			var initializables = _container.ResolveAllLocal<IInitializable>();
			_disposables = _container.ResolveAllLocal<IDisposable>();
			foreach (var initializable in initializables)
			{
				initializable.Initialize();
			}
		}

		private void OnDestroy()
		{
			var disposables = _disposables;
			_disposables = new List<IDisposable>();
			for (var i = disposables.Count - 1; i >= 0; i--)
			{
				// A binding to a null instance (an asset the build lacks) has nothing to dispose.
				if (disposables[i] != null)
				{
					disposables[i].Dispose();
				}
			}
		}
	}
}
