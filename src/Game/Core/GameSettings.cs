/*
 * Base for persisted settings: subclasses implement Save and call OnUpdated after a change, which
 * passes the instance to the onUpdated delegate when one is attached.
 */
using System;

namespace Game.Core
{
    public abstract class GameSettings
    {
        #region Public members

        public Action<GameSettings> onUpdated { get; set; }

        #endregion

        #region Setup

        protected GameSettings()
        {
        }

        public abstract void Save();
        #endregion

        #region Protected members

        protected void OnUpdated()
        {
            if (onUpdated != null)
                onUpdated(this);
        }

        #endregion
    }
}
