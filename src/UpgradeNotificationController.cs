/*
 * Queues text messages and shows them one at a time. Update takes the oldest message, plays the
 * Show animation, counts MessageDuration seconds down by frame time, and then plays Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeNotificationController : MonoBehaviour
{
    public float MessageDuration;
    public Text MessageTextField;

    private float _messageDuration;
    private Animator _animator;
    private List<string> _messages = new List<string>();

    public void NewMessageIncoming(string message)
    {
        _messages.Add(message);
    }

    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    void Update()
    {
        // A queued message starts on the frame after the previous one hides, so when more messages
        // are waiting, the next Show follows Hide by a single frame.
        if (_messages.Count > 0 && _messageDuration <= 0)
        {
            ShowMessage(_messages[0]);
            _messageDuration = MessageDuration;
            _messages.RemoveAt(0);
        }

        if (_messageDuration > 0)
        {
            _messageDuration -= Time.deltaTime;
            if (_messageDuration <= 0)
            {
                HideMessage();
            }
        }
    }

    void ShowMessage(string messageText)
    {
        MessageTextField.text = messageText;
        _animator.Play("Show");
    }

    void HideMessage()
    {
        _animator.Play("Hide");
    }
}
