// Stand-in for RSG promises (C-Sharp-Promise, namespace RSG), with the cancel support this code
// calls (ICancelable.Cancel, Promise.Canceled, OnCancel). Settling runs the callbacks once, in the order they
// were added; a callback added to a settled promise runs at once. A rejection that reaches Done with
// no handler raises Promise.UnhandledException. A canceled promise never settles: later
// Resolve/Reject calls are ignored and its callbacks are dropped.
using System;
using System.Collections.Generic;

namespace RSG
{
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}

	public interface ICancelable
	{
		void Cancel();
	}

	public class ExceptionEventArgs : EventArgs
	{
		internal ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}

	public interface IPromise : ICancelable
	{
		PromiseState CurState { get; }

		IPromise Then(Action onResolved);
		IPromise Then(Func<IPromise> onResolved);
		IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);
		IPromise Catch(Action<Exception> onRejected);
		IPromise Finally(Action onComplete);
		void Done();
		void Done(Action onResolved);
		void Done(Action onResolved, Action<Exception> onRejected);
	}

	public interface IPromise<PromisedT> : ICancelable
	{
		PromiseState CurState { get; }

		IPromise<PromisedT> Then(Action<PromisedT> onResolved);
		IPromise Then(Func<PromisedT, IPromise> onResolved);
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);
		IPromise<PromisedT> Catch(Action<Exception> onRejected);
		IPromise Finally(Action onComplete);
		void Done();
		void Done(Action<PromisedT> onResolved);
		void Done(Action<PromisedT> onResolved, Action<Exception> onRejected);
	}

	/// <summary>
	/// The settling core shared by both promise kinds: state, value or error, the handlers in
	/// order, and the cancel flag.
	/// </summary>
	public abstract class PromiseBase : ICancelable
	{
		private List<KeyValuePair<Action<object>, Action<Exception>>> _handlers =
			new List<KeyValuePair<Action<object>, Action<Exception>>>();
		private object _value;
		private Exception _error;
		private bool _canceled;
		private Action _onCancel;

		public PromiseState CurState { get; private set; }

		/// <summary>
		/// Runs the action when the pending promise is canceled (at once when it already is).
		/// </summary>
		public void OnCancel(Action onCancel)
		{
			if (_canceled)
			{
				onCancel();
			}
			else if (CurState == PromiseState.Pending)
			{
				_onCancel += onCancel;
			}
		}

		protected void Settle(PromiseState state, object value, Exception error)
		{
			if (_canceled)
			{
				return;
			}
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException(
					"Attempt to settle a promise that is already in state: " + CurState);
			}
			CurState = state;
			_value = value;
			_error = error;
			var handlers = _handlers;
			_handlers = null;
			foreach (var pair in handlers)
			{
				Invoke(pair.Key, pair.Value);
			}
		}

		protected void AddHandlers(Action<object> onResolved, Action<Exception> onRejected)
		{
			if (_canceled)
			{
				return;
			}
			if (CurState == PromiseState.Pending)
			{
				_handlers.Add(new KeyValuePair<Action<object>, Action<Exception>>(onResolved, onRejected));
			}
			else
			{
				Invoke(onResolved, onRejected);
			}
		}

		private void Invoke(Action<object> onResolved, Action<Exception> onRejected)
		{
			if (CurState == PromiseState.Resolved)
			{
				onResolved(_value);
			}
			else
			{
				onRejected(_error);
			}
		}

		/// <summary>
		/// Drops a pending promise: its callbacks never run and later settling is ignored.
		/// </summary>
		public void Cancel()
		{
			if (CurState != PromiseState.Pending || _canceled)
			{
				return;
			}
			_canceled = true;
			_handlers.Clear();
			var onCancel = _onCancel;
			_onCancel = null;
			if (onCancel != null)
			{
				onCancel();
			}
		}

		/// <summary>
		/// Runs a callback; an exception it throws rejects the next promise of the chain.
		/// </summary>
		protected static bool Try(Action action, Action<Exception> reject)
		{
			try
			{
				action();
				return true;
			}
			catch (Exception ex)
			{
				reject(ex);
				return false;
			}
		}
	}

	public class Promise : PromiseBase, IPromise
	{
		public static event EventHandler<ExceptionEventArgs> UnhandledException;

		public Promise()
		{
		}

		public Promise(Action<Action, Action<Exception>> resolver)
		{
			try
			{
				resolver(Resolve, Reject);
			}
			catch (Exception ex)
			{
				Reject(ex);
			}
		}

		public void Resolve()
		{
			Settle(PromiseState.Resolved, null, null);
		}

		public void Reject(Exception ex)
		{
			Settle(PromiseState.Rejected, null, ex);
		}

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception ex)
		{
			var promise = new Promise();
			promise.Reject(ex);
			return promise;
		}

		/// <summary>
		/// A promise that is already canceled: nothing chained on it ever runs.
		/// </summary>
		public static IPromise Canceled()
		{
			var promise = new Promise();
			promise.Cancel();
			return promise;
		}

		internal static void PropagateUnhandledException(object sender, Exception ex)
		{
			var handler = UnhandledException;
			if (handler != null)
			{
				handler(sender, new ExceptionEventArgs(ex));
			}
		}

		internal void Subscribe(Action onResolved, Action<Exception> onRejected)
		{
			AddHandlers(_ => onResolved(), onRejected);
		}

		public IPromise Then(Action onResolved)
		{
			var result = new Promise();
			Subscribe(() => { if (Try(() => onResolved(), result.Reject)) result.Resolve(); }, result.Reject);
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var result = new Promise();
			Subscribe(
				() => { IPromise next = null; if (Try(() => next = onResolved(), result.Reject)) Chain(next, result); },
				result.Reject);
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			Subscribe(
				() => { IPromise<ConvertedT> next = null; if (Try(() => next = onResolved(), result.Reject)) Promise<ConvertedT>.Chain(next, result); },
				result.Reject);
			return result;
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			Subscribe(result.Resolve, ex => { if (Try(() => onRejected(ex), result.Reject)) result.Resolve(); });
			return result;
		}

		public IPromise Finally(Action onComplete)
		{
			var result = new Promise();
			Subscribe(
				() => { if (Try(() => onComplete(), result.Reject)) result.Resolve(); },
				ex => { if (Try(() => onComplete(), result.Reject)) result.Reject(ex); });
			return result;
		}

		public void Done()
		{
			Catch(ex => PropagateUnhandledException(this, ex));
		}

		public void Done(Action onResolved)
		{
			Then(onResolved).Catch(ex => PropagateUnhandledException(this, ex));
		}

		public void Done(Action onResolved, Action<Exception> onRejected)
		{
			var result = new Promise();
			Subscribe(
				() => { if (Try(() => onResolved(), result.Reject)) result.Resolve(); },
				ex => { if (Try(() => onRejected(ex), result.Reject)) result.Resolve(); });
			result.Catch(ex => PropagateUnhandledException(this, ex));
		}

		/// <summary>
		/// Settles the target as the given promise settles; a null promise resolves it.
		/// </summary>
		internal static void Chain(IPromise source, Promise target)
		{
			// When a Then callback returns null, this stub resolves the next promise, and the
			// generic Chain below resolves it with the default value. RSG instead chains onto the
			// returned promise, so a null one throws a NullReferenceException that rejects the
			// next promise.
			if (source == null)
			{
				target.Resolve();
				return;
			}
			source.Then(target.Resolve).Catch(target.Reject);
		}

		/// <summary>
		/// Resolves when every promise has resolved; rejects with the first rejection.
		/// </summary>
		public static IPromise All(params IPromise[] promises)
		{
			return All((IEnumerable<IPromise>)promises);
		}

		public static IPromise All(IEnumerable<IPromise> promises)
		{
			var list = new List<IPromise>(promises);
			var result = new Promise();
			if (list.Count == 0)
			{
				result.Resolve();
				return result;
			}
			var remaining = list.Count;
			foreach (var promise in list)
			{
				promise.Then(() =>
				{
					remaining--;
					if (remaining == 0 && result.CurState == PromiseState.Pending)
					{
						result.Resolve();
					}
				}).Catch(ex =>
				{
					if (result.CurState == PromiseState.Pending)
					{
						result.Reject(ex);
					}
				});
			}
			return result;
		}

		/// <summary>
		/// Starts each function's promise after the previous one resolved.
		/// </summary>
		public static IPromise Sequence(params Func<IPromise>[] fns)
		{
			return Sequence((IEnumerable<Func<IPromise>>)fns);
		}

		public static IPromise Sequence(IEnumerable<Func<IPromise>> fns)
		{
			IPromise chain = Resolved();
			foreach (var fn in fns)
			{
				var next = fn;
				chain = chain.Then(() => next());
			}
			return chain;
		}
	}

	public class Promise<PromisedT> : PromiseBase, IPromise<PromisedT>
	{
		public Promise()
		{
		}

		public Promise(Action<Action<PromisedT>, Action<Exception>> resolver)
		{
			try
			{
				resolver(Resolve, Reject);
			}
			catch (Exception ex)
			{
				Reject(ex);
			}
		}

		public void Resolve(PromisedT value)
		{
			Settle(PromiseState.Resolved, value, null);
		}

		public void Reject(Exception ex)
		{
			Settle(PromiseState.Rejected, null, ex);
		}

		public static IPromise<PromisedT> Resolved(PromisedT value)
		{
			var promise = new Promise<PromisedT>();
			promise.Resolve(value);
			return promise;
		}

		public static IPromise<PromisedT> Rejected(Exception ex)
		{
			var promise = new Promise<PromisedT>();
			promise.Reject(ex);
			return promise;
		}

		private void Subscribe(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			AddHandlers(value => onResolved((PromisedT)value), onRejected);
		}

		/// <summary>
		/// The result resolves with the same value once the callback has run.
		/// </summary>
		public IPromise<PromisedT> Then(Action<PromisedT> onResolved)
		{
			var result = new Promise<PromisedT>();
			Subscribe(v => { if (Try(() => onResolved(v), result.Reject)) result.Resolve(v); }, result.Reject);
			return result;
		}

		public IPromise Then(Func<PromisedT, IPromise> onResolved)
		{
			var result = new Promise();
			Subscribe(v => { IPromise next = null; if (Try(() => next = onResolved(v), result.Reject)) Promise.Chain(next, result); }, result.Reject);
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			Subscribe(
				v => { IPromise<ConvertedT> next = null; if (Try(() => next = onResolved(v), result.Reject)) Promise<ConvertedT>.Chain(next, result); },
				result.Reject);
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
		{
			var result = new Promise<ConvertedT>();
			Subscribe(v => { var converted = default(ConvertedT); if (Try(() => converted = transform(v), result.Reject)) result.Resolve(converted); }, result.Reject);
			return result;
		}

		/// <summary>
		/// A resolved value passes through; after a handled rejection the result resolves with the
		/// default value.
		/// </summary>
		public IPromise<PromisedT> Catch(Action<Exception> onRejected)
		{
			var result = new Promise<PromisedT>();
			Subscribe(result.Resolve, ex => { if (Try(() => onRejected(ex), result.Reject)) result.Resolve(default(PromisedT)); });
			return result;
		}

		public IPromise Finally(Action onComplete)
		{
			var result = new Promise();
			Subscribe(
				v => { if (Try(() => onComplete(), result.Reject)) result.Resolve(); },
				ex => { if (Try(() => onComplete(), result.Reject)) result.Reject(ex); });
			return result;
		}

		public void Done()
		{
			Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}

		public void Done(Action<PromisedT> onResolved)
		{
			Then(onResolved).Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}

		public void Done(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			var result = new Promise();
			Subscribe(
				v => { if (Try(() => onResolved(v), result.Reject)) result.Resolve(); },
				ex => { if (Try(() => onRejected(ex), result.Reject)) result.Resolve(); });
			result.Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}

		internal static void Chain(IPromise<PromisedT> source, Promise<PromisedT> target)
		{
			if (source == null)
			{
				target.Resolve(default(PromisedT));
				return;
			}
			source.Then(target.Resolve).Catch(target.Reject);
		}
	}
}
