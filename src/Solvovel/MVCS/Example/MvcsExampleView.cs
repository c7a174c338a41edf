/*
 * Example UnityView with a label and a button. Clicks on the button are forwarded to
 * OnAskWhatsupClicked, and ShowWhatHappends sets the label text.
 */
namespace Solvovel.MVCS.Example
{
    using Solvovel.App.Components.Links;
    using Solvovel.App.Components.Links.Common;
    using Solvovel.App.MVCS.Mediation;
    using Solvovel.App.Utils.DisposableManagement;
    using strange.extensions.signal.impl;
    using UnityEngine.UI;
    using Solvovel.App.Utils.Extensions;

    public class MvcsExampleView: UnityView
    {
        private DisposableCollection  _disposables     = new DisposableCollection();
        private LinkNode      _links           = new LinkNode();

        public readonly Signal       OnAskWhatsupClicked     = new Signal();

        public MvcsExampleView()
        {}
        
        /// <summary>
        /// These lookups go through _links on every access and are first used after SetRoot in
        /// OnRegister.
        /// </summary>
        private Text WhatHappendText
        {
            get { return _links.GetComponent<Text>("#what-happend-text"); }
        }
        private ButtonLinks AskButton
        {
            get { return _links.RequireLinks<ButtonLinks>("#whats-up-button"); }
        }
        private Text AskButtonLabel
        {
            get { return _links.GetComponent<Text>("#whats-up-button#label"); }
        }
        
        protected override void OnRegister()
        {
            // Runs first, so the mediator is created and its OnRegister called before the links
            // root and the button listener are set up.
            base.OnRegister();
            _links.SetRoot(gameObject.transform);
            _disposables += AskButton.OnClick.MapListener(OnAskWhatsupClicked.Dispatch);

            AskButtonLabel.text = "SUP??!";
        }

        public void ShowWhatHappends(string whatHappend)
        {
            WhatHappendText.text = whatHappend;
        }

        protected override void OnRemove()
        {
            // Subscriptions are dropped before base.OnRemove notifies the binder.
            _disposables.Dispose();
            base.OnRemove();
        }
    }
}
