/*
 * Shows a selectable list of country flags: the data group pairs each FlagIconInfo with a
 * renderer. The renderer finds its child widgets by selector, copies the sprite, selection and
 * names into them, and reports a selection through the item's OnSelected with its Name. A user
 * cannot switch a toggle off, because unchecking sets it back on.
 */
using System;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.DataGroup;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI_2._0.Specials.Clan
{
    public class CountryListDataGroup : DynamicDataGroup<FlagIconInfo, CountryListItemRenderer>
    {
    }

    public class CountryListItemRenderer : LinkItemRenderer<FlagIconInfo>, IDisposable
    {
        /// <summary>
        /// Set by SetData and read by every later refresh and toggle callback.
        /// </summary>
        private FlagIconInfo Data { get; set; }

        private Image Flag
        {
            get
            {
                return GetComponent<Image>("#flagIcon");
            }
        }

        private Toggle Selection
        {
            get
            {
                return GetComponent<Toggle>("#selection");
            }
        }
        
        private Text ShortName
        {
            get
            {
                return GetComponent<Text>("#shortName");
            }
        }
        
        private Text FullName
        {
            get
            {
                return GetComponent<Text>("#fullName");
            }
        }

        public override void SetData(FlagIconInfo data)
        {
            Data = data;
            UpdateState();
        }
        
        private void UpdateState()
        {
            // The listener is removed while isOn is set, so filling in the data does not raise
            // OnSelected; it is added back afterwards.
            Selection.onValueChanged.RemoveListener(OnToggleValueChanged);
            Flag.sprite = Data.Sprite;
            Selection.isOn = Data.IsSelected;
            ShortName.text = Data.ShortName;
            FullName.text = Data.CountryName;
            Selection.onValueChanged.AddListener(OnToggleValueChanged);
        }
        
        private void OnToggleValueChanged(bool value)
        {
            if (value)
            {
                // Passes the item's Name, not its display names, to the selection callback.
                Data.OnSelected.SafeInvoke(Data.Name);
            }
            else
            {
                // Turning the toggle off is undone; since the listener is still attached, setting
                // isOn back to true calls this method again with true and so invokes OnSelected.
                Selection.isOn = true;
            }
        }
        
        public void Dispose()
        {
            this
                .DisposeBy();
        }
    }
}
