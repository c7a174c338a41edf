/*
 * Shows a festival roll result: the prize item, progress toward a bonus, and a five-slot strip of
 * chest items centred on the prize. It subscribes for snapshot mail in Awake and unsubscribes in
 * OnDestroy. Each message rebuilds the strip from the chest item list and the prize index in the
 * settings.
 */
using System;

using BattleMechs.Client.Message.Gacha;

using Game.Mail;
using Game.Snapshot;

using UnityEngine;
using UnityEngine.UI;
using GameUI;

/// <summary>
/// Блок снэпшота ролла на фестивале
/// </summary>
public class FestivalRollSnapshot : MonoBehaviour, IMailSubscriber<SnapshotSettingsChanged>
{
	[SerializeField]
	private Slider _superGameProgress;
    [SerializeField]
    private RectTransform _content;
	[SerializeField]
	private FestivalHistoryElement _prize;
    [SerializeField]
    private FestivalRollElement _rollItemPrefab;

    const Int32 RollElementsCount = 5;
    
    private GachaContainerSettings _chestSettings;
    
	#region Unity

	private void Awake()
	{
		MailMessenger.Subscribe(this);
	}

	private void OnDestroy()
	{
		MailMessenger.Unsubscribe(this);
	}

	#endregion

	public void MailReceived(SnapshotSettingsChanged message)
	{
		OnApplySnapshotSettings(message.Settings as FestivalRollSnapshotSettings);
	}

	private void OnApplySnapshotSettings(FestivalRollSnapshotSettings settings)
	{
        _chestSettings = settings.ChestSettings;
		_prize.Setup(_chestSettings.Items[settings.PrizeIndex]);
		// Both operands are cast to float so the ratio is not truncated by integer division; 3 of
		// 4 gives 0.75 rather than 0.
		_superGameProgress.value = (Single) settings.BonusInfo.ProgressCurrent/(Single) settings.BonusInfo.ProgressLimit;
        // Only children carrying FestivalRollElement are removed, so other children of _content
        // stay; Destroy takes effect at the end of the frame.
        for (Int32 c = _content.childCount - 1; c >= 0; c--)
        {
            Transform oldCell = _content.GetChild(c);
            if (oldCell.GetComponent<FestivalRollElement>() != null)
            {
                Destroy(oldCell.gameObject);
            }
        }
        for (Int32 i = 0; i < RollElementsCount; i++)
        {
            int itemsCount = _chestSettings.Items.Count;
            // Wraps around the item list so the prize sits in the middle slot. With PrizeIndex 0
            // and 10 items, i from 0 to 4 gives indices 8, 9, 0, 1, 2. The extra + itemsCount
            // turns C#'s negative remainder positive.
            int itemIndex = ((settings.PrizeIndex - 2 + i) % itemsCount + itemsCount) % itemsCount;

            FestivalRollElement item = Instantiate(_rollItemPrefab);
            if (item != null)
            {
                RectTransform cellTransform = item.GetComponent<RectTransform>();
                cellTransform.SetParent(_content, false);
                FestivalRollElement element = item.GetComponent<FestivalRollElement>();
                if (element != null)
                {
                    element.Setup(_chestSettings.Items[itemIndex]);
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }
}
