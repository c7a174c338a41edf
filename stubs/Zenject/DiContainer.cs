// Stand-in for Zenject (namespace Zenject): a working dependency injection container with the
// binding forms this code uses. A binding maps contract types (and an optional id) to a way of
// getting the value: an instance, a new object of a concrete type (once per container with
// AsSingle, each time with AsTransient), or a subcontainer built by a method. WhenInjectedInto
// limits a binding to members of one type. Resolving looks in this container first and then in
// its parents; [Inject] fields, properties and methods (with Id and Optional) are filled after
// the constructor runs, base class members first. Every container resolves DiContainer to itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
	public class DiContainer
	{
		private readonly DiContainer _parent;
		private readonly List<Binding> _bindings = new List<Binding>();
		private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
		private readonly HashSet<Type> _singletonsInProgress = new HashSet<Type>();

		public DiContainer() : this(null)
		{
		}

		public DiContainer(DiContainer parent)
		{
			_parent = parent;
			Bind<DiContainer>().FromInstance(this);
		}

		#region binding

		public ConcreteIdBinder Bind<TContract>()
		{
			return Bind(typeof(TContract));
		}

		public ConcreteIdBinder Bind(Type contractType)
		{
			return Bind(new[] { contractType });
		}

		public ConcreteIdBinder Bind(IEnumerable<Type> contractTypes)
		{
			var binding = new Binding(this, contractTypes.ToList());
			_bindings.Add(binding);
			return new ConcreteIdBinder(binding);
		}

		/// <summary>
		/// Binds every interface of the type and the type itself to one binding, so AsSingle gives
		/// the same instance for all of them.
		/// </summary>
		public ConcreteIdBinder BindInterfacesAndSelfTo<T>()
		{
			return BindInterfacesAndSelfTo(typeof(T));
		}

		public ConcreteIdBinder BindInterfacesAndSelfTo(Type type)
		{
			var contracts = new List<Type>(type.GetInterfaces());
			contracts.Add(type);
			var binder = Bind(contracts);
			binder.To(type);
			return binder;
		}

		public ConcreteIdBinder Rebind<TContract>()
		{
			Unbind<TContract>();
			return Bind<TContract>();
		}

		public ConcreteIdBinder RebindId<TContract>(object id)
		{
			UnbindId<TContract>(id);
			return Bind<TContract>().WithId(id);
		}

		/// <summary>
		/// Removes this container's bindings of the contract that have no id; parents keep theirs.
		/// </summary>
		public bool Unbind<TContract>()
		{
			return UnbindId(typeof(TContract), null);
		}

		public bool Unbind(Type contractType)
		{
			return UnbindId(contractType, null);
		}

		public bool UnbindId<TContract>(object id)
		{
			return UnbindId(typeof(TContract), id);
		}

		private bool UnbindId(Type contractType, object id)
		{
			var found = false;
			foreach (var binding in _bindings.ToList())
			{
				if (Equals(binding.Id, id) && binding.ContractTypes.Remove(contractType))
				{
					found = true;
					if (binding.ContractTypes.Count == 0)
					{
						_bindings.Remove(binding);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// True when this container or a parent has a binding of the contract with no id.
		/// </summary>
		public bool HasBinding<TContract>()
		{
			return FindNearest(new InjectContext(typeof(TContract), null, null, false)).Count > 0;
		}

		#endregion

		#region resolving

		public TContract Resolve<TContract>()
		{
			return (TContract)Resolve(typeof(TContract));
		}

		public object Resolve(Type contractType)
		{
			return Resolve(new InjectContext(contractType, null, null, false));
		}

		/// <summary>
		/// Every value bound to the contract under the id, in this container and its parents.
		/// </summary>
		public List<TContract> ResolveIdAll<TContract>(object id)
		{
			return ResolveAll(new InjectContext(typeof(TContract), id, null, true)).Cast<TContract>().ToList();
		}

		internal List<object> ResolveAll(InjectContext context)
		{
			var result = new List<object>();
			for (var container = this; container != null; container = container._parent)
			{
				foreach (var binding in container.Matches(context))
				{
					result.Add(binding.GetInstance(context.ContractType));
				}
			}
			return result;
		}

		internal object Resolve(InjectContext context)
		{
			var matches = FindNearest(context);
			if (matches.Count == 0)
			{
				if (context.Optional)
				{
					return null;
				}
				throw new ZenjectException(string.Format("Unable to resolve '{0}'{1}{2}.", context.ContractType,
					context.Id == null ? string.Empty : " with id '" + context.Id + "'",
					context.ObjectType == null ? string.Empty : " while injecting into '" + context.ObjectType + "'"));
			}
			if (matches.Count > 1)
			{
				throw new ZenjectException(string.Format("Found multiple matches when only one was expected for type '{0}'{1}.",
					context.ContractType, context.Id == null ? string.Empty : " with id '" + context.Id + "'"));
			}
			return matches[0].GetInstance(context.ContractType);
		}

		/// <summary>
		/// The matches of the nearest container that has any.
		/// </summary>
		private List<Binding> FindNearest(InjectContext context)
		{
			for (var container = this; container != null; container = container._parent)
			{
				var matches = container.Matches(context).ToList();
				if (matches.Count > 0)
				{
					return matches;
				}
			}
			return new List<Binding>();
		}

		private IEnumerable<Binding> Matches(InjectContext context)
		{
			return _bindings.Where(b => b.ContractTypes.Contains(context.ContractType) && Equals(b.Id, context.Id)
				&& (b.WhenInjectedInto == null
					|| (context.ObjectType != null && b.WhenInjectedInto.IsAssignableFrom(context.ObjectType))));
		}

		#endregion

		#region creating and injecting

		/// <summary>
		/// Creates a new object of the type with its constructor arguments and [Inject] members
		/// filled from this container; the object is not bound.
		/// </summary>
		public T Instantiate<T>()
		{
			return (T)Instantiate(typeof(T));
		}

		internal object Instantiate(Type type)
		{
			var instance = Construct(type);
			Inject(instance);
			return instance;
		}

		internal object Construct(Type type)
		{
			if (type.IsAbstract || type.IsInterface)
			{
				throw new ZenjectException(string.Format("Cannot instantiate abstract type '{0}'.", type));
			}
			var constructor = ChooseConstructor(type);
			if (constructor == null)
			{
				return Activator.CreateInstance(type, true);
			}
			var args = constructor.GetParameters().Select(p => ResolveParameter(p, type)).ToArray();
			try
			{
				return constructor.Invoke(args);
			}
			catch (TargetInvocationException e)
			{
				throw new ZenjectException(string.Format("Error while constructing '{0}'.", type), e.InnerException);
			}
		}

		private static ConstructorInfo ChooseConstructor(Type type)
		{
			var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var marked = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false));
			if (marked != null)
			{
				return marked;
			}
			var publicOnes = constructors.Where(c => c.IsPublic).ToArray();
			if (publicOnes.Length == 0)
			{
				return constructors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			}
			return publicOnes.OrderBy(c => c.GetParameters().Length).First();
		}

		private object ResolveParameter(ParameterInfo parameter, Type objectType)
		{
			var attribute = parameter.GetCustomAttribute<InjectAttribute>();
			var context = new InjectContext(parameter.ParameterType,
				attribute == null ? null : attribute.Id, objectType, attribute != null && attribute.Optional);
			var value = Resolve(context);
			if (value == null && parameter.HasDefaultValue)
			{
				return parameter.DefaultValue;
			}
			return value;
		}

		/// <summary>
		/// Fills the object's [Inject] fields and properties, then calls its [Inject] methods,
		/// walking from the base class down.
		/// </summary>
		public void Inject(object injectable)
		{
			var objectType = injectable.GetType();
			var info = InjectTypeInfo.Get(objectType);
			foreach (var field in info.Fields)
			{
				var attribute = field.GetCustomAttribute<InjectAttribute>();
				var value = Resolve(new InjectContext(field.FieldType, attribute.Id, objectType, attribute.Optional));
				if (value != null || !attribute.Optional)
				{
					field.SetValue(injectable, value);
				}
			}
			foreach (var property in info.Properties)
			{
				var attribute = property.GetCustomAttribute<InjectAttribute>();
				var value = Resolve(new InjectContext(property.PropertyType, attribute.Id, objectType, attribute.Optional));
				if (value != null || !attribute.Optional)
				{
					property.SetValue(injectable, value);
				}
			}
			foreach (var method in info.Methods)
			{
				var args = method.GetParameters().Select(p => ResolveParameter(p, objectType)).ToArray();
				try
				{
					method.Invoke(injectable, args);
				}
				catch (TargetInvocationException e)
				{
					throw new ZenjectException(string.Format("Error in inject method '{0}.{1}'.", method.DeclaringType, method.Name), e.InnerException);
				}
			}
		}

		/// <summary>
		/// The one instance of the type in this container, made on first use; it is stored before
		/// its [Inject] members are filled, so members may refer back to it.
		/// </summary>
		internal object GetSingleton(Type concreteType)
		{
			object instance;
			if (_singletons.TryGetValue(concreteType, out instance))
			{
				return instance;
			}
			if (!_singletonsInProgress.Add(concreteType))
			{
				throw new ZenjectException(string.Format("Circular dependency while constructing '{0}'.", concreteType));
			}
			try
			{
				instance = Construct(concreteType);
			}
			finally
			{
				_singletonsInProgress.Remove(concreteType);
			}
			_singletons[concreteType] = instance;
			Inject(instance);
			return instance;
		}

		/// <summary>
		/// Creates the values of the bindings marked NonLazy, in the order they were made.
		/// </summary>
		internal void ResolveNonLazy()
		{
			foreach (var binding in _bindings.ToList())
			{
				if (binding.NonLazy && binding.ContractTypes.Count > 0)
				{
					binding.GetInstance(binding.ContractTypes[0]);
				}
			}
		}

		/// <summary>
		/// Every value of this container (not its parents) bound to the contract with no id.
		/// </summary>
		internal List<T> ResolveAllLocal<T>()
		{
			var context = new InjectContext(typeof(T), null, null, true);
			return Matches(context).ToList().Select(b => b.GetInstance(typeof(T))).Cast<T>().Distinct().ToList();
		}

		#endregion
	}

	/// <summary>
	/// The [Inject] members of a type, base class members first; found once per type.
	/// </summary>
	internal class InjectTypeInfo
	{
		private static readonly Dictionary<Type, InjectTypeInfo> Cache = new Dictionary<Type, InjectTypeInfo>();

		public readonly List<FieldInfo> Fields = new List<FieldInfo>();
		public readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
		public readonly List<MethodInfo> Methods = new List<MethodInfo>();

		public static InjectTypeInfo Get(Type type)
		{
			InjectTypeInfo info;
			lock (Cache)
			{
				if (!Cache.TryGetValue(type, out info))
				{
					info = new InjectTypeInfo(type);
					Cache[type] = info;
				}
			}
			return info;
		}

		private InjectTypeInfo(Type type)
		{
			var hierarchy = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				hierarchy.Insert(0, t);
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
				| BindingFlags.DeclaredOnly;
			foreach (var t in hierarchy)
			{
				Fields.AddRange(t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), false)));
				Properties.AddRange(t.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute), false)));
				Methods.AddRange(t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), false)));
			}
		}
	}

	internal class InjectContext
	{
		public InjectContext(Type contractType, object id, Type objectType, bool optional)
		{
			ContractType = contractType;
			Id = id;
			ObjectType = objectType;
			Optional = optional;
		}

		public Type ContractType { get; private set; }

		public object Id { get; private set; }

		/// <summary>
		/// The type of the object whose member is being injected; null for a direct Resolve.
		/// </summary>
		public Type ObjectType { get; private set; }

		public bool Optional { get; private set; }
	}

	internal enum BindingScope
	{
		Transient,
		Single
	}

	internal class Binding
	{
		private DiContainer _subContainer;
		private object _subContainerSingle;
		private bool _hasSubContainerSingle;

		public Binding(DiContainer container, List<Type> contractTypes)
		{
			Container = container;
			ContractTypes = contractTypes;
		}

		public DiContainer Container { get; private set; }

		public List<Type> ContractTypes { get; private set; }

		public object Id { get; set; }

		public Type ConcreteType { get; set; }

		public bool HasInstance { get; set; }

		public object Instance { get; set; }

		public Action<DiContainer> SubContainerInstaller { get; set; }

		public BindingScope Scope { get; set; }

		public bool NonLazy { get; set; }

		public Type WhenInjectedInto { get; set; }

		public object GetInstance(Type contractType)
		{
			if (HasInstance)
			{
				return Instance;
			}
			if (SubContainerInstaller != null)
			{
				return GetFromSubContainer(contractType);
			}
			var concreteType = ConcreteType ?? contractType;
			return Scope == BindingScope.Single ? Container.GetSingleton(concreteType) : Container.Instantiate(concreteType);
		}

		/// <summary>
		/// The subcontainer is a child of the binding's container, made and installed once.
		/// </summary>
		private object GetFromSubContainer(Type contractType)
		{
			if (Scope == BindingScope.Single && _hasSubContainerSingle)
			{
				return _subContainerSingle;
			}
			if (_subContainer == null)
			{
				_subContainer = new DiContainer(Container);
				SubContainerInstaller(_subContainer);
			}
			var value = _subContainer.Resolve(ConcreteType ?? contractType);
			if (Scope == BindingScope.Single)
			{
				_subContainerSingle = value;
				_hasSubContainerSingle = true;
			}
			return value;
		}
	}

	/// <summary>
	/// The fluent syntax that finishes a binding.
	/// </summary>
	public class ConcreteIdBinder
	{
		private readonly Binding _binding;

		internal ConcreteIdBinder(Binding binding)
		{
			_binding = binding;
		}

		public ConcreteIdBinder WithId(object id)
		{
			_binding.Id = id;
			return this;
		}

		public ConcreteIdBinder To<TConcrete>()
		{
			return To(typeof(TConcrete));
		}

		internal ConcreteIdBinder To(Type concreteType)
		{
			_binding.ConcreteType = concreteType;
			return this;
		}

		public ConcreteIdBinder FromInstance(object instance)
		{
			_binding.HasInstance = true;
			_binding.Instance = instance;
			return this;
		}

		public SubContainerBinder FromSubContainerResolve()
		{
			return new SubContainerBinder(_binding, this);
		}

		public ConcreteIdBinder AsSingle()
		{
			_binding.Scope = BindingScope.Single;
			return this;
		}

		public ConcreteIdBinder AsTransient()
		{
			_binding.Scope = BindingScope.Transient;
			return this;
		}

		public ConcreteIdBinder WhenInjectedInto(Type targetType)
		{
			_binding.WhenInjectedInto = targetType;
			return this;
		}

		/// <summary>
		/// The value is created when the context builds the container, not on first use.
		/// </summary>
		public void NonLazy()
		{
			_binding.NonLazy = true;
		}
	}

	public class SubContainerBinder
	{
		private readonly Binding _binding;
		private readonly ConcreteIdBinder _binder;

		internal SubContainerBinder(Binding binding, ConcreteIdBinder binder)
		{
			_binding = binding;
			_binder = binder;
		}

		/// <summary>
		/// The method installs the subcontainer's bindings; the contract is resolved from it.
		/// </summary>
		public ConcreteIdBinder ByMethod(Action<DiContainer> installerMethod)
		{
			_binding.SubContainerInstaller = installerMethod;
			return _binder;
		}
	}
}
