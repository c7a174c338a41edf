/*
 * Stacks short-lived notification blocks under this object. Each shown text gets a new block with
 * a lifetime in seconds, counted down every frame. Expired or evicted blocks play their hide
 * animation and are destroyed once it finishes. Text comes from direct Show calls, or as a
 * localization key in a NotificationPanelMessage while the panel is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Localization;
using Game.Mail;
using UnityEngine;

public class NotificationPanel : MonoBehaviour, IMailSubscriber<NotificationPanelMessage>
{
    [SerializeField] private float _blockTtl;
    [SerializeField] private int _maxBlocksCount;
    [SerializeField] private NotificationBlock _notificationBlockPrefab;

    private NotificationBlock _currentBlock;
    /// <summary>
    /// Maps each live block to its remaining seconds. A block leaves the map as soon as its hiding
    /// starts.
    /// </summary>
    private readonly Dictionary<NotificationBlock, float> _blocks = new Dictionary<NotificationBlock, float>();

    private void OnEnable()
    {
        MailMessenger.Subscribe(this);
    }

    private void OnDisable()
    {
        MailMessenger.Unsubscribe(this);
    }

    private void Update()
    {
        if (_blocks.Count > 0)
        {
            // Iterates over a copy of the keys, because RemoveBlock removes entries during the
            // loop.
            foreach (var key in _blocks.Keys.ToList())
            {
                _blocks[key] -= Time.deltaTime;

                if (_blocks[key] <= 0)
                {
                    RemoveBlock(key);
                }
            }
        }
    }

    public void Show(string text)
    {
        if (_blocks.Count >= _maxBlocksCount)
        {
            // At the cap, the block closest to expiry is hidden to make room.
            RemoveBlock(SelectBlockWithMinTime());
        }

        _currentBlock = Instantiate(_notificationBlockPrefab.gameObject).GetComponent<NotificationBlock>();
        _currentBlock.transform.SetParent(transform);
        _currentBlock.SetText(text);
        _currentBlock.Show();
        _blocks.Add(_currentBlock, _blockTtl);
    }

    private void RemoveBlock(NotificationBlock block)
    {
        // Removed before hiding, so Update stops counting it down and it cannot be picked for
        // removal again.
        _blocks.Remove(block);
        block.IsHideAnimationFinishedEvent += OnBlockWasHiddenEvent;
        block.Hide();
    }

    private void OnBlockWasHiddenEvent(NotificationBlock block)
    {
        block.IsHideAnimationFinishedEvent -= OnBlockWasHiddenEvent;
        Destroy(block.gameObject);
    }

    private NotificationBlock SelectBlockWithMinTime()
    {
        var minBlock = _blocks.First();
        foreach (var block in _blocks)
        {
            // With <=, ties go to the later entry. For A 2.0, B 1.5, C 1.5 this returns C.
            if (block.Value <= minBlock.Value)
            {
                minBlock = block;
            }
        }

        return minBlock.Key;
    }

    public void MailReceived(NotificationPanelMessage message)
    {
        if (!string.IsNullOrEmpty(message.Text))
        {
            // The message text is a localization key, and empty or null keys show nothing.
            Show(Localization.GetText(message.Text, false));
        }
    }
}
