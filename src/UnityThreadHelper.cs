using System;
using System.Collections.Generic;
using System.Threading;
using ZENRIVAN.Common.Unity;

/// <summary>
/// Hands actions from any thread to the main thread, where the helper runs them each frame.
/// </summary>
public class UnityThreadHelper : SingletonBehavior<UnityThreadHelper>
{
	private static readonly ActionDispatcher _dispatcher = new ActionDispatcher();
	private static int _mainThreadId = -1;

	public static ActionDispatcher Dispatcher
	{
		get { return _dispatcher; }
	}

	public static bool IsMainThread
	{
		get { return Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
	}

	/// <summary>Creates the helper (on the main thread) and keeps it across scene loads.</summary>
	public static void EnsureHelper()
	{
		_mainThreadId = Thread.CurrentThread.ManagedThreadId;
		Instance.MakePersistent();
	}

	private void Awake()
	{
		_mainThreadId = Thread.CurrentThread.ManagedThreadId;
	}

	private void Update()
	{
		_dispatcher.ProcessActions();
	}

	/// <summary>A queue of actions waiting for the main thread.</summary>
	public class ActionDispatcher
	{
		private readonly Queue<Action> _actions = new Queue<Action>();

		public void Dispatch(Action action)
		{
			lock (_actions)
				_actions.Enqueue(action);
		}

		/// <summary>Runs the actions queued so far; those they queue wait for the next frame.</summary>
		public void ProcessActions()
		{
			Action[] pending;
			lock (_actions)
			{
				pending = _actions.ToArray();
				_actions.Clear();
			}
			foreach (Action action in pending)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}
	}
}
