/*
 * Shows a popup about the player's own store platform. The store icon is shown only when the store
 * name is known, and the store label comes from a fixed localization key. `Create` instantiates
 * the prefab and fills it in one step.
 */
namespace GameUI
{
    using Game.Localization;
    using Game.Core;
    using UnityEngine;
    using UnityEngine.UI;

    public class FacebookPlatformPopup : Window 
    {
        [SerializeField] private ChangeIconById _icon;
        [SerializeField] private Text _storeName;

        private const string storeNameLoc = "fb/platform_name_gp";
        
        public static FacebookPlatformPopup Create()
        {
            FacebookPlatformPopup window = UIUtils.InstantinateElement("UI/Popups/FBPlatformPopup").GetComponent<FacebookPlatformPopup>();
            window.Setup();
            return window;
        }

        private void Setup()
        {
            string currentStoreName = MenuContext.DreamSquadService.MyStoreName();
            // With no store name, the icon keeps whatever state the prefab gives it.
            if (!string.IsNullOrEmpty(currentStoreName))
            {
                ChangeIconById.Change(currentStoreName, _icon.gameObject);
                _icon.gameObject.SetActive(true);
            }

            _storeName.text = Localization.GetText(storeNameLoc, true); 
        }
    }
}
