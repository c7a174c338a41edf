/*
 * Base for model-driven views that ties model display to the GameObject's Unity lifecycle: Awake
 * runs Startup, enabling runs OnShow, disabling runs OnHide and destruction runs Cleanup. SetModel
 * swaps models, replaying OnHide and OnShow when the view is already visible and initialized;
 * otherwise the new model appears on the next enable. ModelChanged lets OnShow skip rebuilding
 * when the model is unchanged since the last show.
 */
using UnityEngine;

namespace Game.Offers.UI
{
    [DisallowMultipleComponent]
    public abstract class View<M> : MonoBehaviour where M : class
    {
        public bool Active
        {
            get { return gameObject.activeSelf; }
        }

        public bool Visible
        {
            get { return gameObject.activeInHierarchy; }
        }

        public void SetModel(M mode)
        {
            // Reference comparison, so setting the same instance again does nothing.
            if (_model != mode)
            {
                if (Visible && _initialized)
                {
                    HideModel();
                }
                _model = mode;
                _modelChanged = true;
                if (Visible && _initialized)
                {
                    ShowModel();
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        private void Awake()
        {
            Startup();
            _initialized = true;
        }

        private void OnEnable()
        {
            ShowModel();
        }

        private void OnDisable()
        {
            HideModel();
        }

        private void OnDestroy()
        {
            Cleanup();
        }

        protected M _model;

        protected bool ModelChanged
        {
            get { return _modelChanged; }
        }

        private void ShowModel()
        {
            OnShow();
            // Cleared after OnShow returns, so the next show without a SetModel call sees false.
            _modelChanged = false;
        }

        private void HideModel()
        {
            OnHide();
        }

        protected virtual void Startup()
        {
        }

        protected virtual void Cleanup()
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        private bool _initialized;
        /// <summary>
        /// Starts true so the first OnShow builds even if SetModel was never called.
        /// </summary>
        private bool _modelChanged = true;
    }
}
