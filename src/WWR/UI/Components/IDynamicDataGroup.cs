using System;
using UnityEngine;

namespace WWR.UI.Components
{
    /// <summary>
    /// Data side of a recycling scroll list: it reports the entry count and creates or refills the
    /// item view of an entry when the scroll adapter asks.
    /// </summary>
    public interface IDynamicDataGroup
    {
        event Action<int> DataSetChanged;

        GameObject Create(int i);

        void Update(GameObject item, int i);
    }

    /// <summary>
    /// View side of a recycling scroll list, made by DynamicScrollFactory.
    /// </summary>
    public interface IDynamicScrollAdapter
    {
        void Setup(DynamicScrollParams parameters, IDynamicDataGroup adapter);

        void CenterOn(int index);
    }
}
