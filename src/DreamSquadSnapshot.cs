/*
 * Fills a list with one row per squad member when snapshot settings arrive. The component
 * subscribes to MailMessenger in Awake and unsubscribes in OnDestroy. MailReceived casts the
 * settings to DreamSquadSnapshotSettings and passes them on. For each member, a row is created
 * from a resource prefab, set up, and parented under _list.
 */
using Game.Mail;
using Game.Snapshot;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Блок снэпшота составов участников клановой войны 
/// </summary>
public class DreamSquadSnapshot : MonoBehaviour, IMailSubscriber<SnapshotSettingsChanged>
{
    [SerializeField]
    private RectTransform _list;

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
        OnApplySnapshotSettings(message.Settings as DreamSquadSnapshotSettings);
    }

    private void OnApplySnapshotSettings(DreamSquadSnapshotSettings settings)
    {
        // Rows are added without removing earlier ones, so each message appends a further set of
        // rows.
        foreach (DreamSquadMember member in settings.Squad.Members)
        {
            DreamSquadSnapshotItem item = UIUtils.InstantinateElement("UI/Snapshot/DreamSquadSnapshotItem").GetComponent<DreamSquadSnapshotItem>();
            item.SetupUser(member);
            RectTransform cellTransform = item.GetComponent<RectTransform>();
            // Passing false keeps the prefab's local position, rotation and scale instead of
            // preserving its world placement.
            cellTransform.SetParent(_list, false);
        }

        // Rebuilds the layout at once, so the list's size reflects the new rows in this frame
        // rather than at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_list);
    }
}
