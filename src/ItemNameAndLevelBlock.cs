/*
 * Shows an item's rank-colored name, its display level and a rank-tinted level icon. Each Set
 * overload reads the same three values from a different item type and passes them on to
 * UpdateData.
 */
using BattleMechs.Client.Message.balance;
using Game.Core;
using Game.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ItemNameAndLevelBlock : MonoBehaviour 
{
	[SerializeField] private Text _name;

	[SerializeField] private Text _level;
    [SerializeField] private Image _levelIcon;

	public void Set(IUpgradableItem item)
	{
		UpdateData(item.Name, item.DisplayLevel, item.Rank);
	}

    public void Set(MechBalance mechBalance)
    {
        UpdateData(mechBalance.Name, mechBalance.DisplayLevel, mechBalance.Rank);
    }

    public void Set(EquipBalance equipBalance)
    {
        UpdateData(equipBalance.Name, equipBalance.DisplayLevel, equipBalance.Rank);
    }

    public void Set(ISimpleMechData mechData)
    {
        UpdateData(mechData.Name, mechData.DisplayLevel, mechData.Rank);
    }

    /// <summary>
    /// Each display target is optional, and the icon is re-enabled here because Reset may have
    /// hidden it.
    /// </summary>
    private void UpdateData(string name, int level, int rank)
    {
        if(_name != null)
        {
            _name.text = PromotionUtils.GetRankNameColorizedString(rank, name);
        }

        if(_level != null)
        {
            _level.text = level.ToString();    
        }

        if(_levelIcon != null)
        {
            _levelIcon.enabled = true;
            _levelIcon.color = PromotionUtils.GetLevelColor32(rank);
        }
    }

	/// <summary>
	/// Clears the texts; the level icon is hidden only when the level text is assigned too, because
	/// that check sits inside the level branch.
	/// </summary>
	public void Reset()
	{
		if(_name != null)
		{
			_name.text = string.Empty;
		}

		if(_level != null)
		{
            if(_levelIcon != null)
            {
                _levelIcon.enabled = false;
            }
			_level.text = string.Empty;
		}
	}
}
