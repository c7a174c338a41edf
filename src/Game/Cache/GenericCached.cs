/*
 * Adapts CachedOperation to a delegate: the expiration goes to the base class, and each request
 * goes to the injected getter, which gets the success and error callbacks and returns that
 * request's Holder.
 */
using System;
using BattleMechs.Client;
using Game.Core;

namespace Game.Cache
{
    public class GenericCached<TData> : CachedOperation<TData> where TData : class
    {
        private readonly Func<Action<TData>, ErrorCallback, Holder> _getter;

        public GenericCached(TimeSpan cacheExpiration, Func<Action<TData>, ErrorCallback, Holder> getter) :
                base(cacheExpiration)
        {
            _getter = getter;
        }

        protected override Holder PerformRequestAsync(Action<TData> onSuccess, ErrorCallback onError)
        {
            return _getter(onSuccess, onError);
        }
    }
}
