/*
 * Displays one trait row in a linked list. The renderer caches its TraitItemWidget during
 * OnInitialize and forwards each SetData to it, so SetData must come after initialization.
 */
using System;
using Game.Core;
using Solvovel.App.Components.Links.DataGroup;
using UnityEngine;

namespace MVCS.View.Upgrade
{
    public class TraitItemRenderer : LinkItemRenderer<TraitData>, IDisposable
    {
        private TraitItemWidget _widget;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _widget = this.GetComponent<TraitItemWidget>(string.Empty);
        }

        public override void SetData(TraitData data)
        {
            _widget.SetData(data);
        }

        void IDisposable.Dispose()
        {
        }
    }

    public class TraitDataGroup : DataGroup<TraitData, TraitItemRenderer>
    {
    }
}
