/*
 * Shows an equipment offer item as its name, display level and a rendered picture. CreateRenderer
 * supplies the base class with a synchronous or asynchronous equipment renderer, depending on the
 * resources service mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class EquipOfferItemView : RenderableOfferItemView<EquipOfferItem>, IOfferItemView
    {
	    [SerializeField]
	    private Text _equipName;
	    [SerializeField]
	    private Text _equipLevel;

	    void IOfferItemView.SetModel(IOfferItem model)
	    {
		    SetModel((EquipOfferItem)model);
	    }

        protected override void OnShow()
        {
	        base.OnShow();

	        if (!ModelChanged)
	        {
		        return;
	        }

	        _equipName.text = (_model == null) ? string.Empty : _model.Name;
	        _equipLevel.text = (_model == null) ? string.Empty : _model.DisplayLevel.ToString();
        }

        protected override IRenderer CreateRenderer(int w, int h)
        {
	        // Both renderer kinds draw the item's TypeId at the requested size over a transparent
	        // background; only the loading mode differs.
	        if (Core.ApplicationContext.ResourcesService.OnlySyncOperations)
		        return new EquipRenderer(w, h, _model.TypeId, Color.clear);
	        else
		        return new AsyncEquipRenderer(w, h, _model.TypeId, Color.clear);
        }

        void IOfferItemView.Destroy()
        {
	        Destroy();
        }
    }
}
