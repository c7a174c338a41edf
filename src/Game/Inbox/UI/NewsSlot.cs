/*
 * List item for a News entry that hosts at most one NewsView made from a Resources prefab. When
 * Data changes, the current view is destroyed and, for non-null data, a new one is loaded from the
 * path built out of the item's Template. The sys panel is hidden while a view is open and shown
 * again when it closes. SetSlideWithTiles clears Data and opens the tiles prefab with no news
 * bound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(LayoutElement))]
    public class NewsSlot : GameUI.ListItemView<News>
    {
        [SerializeField] private GameObject _sysPanel;
        [SerializeField] private string _slideWithTilesPrefabPath;
        [SerializeField] private string _slideTemplatesPath;

        private NewsView _view;

        protected override void OnDataChanged()
        {
            CloseView();
            if (Data != null)
            {
                // For example, with _slideTemplatesPath "UI/News" and Template "YouTube", the
                // prefab path becomes "UI/News/YouTubeSlide".
                OpenNewsView(MakePrefabPath(Data.Template), Data);
            }
        }

        public News News { get { return Data; } }
        public T GetView<T>() where T : NewsView
        {
            return _view as T;
        }

        public void SetPreferredSize(float w, float h)
        {
            LayoutElement layoutElement = GetComponent<LayoutElement>();

            // Negative sizes are clamped to zero.
            layoutElement.preferredWidth = Math.Max(w, 0.0f);
            layoutElement.preferredHeight = Math.Max(h, 0.0f);
        }

        public void SetSlideWithTiles()
        {

            Data = null;
            OpenNewsView(_slideWithTilesPrefabPath, null);
        }

        private void OnDestroy()
        {
            CloseView();
        }

        private void ShowSysPanel()
        {
            _sysPanel.gameObject.SetActive(true);
        }

        private void HideSysPanel()
        {
            _sysPanel.gameObject.SetActive(false);
        }

        private void OpenNewsView(string prefabPath, News news)
        {
            // Only one view at a time; a caller must CloseView before opening another.
            if (_view != null)
            {
                return;
            }

            UnityEngine.Object prefab = Resources.Load(prefabPath);
            // If no prefab is found, no view is created and the sys panel is left as it was.
            if (prefab == null)
            {
                return;
            }

            // The prefab must be a GameObject with a NewsView component on its root.
            NewsView view = (Instantiate(prefab) as GameObject).GetComponent<NewsView>();
            // News is assigned before parenting, so the view's OnDataChanged runs before it sits
            // under this slot.
            view.News = news;
            view.transform.SetParent(transform, false);

            _view = view;

            HideSysPanel();
        }

        private void CloseView()
        {
            if (_view == null)
            {
                return;
            }

            _view.Destroy();
            _view = null;

            ShowSysPanel();
        }

        private string MakePrefabPath(string template)
        {
            return string.Format("{0}/{1}Slide", _slideTemplatesPath, template);
        }
    }
}
