/*
 * Routes mail messages to subscribers by message type. Immediate notifications go to listeners at
 * once. Other messages are deduplicated by Id, kept in a stored list, queued, and handed out from
 * a coroutine at frame ends. Delivery walks from a message's runtime type up through its base
 * types, so a subscriber to a base class also receives derived messages. Stored messages stay
 * until marked as read, and every coroutine start requeues all of them, so newly subscribed code
 * also gets earlier mail.
 */
namespace Game.Mail
{
    using Game.Core;
    using Game.Logs;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Assertions;
    using Solvovel.App.Utils.DisposableManagement;

    public static class MailMessenger
    {
        static Coroutine _updateCoroutine = null;
        static List<MailMessage> _storedMessages = new List<MailMessage>();
        static List<MailMessage> _messageDeliveringQueue = new List<MailMessage>();
        /// <summary>
        /// Used as a set of every Id ever accepted for storage; ids are never removed, so a message
        /// with an Id already seen is dropped even after it was read.
        /// </summary>
        static SortedList<string, object> _receivedMailIds = new SortedList<string, object>();
        static Dictionary<Type, IMailListener> _listeners = new Dictionary<Type, IMailListener>();

        private interface IMailListener
        {
            void MailReceived(MailMessage message);
            Type GetMailType();
            void Clear();
            string GetDebugSubscribers();
        }

        private class MailListener<T> : IMailListener where T : MailMessage
        {
            List<IMailSubscriber<T>> _subscribers = new List<IMailSubscriber<T>>();
            List<IMailSubscriber<T>> _subscribersCopy = new List<IMailSubscriber<T>>();

            /// <summary>
            /// This is a list, so subscribing twice means two calls per message, and Unsubscribe
            /// removes only one occurrence.
            /// </summary>
            public void Subscribe(IMailSubscriber<T> subscriber)
            {
                _subscribers.Add(subscriber);
            }

            public void Unsubscribe(IMailSubscriber<T> subscriber)
            {
                _subscribers.Remove(subscriber);
            }

