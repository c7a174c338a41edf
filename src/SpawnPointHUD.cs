/*
 * Shows a spawn button only while the capture zone at pointIdx is captured and owned by the local
 * team. The full state is refreshed on Awake, on enable and on the match's onForceUpdate event.
 * ZoneStateChanged mail updates the button for its own zone. Outside an IKOHMatch the component
 * removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Mail;

public class SpawnPointHUD : MonoBehaviour, IMailSubscriber<ZoneStateChanged>
{
    [SerializeField] private int pointIdx;
    [SerializeField] private Button _spawnUIElement;

    private IKOHMatch _kohInstance;
    private int _friendlyTeamId;

    protected void Awake()
    {
        _kohInstance = Game.Match.Match.instance as IKOHMatch;
        if (_kohInstance == null)
        {
            // Only this component is destroyed, so the button keeps whatever state the scene gave
            // it.
            Destroy(this);
            return;
        }

        if (_spawnUIElement == null)
        {
            Debug.LogError("[SpawnPointHUD] _spawnUIElement == null, script destroed .");
            Destroy(this);
            return;
        }

        // The team index is read once; ForceUpdate and MailReceived compare against this value.
        _friendlyTeamId = Game.Match.Match.instance.team.index;

        ForceUpdate();
    }

    protected void OnEnable()
    {
        // Destroy takes effect later, so OnEnable still runs after Awake's Destroy; this check
        // skips subscribing in that case.
        if (_kohInstance == null)
        {
            return;
        }

        SubscribeToEvents();
        ForceUpdate();
    }

    protected void OnDisable()
    {
        UnsubscribeFromEvents();
    }

    private void SubscribeToEvents()
    {
        MailMessenger.Subscribe<ZoneStateChanged>(this);
        _kohInstance.onForceUpdate += ForceUpdate;
    }

    private void UnsubscribeFromEvents()
    {
        MailMessenger.Unsubscribe<ZoneStateChanged>(this);

        if (_kohInstance != null)
        {
            _kohInstance.onForceUpdate -= ForceUpdate;
        }
    }

    public void MailReceived(ZoneStateChanged message)
    {
        ICaptureZoneController zone = message.ZoneController;
        // Mail about other zones, or with no zone, is marked read without changing the button.
        if (zone == null || zone.Id != pointIdx)
        {
            MailMessenger.MarkMessageAsRead(message);
            return;
        }

        // Ownership alone is not enough; the zone must also be captured.
        bool isActive = zone.GetTeamOwnerId() == _friendlyTeamId && zone.IsCaptured;

        if (_spawnUIElement != null)
        {
            _spawnUIElement.gameObject.SetActive(isActive);
        }

        MailMessenger.MarkMessageAsRead(message);
    }

    private void ForceUpdate()
    {
        // If pointIdx is out of range for the zone array, the button is left unchanged.
        if (pointIdx < 0 || pointIdx >= _kohInstance.kohGame.captureZoneControllers.Length)
        {
            Debug.LogWarning("[SpawnPointHUD] ForceUpdate failed.");
            return;
        }
        ICaptureZoneController zone = _kohInstance.kohGame.captureZoneControllers[pointIdx];
        bool isActive = zone.GetTeamOwnerId() == _friendlyTeamId && zone.IsCaptured;

        if (_spawnUIElement != null)
        {
            _spawnUIElement.gameObject.SetActive(isActive);
        }
    }
}
