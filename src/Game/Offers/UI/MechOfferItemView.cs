/*
 * Shows a mech offer item: its name, display level and a rendered model that includes its
 * equipment. CreateRenderer converts the model's slot-to-equip map into the slot/id list that the
 * renderers take. It then picks the synchronous or asynchronous mech renderer according to the
 * resources service mode.
 */
using System.Collections.Generic;

using BattleMechs.Client.Message;

using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class MechOfferItemView : RenderableOfferItemView<MechOfferItem>, IOfferItemView
    {
	    [SerializeField]
	    private Text _mechName;
	    [SerializeField]
	    private Text _mechLevel;
	    void IOfferItemView.SetModel(IOfferItem model)
	    {
		    SetModel((MechOfferItem)model);
	    }

        protected override void OnShow()
        {
	        base.OnShow();

	        if (!ModelChanged)
	        {
		        return;
	        }

	        _mechName.text = (_model == null) ? string.Empty : _model.Name;
	        _mechLevel.text = (_model == null) ? string.Empty : _model.DisplayLevel.ToString();
        }

        protected override IRenderer CreateRenderer(int w, int h)
        {
            // Each entry pairs a slot index with the equip's type id and level. For example, slot
            // 2 holding a level 5 equip becomes key 2 with that typeId and level 5. Entries keep
            // the dictionary's enumeration order.
            List<SlotsKeyValuePair> equipmentInSlots = new List<SlotsKeyValuePair>();
            foreach (KeyValuePair<int, EquipOfferItem> kvp in _model.Equips)
            {
                var slot = kvp.Key;
                var equip = _model.Equips[slot];
                var idSlotPair = new SlotsKeyValuePair { key = slot, value = new IdWithType { typeId = equip.TypeId, level = equip.Level } };
                equipmentInSlots.Add(idSlotPair);
            }

	        // Both renderers get the same type, level, rank, skin and equipment list over a
	        // transparent background; only the loading mode differs.
	        if (Core.ApplicationContext.ResourcesService.OnlySyncOperations)
		        return new MechRenderer(w, h, _model.TypeId, _model.Level, _model.Rank, _model.SkinId, equipmentInSlots, Color.clear);
	        else
		        return new AnyncMechRenderer(w, h, _model.TypeId, _model.Level, _model.Rank, _model.SkinId, equipmentInSlots, Color.clear);
        }

        void IOfferItemView.Destroy()
        {
	        Destroy();
        }
    }
}
