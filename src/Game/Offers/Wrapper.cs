/*
 * Base for objects that wrap message data. Setting Data detaches from the old value, stores the
 * new one, attaches when it is non-null, then calls OnDataChanged. Assigning the same reference
 * does nothing, so these hooks run only on a real change.
 */
using BattleMechs.Client.Message;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    public abstract class Wrapper<C>
        where C : class
    {
        private C _data;

        protected Wrapper()
        { }

        public C Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    if (_data != null)
                    {
                        DetachData();
                    }

                    _data = value;

                    if (_data != null)
                    {
                        AttachData();
                    }

                    OnDataChanged();
                }
            }
        }

        protected abstract void AttachData();

        protected abstract void DetachData();

        protected virtual void OnDataChanged()
        { }
    }
}
