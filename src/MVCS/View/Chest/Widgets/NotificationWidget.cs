/*
 * Displays a count as text. As a plain MonoBehaviour, it keeps its own link node and binds it to
 * its own transform the first time SetRoot runs.
 */
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class NotificationWidget : MonoBehaviour
    {
        protected LinkNode _ = new LinkNode();
        private Text Value { get { return @_.GetComponent<Text>("#value"); } }

        public void SetNotificationCount(int count)
        {
            // Binding here too lets the count be set before Awake has run.
            SetRoot();
            Value.TrySetText(count.ToString());
        }

        private void Awake()
        {
            SetRoot();
        }

        private void SetRoot()
        {
            if (_.Root == null)
            {
                _.SetRoot(gameObject.transform);
            }
        }
    }
}
