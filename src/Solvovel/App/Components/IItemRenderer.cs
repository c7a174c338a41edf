namespace Solvovel.App.Components
{
    /// <summary>
    /// Renders one data value; data groups create one per entry and hand it its value.
    /// </summary>
    public interface IItemRenderer<TData>
    {
        void SetData(TData data);
    }
}
