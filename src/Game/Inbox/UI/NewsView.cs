/*
 * Base for views bound to a News item. Assigning a different News reference calls the subclass's
 * OnDataChanged, assigning the same reference does nothing, and Destroy removes the whole
 * GameObject.
 */
using UnityEngine;

namespace Game.Inbox.UI
{
    public abstract class NewsView : MonoBehaviour
    {
        private News _news;

        public News News
        {
            get { return _news; }
            set
            {
                if (_news != value)
                {
                    _news = value;
                    OnDataChanged();
                }
            }
        }

        protected abstract void OnDataChanged();

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
