/*
 * Holds back showing until the permanent happening's gacha containers have loaded. If loading
 * fails, it shows an error popup and returns to the previous screen. On activation, every
 * FestivalScreenPart child gets the happening before the parts are activated.
 */
using MVCS.Services;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Game.Core;
using Game.Localization;
using GameUI;
using System;
using UnityEngine;

namespace GameUI
{
    public class PermanentGachaScreen : UIScreen
    {
        protected PermanentHappening PermanentHappening;
        
        protected override void Awake()
        {
            base.Awake();
            // Looked up once here; Show and Activate depend on it.
            PermanentHappening = MenuContext.Happenings.GetHappeningByPreset<PermanentHappening>(HappeningPreset.Type.Permanent);
        }
        
        public override void Show(Action onFinallyShowed)
        {
            // base.Show, which activates the screen and starts its animation, runs only after
            // loading succeeds, so the screen never appears without its data.
            PermanentHappening.LoadGachaContainers()
                .Done(()=>base.Show(onFinallyShowed), e=>LoadGachaContainersErrorHandler());
        }
        
        private void LoadGachaContainersErrorHandler()
        {
            ErrorPopup.Create(Localization.GetText("Loading error"), onOk: null);
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }
        
        public override void Activate()
        {
            // Parts are set up before base.Activate so that they activate with the festival data
            // already given.
            _childParts.ForEach(p => {
                FestivalScreenPart partWithStateChange = p as FestivalScreenPart;
                if (partWithStateChange == null) return;
                
                // Fetched again for each part by the same preset and passed to SetFestival, while
                // RefreshSettings gets the value cached in Awake.
                PermanentHappening fest = MenuContext.Happenings.GetHappeningByPreset<PermanentHappening>(HappeningPreset.Type.Permanent);
                
                partWithStateChange.SetFestival(fest);
                partWithStateChange.RefreshSettings(PermanentHappening);
            });
            
            base.Activate();
        }
    }
}
