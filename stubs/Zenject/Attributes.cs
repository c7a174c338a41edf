// Stand-in for Zenject (dependency injection for Unity, namespace Zenject): the [Inject] attribute
// and the interfaces the container and its callers use.
using System;

namespace Zenject
{
	/// <summary>
	/// Marks a field, property, method or constructor to be filled by the container; Id picks a
	/// binding made WithId, and Optional leaves the member as it is when nothing is bound.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
		| AttributeTargets.Constructor | AttributeTargets.Parameter)]
	public class InjectAttribute : Attribute
	{
		public object Id { get; set; }

		public bool Optional { get; set; }
	}

	/// <summary>
	/// Initialize is called once the container is built and its non-lazy bindings exist.
	/// </summary>
	public interface IInitializable
	{
		void Initialize();
	}

	public interface IValidatable
	{
		void Validate();
	}

	public interface IFactory<TParam1, TValue>
	{
		TValue Create(TParam1 param);
	}

	public class ZenjectException : Exception
	{
		public ZenjectException(string message) : base(message)
		{
		}

		public ZenjectException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
