using Game.Common;

namespace Game.Actor
{
	/// <summary>
	/// Состояние актера
	/// </summary>
	public enum ActorState
	{
		/// <summary>
		/// Не начат
		/// </summary>
		NotStarted,

		/// <summary>
		/// Начинается
		/// </summary>
		Starting,

		/// <summary>
		/// Активен
		/// </summary>
		Active,

		/// <summary>
		/// Неактивен
		/// </summary>
		Inactive,

		/// <summary>
		/// Уничтожен 
		/// </summary>
		Destructed
	}

	/// <summary>
	/// Components hang off headComponent as a doubly linked list through nextComponent and
	/// prevComponent.
	/// </summary>
	public interface IActor : IHasRoot, IStartable
	{
		/// <summary>
		/// состояние актера
		/// </summary>
		ActorState actorState { get; }

		/// <summary>
		/// голова компонентов актера (служебный элемент)
		/// </summary>
		IActorComponent headComponent { get; set; }

		/// <summary>
		/// текущий компонент актера (служебный элемент)
		/// </summary>
		IActorComponent currentComponent { get; set; }

		/// <summary>
		/// позиция актера
		/// </summary>
		UnityEngine.Vector3 position { get; }

		string name { get; set; }
	}

	public interface IActorDependent
	{
		/// <summary>
		/// Set-only, so the actor can be injected without exposing a getter.
		/// </summary>
		IActor actor { set; }
	}

	public interface IActorComponent : IActorDependent, IActorRelated
	{
		IActor actor { get; set; }

		/// <summary>
		/// Lifecycle callbacks from the owning actor: start, activate, deactivate, destroy.
		/// </summary>
		void OnActorStart ();

		void OnActorActivate ();

		void OnActorDeactivate ();

		void OnActorDestroy ();

		/// <summary>
		/// The links are settable, so code that inserts or removes a component must keep both
		/// neighbours consistent.
		/// </summary>
		IActorComponent nextComponent { get; set; }

		IActorComponent prevComponent { get; set; }
	}
}
