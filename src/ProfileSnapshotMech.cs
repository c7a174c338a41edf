/*
 * Shows one mech of a profile as a small item: a name and level block plus a rendered mech view.
 */
using BattleMechs.Client.Message;
using UnityEngine;

/// <summary>
/// Элемент списка мех игрока в уменьшеном виде
/// </summary>
public class ProfileSnapshotMech : MonoBehaviour
{
	[SerializeField]
	private ItemNameAndLevelBlock _item;
	[SerializeField]
	private EquipmentRenderer _mechSprite;
	
	public void SetupMech(MechViewMessage mech)
	{
		// A null mech leaves the item unchanged.
		if (mech == null)
			return;

		MechFullInfo mechFullView = new MechFullInfo(mech.typeId, mech.level, mech.rank, mech.skin);
	    _item.Set(mechFullView);
        _mechSprite.DeferredRenderMechView(mech);
	}
}
