using System;
using System.Collections.Generic;

namespace Solvovel.App.Components
{
    /// <summary>
    /// A list of item renderers filled from a list of data values.
    /// </summary>
    public interface IDataGroup<TData, TItem> where TItem : IItemRenderer<TData>
    {
        void SetupItem(Action<TItem> setupAction);

        void SetData(IList<TData> data);
    }
}
