namespace GameUI
{
    using BattleMechs.Client.Message;
    using Game.Core;
    using Solvovel.App.Components;
    using Solvovel.App.Utils.Extensions;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Row of the quest list (the common quest element): name, description and progress of one
    /// quest, and a loading state while a request for it runs. Special quests derive from it.
    /// </summary>
    public class BaseQuestListElement : MonoBehaviour, IItemRenderer<QuestInfo>, IChangeVisible
    {
        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private GameObject _completedMark;

        [SerializeField]
        private GameObject _loadingIndicator;

        protected QuestInfo _questInfo;

        public QuestInfo Quest
        {
            get { return _questInfo; }
        }

        public void SetData(QuestInfo data)
        {
            FillQuestElementFields(data);
        }

        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        public virtual void FillQuestElementFields(QuestInfo info)
        {
            _questInfo = info;

            if (_nameText != null)
            {
                _nameText.text = info.name;
            }

            if (_descriptionText != null)
            {
                _descriptionText.text = info.description;
            }

            _completedMark.TrySetActive(info.current >= info.target);
        }

        /// <summary>
        /// The completed quest's reward button: the server finishes the quest, whose reward then
        /// shows; the row loads meanwhile.
        /// </summary>
        public void OnGetRewardClick()
        {
            SetLoadingState(true);
            MenuContext.QuestsManager.finish(_questInfo.id, quest => SetLoadingState(false), (status, code, message) => SetLoadingState(false));
        }

        protected virtual void SetLoadingState(bool value)
        {
            _loadingIndicator.TrySetActive(value);
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
