using System;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// An item of a ListView: it holds its data and reports clicks and double clicks.
    /// </summary>
    public interface IListItemView<D>
    {
        Action<IListItemView<D>> onClick { get; set; }

        Action<IListItemView<D>> onDoubleClick { get; set; }

        D Data { get; set; }

        Vector2 Size { get; }
    }
}