            public void MailReceived(MailMessage message)
            {
                // Dispatch iterates a snapshot, so subscribers may subscribe or unsubscribe from
                // inside their callback without disturbing the loop.
                _subscribersCopy.Clear();
                for (int i = 0; i < _subscribers.Count; ++i)
                {
                    _subscribersCopy.Add(_subscribers[i]);
                }

                // Deliver only calls the listener for a type in the message's own hierarchy, so
                // this cast does not yield null there.
                T typedMessage = message as T;
                for (int i = 0; i < _subscribersCopy.Count; ++i)
                {
                    // Skips a subscriber removed by an earlier callback in this same pass;
                    // subscribers added during the pass wait for the next message.
                    if (_subscribers.Contains(_subscribersCopy[i]))
                    {
                        // A throwing subscriber is ignored so that the rest still receive the
                        // message.
                        try
                        {
                            _subscribersCopy[i].MailReceived(typedMessage);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                _subscribersCopy.Clear();
            }

            public void Clear()
            {
                _subscribersCopy.Clear();
                _subscribers.Clear();
            }

            public Type GetMailType()
            {
                return typeof (T);
            }

            public string GetDebugSubscribers()
            {
                string res = string.Empty;
                foreach (IMailSubscriber<T> sub in _subscribers)
                {
                    res += string.Format("{0}\n", sub.GetType());
                }
                // Stays empty for a listener with no subscribers, so WriteDebugInfo leaves it out;
                // otherwise a mail-type heading precedes one subscriber type per line.
                if (!string.IsNullOrEmpty(res))
                {
                    res = string.Format("_____{0}_____\n{1}", GetMailType(), res);
                }
                return res;
            }   
        }

        public static void AddMessageToInbox(MailMessage message)
        {
            if (message.MailType == MailMessage.StorageType.IMMEDIATE_NOTIFICATION)
            {
                // Delivered synchronously and not stored, so only current subscribers see it and
                // FindMessages never returns it.
                Deliver(message);
            }
            else
            {
                if (!_receivedMailIds.ContainsKey(message.Id))
                {
                    _receivedMailIds.Add(message.Id, null);
                    // The message is queued before the coroutine starts but stored after it, so
                    // the coroutine's initial copy of the stored list does not queue it a second
                    // time.
                    _messageDeliveringQueue.Add(message);
                    StartCallbacksCoroutine();
                    _storedMessages.Add(message);
                }
            }
        }

        public static void MarkMessageIsProcessed(TwoStepDispatchedMail message, bool isProcessed)
        {
            message.OnMarkIsProcessed(isProcessed);
        }

        public static void MarkMessageAsRead(MailMessage message) 
        {
            MarkMessageAsRead(message, null, null);
        }

        public static void MarkMessageAsRead(MailMessage message, Action OnSuccess, Action OnError)
        {
            message.OnMarkedAsRead(OnSuccess, OnError);
            // The message leaves the stored list whether or not the read callbacks later succeed,
            // and its Id stays recorded.
            _storedMessages.Remove(message);
        }

        public static void Subscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage
        {
            Type type = typeof(T);
            if (!_listeners.ContainsKey(type))
            {
                _listeners.Add(type, new MailListener<T>());
            }
            (_listeners[type] as MailListener<T>).Subscribe(subscriber);
            // When no run is active, starting one here replays all stored messages to every
            // current subscriber of matching types, not only to the new one.
            StartCallbacksCoroutine();
        }

        public static void Unsubscribe<T>(IMailSubscriber<T> subscriber) where T : MailMessage
        {
            Type type = typeof(T);
            if (_listeners.ContainsKey(type))
            {
                (_listeners[type] as MailListener<T>).Unsubscribe(subscriber);
            }
        }

        public static void ForceDeliverMessages()
        {
            // While a run is active, stored messages are appended to its queue directly, even ones
            // still queued; otherwise a fresh start copies them itself.
            if (_updateCoroutine != null)
            {
                for (int i = 0; i < _storedMessages.Count; i++)
                {
                    _messageDeliveringQueue.Add(_storedMessages[i]);
                }
            }
            else
            {
                StartCallbacksCoroutine();
            }
        }

        public static IEnumerable<T> FindMessages<T>() where T : MailMessage
        {
            List<T> res = new List<T>();
            for (int i = 0; i < _storedMessages.Count; i++)
            {
                if (_storedMessages[i] is T)
                {
                    res.Add((T)_storedMessages[i]);
                }
            }
            return res;
        }

        public static void ClearSubscribers()
        {
            foreach (IMailListener listener in _listeners.Values)
            {
                listener.Clear();
            }
            _listeners.Clear();
        }

        public static string WriteDebugInfo()
        {
            string res = string.Empty;
            foreach (IMailListener listener in _listeners.Values)
            {
                string subscribersInfo = listener.GetDebugSubscribers();
                if (!string.IsNullOrEmpty(subscribersInfo))
                {
                    res +=  string.Format("{0} \n", subscribersInfo);
                }
            }
            return res;
        }

        static IEnumerator ReceiveCoroutine()
        {
            for (int i = 0; i < _storedMessages.Count; i++)
            {
                _messageDeliveringQueue.Add(_storedMessages[i]);
            }
            // Each pass waits for the frame end, then delivers everything queued at that moment.
            // Example: with A, B, C queued, last is C and all three go out, while a D queued by
            // A's subscriber waits for the next frame.
            while (_messageDeliveringQueue.Count > 0)
            {
                yield return new WaitForEndOfFrame();
                if (_messageDeliveringQueue.Count > 0)
                {
                    DeliverMessages(_messageDeliveringQueue[_messageDeliveringQueue.Count - 1]);
                }
            }
            // The handle is cleared only once the queue is empty, which lets the next
            // StartCallbacksCoroutine begin a new run.
            _updateCoroutine = null;
        }

        static void StartCallbacksCoroutine()
        {
            // With nothing to deliver the routine would end inside Start, after which the finished
            // routine would be kept as running and no later mail delivered.
            if (_updateCoroutine == null && (_storedMessages.Count > 0 || _messageDeliveringQueue.Count > 0))
            {
                _updateCoroutine = App.Instance.FindController<GameUI.CoroutineRunner>().Start(ReceiveCoroutine());
            }
        }

        static void DeliverMessages(MailMessage last)
        {
            MailMessage cur = null;
            // Stops at the first queue entry that is the same object as last; a message marked
            // processed is removed without delivery but stays in the stored list.
            while (cur != last)
            {
                cur = _messageDeliveringQueue[0];
                _messageDeliveringQueue.RemoveAt(0);
               
                if (!cur.IsProcessed())
                {
                    Deliver(cur);
                }
            }
        }

        static void Deliver(MailMessage message)
        {
            Type type = message.GetType();
            // Example: a SquadInviteMailMessage reaches the listeners for SquadInviteMailMessage,
            // then InviteMailMessage, then MailMessage; the walk stops before object, and
            // interfaces are never matched.
            while (type != typeof(object))
            {
                IMailListener listener = null;
                if (_listeners.TryGetValue(type, out listener))
                {
                    try
                    {
                        listener.MailReceived(message);
                    }
                    catch (Exception)
                    {
                    }
                }
                type = type.BaseType;
            }
        }

        public static IDisposable SubscribeAsDisposable<T>(IMailSubscriber<T> subscriber) where T : MailMessage
        {
            Subscribe(subscriber);

            return new DeferredDisposable(() => Unsubscribe(subscriber));
        }
    }
}
