/*
 * Shows the current promo as a list of rows with a countdown. Each show records an analytics click
 * and asks the promo controller to sync. When the sync finishes, the content is cleared and one
 * row is built for each configured PromoElementInfo, and a timer then runs once per second while
 * the screen stays shown. When the countdown reaches zero the screen goes back to the garage;
 * hiding clears the shown flag and stops the timer.
 */
using System.Collections;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BankPromoPart : BaseUIScreenPart
    {
        /// <summary>
        /// Inspector-set description of one promo row, passed whole to the row component.
        /// </summary>
        [System.Serializable]
        public class PromoElementInfo
        {
            public string name;
            public string sku;
            public string fakeSku;
            public int requiredLevel;
            public int discount;
            public string typeId;
            public bool isEquip;
            public string[] equipmentIds;
            public int id;
        }

        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private GameObject _listItemPrefab;

        [SerializeField]
        private Text _timerLabel;

        [SerializeField]
        private bool _festivalCurrencyPanelActive = false;

        [SerializeField]
        private PromoElementInfo[] _elements;

        private Coroutine _timeCoroutine;

        /// <summary>
        /// True between show and hide, so a sync callback that arrives late can tell whether the
        /// screen is still visible.
        /// </summary>
        private bool _shown;

        protected override void OnShowActions()
        {
            base.OnShowActions();
            _shown = true;
            AnalyticsUtils.TrackStarterPackClick("promo");
            // Rows are built only after sync, in place of those of an earlier show.
            MenuContext.PromoController.Sync(OnSyncFinished, null);
        }

        void OnSyncFinished()
        {
            // Read once before the rows are built; each regular row uses it to force its
            // availability.
            var info = MenuContext.PromoController.CurrentPromo.Info;
            _content.DestroyAllChilds();

            foreach (var elem in _elements)
            {
                var puObject = Instantiate(_listItemPrefab);
                if (puObject != null)
                {
                    var rectTransform = puObject.GetComponent<RectTransform>();
                    rectTransform.SetParent(_content, false);

                    // The prefab's component decides the kind of row: a regular promo row also
                    // gets the current promo info, and a festival row gets only the element data.
                    // A prefab with neither component stays as an empty child.
                    if (puObject.GetComponent<BankPromoListElement>() != null)
                    {
                        var puPanel = puObject.GetComponent<BankPromoListElement>();

                        if (puPanel != null)
                        {
                            puPanel.SetValues(elem);
                            puPanel.ForceAvailability(info);
                        }
                    }
                    else if (puObject.GetComponent<BankPromoFestivalListElement>() != null)
                    {
                        var festivalPuPanel = puObject.GetComponent<BankPromoFestivalListElement>();

                        if (festivalPuPanel != null)
                            festivalPuPanel.SetValues(elem);
                    }
                }
            }

            // A sync that ends after the hide starts no timer, as nothing would stop it.
            if (_shown)
                _timeCoroutine = ApplicationContext.CoroutineRunner.Start(TimerCoroutine());
        }

        protected override void OnHideActions()
        {
            _shown = false;
            if(_timeCoroutine != null)
                ApplicationContext.CoroutineRunner.Stop(_timeCoroutine);

            base.OnHideActions();
        }

        public void OnBackButtonClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
        }

        private IEnumerator TimerCoroutine()
        {
            // The countdown is read once and then lowered by one for each second waited, without
            // being read again from the controller. For example, 3.5 shows 3.5, 2.5, 1.5 and 0.5,
            // then the loop ends.
            float promoCountDown = MenuContext.PromoController.CurrentPromo.GetCountdown();
            while (promoCountDown > 0)
            {
                _timerLabel.text = UIUtils.GetFullStringForSeconds(promoCountDown);
                yield return new WaitForSeconds(1);
                promoCountDown--;
            }

            // Reached only when the countdown runs out, not when the timer is stopped on hide.
            OnBackButtonClick();
        }
    }
}
