using System;
using System.Collections;
using System.Collections.Generic;
using Game.Mail;
using UnityEngine;
using Object = UnityEngine.Object;
using Game.Core;

namespace GameUI
{
	public class CoroutineRunner : Service, ICoroutineRunner 
	{
		// Resources/Core/CoroutineApiProvider - расположение префаба

		private const string _coroutineApiProviderPrefabPath         = "Core/CoroutineApiProvider";
		private Game.Core.CoroutineApiProvider      _coroutineApiProvider;
		/// <summary>
		/// Maps the handle returned by Start to the routine it runs; only routines that got past
		/// their first step are kept.
		/// </summary>
		private Dictionary<Coroutine, IEnumerator>  _coroutines      = new Dictionary<Coroutine, IEnumerator> ();
		public  List<IEnumerator>                   coroutines       {
			get { return new List<IEnumerator> (_coroutines.Values); }
		}
		#region Service impl

		public override void Begin ()
		{
			// The provider prefab must exist under Resources, or Instantiate fails and Start will
			// later throw.
			GameObject pr       = (GameObject)Resources.Load(_coroutineApiProviderPrefabPath);
			GameObject instance = GameObject.Instantiate(pr);
			_coroutineApiProvider = instance.GetComponent<Game.Core.CoroutineApiProvider>();
		}

		public override void End ()
		{
			StopAll ();
			_coroutineApiProvider.Release ();
			_coroutineApiProvider = null;
		}

		#endregion

		#region CoroutineRunner impl

		/// <summary>
		/// Запускает корутину, при запуске отправлет об этом сообщение CoroutineCollectionUpdated
		/// Подписчики получат сообщение через метод MailReceived
		/// </summary>
		/// <returns>
		/// Возвращает объект Coroutine, который можно использовать для остановки запуска через Stop
		/// </returns>
		/// <param name='coroutine'>
		/// Корутина
		/// </param>
		public Coroutine Start (IEnumerator coroutine)
		{
			if(_coroutineApiProvider != null)
			{
				CoroutineWrapperParam param = new CoroutineWrapperParam();
				// StartCoroutine runs the wrapper up to its first yield at once, so param.started
				// is already known on return.
				Coroutine coroutineToKeep = _coroutineApiProvider.StartCoroutine(CoroutineWrapper(coroutine, param));
				if (param.started)
				{
					// The key is set after the wrapper has started; a routine that finished in its
					// first step never gets a key and is never added.
					param.key = coroutineToKeep;
					AddCoroutine(coroutineToKeep, coroutine);
				}
				return coroutineToKeep;
			}
			else 
			{
				// Start before Begin or after End throws rather than silently dropping the
				// routine.
				throw new System.InvalidOperationException("CoroutineApiProvider not initialized");
			}
		}

		/// <summary>
		/// Останавливает корутину, при этом отправляет об этом сообщение CoroutineCollectionUpdated
		/// </summary>
		/// <param name='key'>
		/// Объект Coroutine, который можно получить при вызове метода Start
		/// </param>
		public void Stop (Coroutine key)
		{
			if (_coroutineApiProvider != null)
			{
				// Removing here is needed because a stopped wrapper never reaches its own removal
				// code.
				_coroutineApiProvider.StopCoroutine(key);
			    RemoveCoroutine(key);
			}
		}

        /// <summary>
        /// Выполняет переданый делегат в следующем кадре
        /// </summary>
        /// <param name="action"></param>
        public Coroutine ExecuteAtNextFrame(System.Action action)
        {
            return action != null ? Start(ExecuteAtNextFrameCoroutine(action)) : null;
        }

        /// <summary>
        /// Выполняет переданый делегат в конце следующего кадра
        /// </summary>
        /// <param name="action"></param>
        public Coroutine ExecuteAtEndOfFrame(System.Action action)
        {
            return action != null ? Start(ExecuteAtEndOfFrameCoroutine(action)) : null;
        }

        /// <summary>
        /// Execute after seconds
        /// </summary>
        /// <param name="action"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public Coroutine ExecuteAtEndOfTime(System.Action action, float seconds)
        {
            return action != null ? Start(ExecuteAtEndOfTimeCoroutine(action, seconds)) : null;
        }


		#endregion

		private bool SafeMoveNext (IEnumerator coroutine)
		{
			try
			{
				return coroutine.MoveNext ();   
			}
			catch (Exception e)
			{
				// An exception is logged and ends the routine, so the wrapper stops and removes
				// its entry.
				Debug.LogException (e);
				return false;
			}
		}

		private class CoroutineWrapperParam
		{
			public bool started;
			public Coroutine key;
		}

        private IEnumerator CoroutineWrapper (IEnumerator coroutine, CoroutineWrapperParam param)
        {
            if (SafeMoveNext(coroutine))
            {
                param.started = true;
                do
                {
                    yield return coroutine.Current;
                }
                while (SafeMoveNext(coroutine));
            }
			// Removes the entry when the routine ends on its own; each removal posts a collection
			// update.
			if (param.started)
			{
				RemoveCoroutine (param.key);
			}
        }

		private void AddCoroutine (Coroutine key, IEnumerator coroutine)
		{
			_coroutines.Add(key, coroutine);
			OnCollectionUpdated();
		}

		private void RemoveCoroutine (Coroutine key)
		{
			IEnumerator c;
			if (_coroutines.TryGetValue (key, out c))
			{
				_coroutines.Remove (key);
				OnCollectionUpdated();
			}
		}

		private void OnCollectionUpdated()
		{
			MailMessenger.AddMessageToInbox (new CoroutineCollectionUpdated());
		}

		private void StopAll ()
		{
			// The keys are copied first because Stop removes entries from the dictionary during
			// the loop.
			List<Coroutine> keys = new List<Coroutine>(_coroutines.Keys);
			int akek = keys.Count;
			if (akek > 0)
			{
			    for(int i = 0; i < keys.Count; i++)
			    {
					Stop (keys [i]);
			    }
			}
		}

	    /// <summary>
		/// Ожидает один кадр и затем выполняет заданный делегат
		/// </summary>
		private IEnumerator ExecuteAtNextFrameCoroutine (System.Action action) 
		{
			yield return null;
            action();
		}

        /// <summary>
        /// Ожидает конца текущего кадра и затем выполняет заданный делегат
        /// </summary>
        private IEnumerator ExecuteAtEndOfFrameCoroutine (System.Action action) 
        {
            yield return new WaitForEndOfFrame();
            action();
        }

		private IEnumerator ExecuteAtEndOfTimeCoroutine (System.Action action, float seconds)
		{
			yield return new WaitForSeconds (seconds);
			action ();
		}

	    public static IEnumerator ExecuteAfterSecondsCoroutine(System.Action action, float delay)
	    {
            yield return new WaitForSeconds(delay);
            action();
	    }

	    public Coroutine ExecuteAfterSeconds(System.Action action, float delay)
	    {
            // Unlike the other Execute methods, a null action is not checked and throws when the
            // delay ends.
            IEnumerator enumerator = ExecuteAfterSecondsCoroutine(action, delay);
            return Start(enumerator);
	    }
	}

    /// <summary>
    /// Сообщает о том, что состав корутин, запущеных через CoroutineRunner был изменен
    /// </summary>
    public class CoroutineCollectionUpdated : MailMessage
    {
        /// <summary>
        /// Sent as an immediate notification with an id made from the type name, so all such
        /// messages share one id.
        /// </summary>
        public CoroutineCollectionUpdated():base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(CoroutineCollectionUpdated).ToString()))
        {
        }
    }
}
