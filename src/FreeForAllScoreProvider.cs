/*
 * Receives free-for-all score messages while enabled and passes the frag count and place on to the
 * score view. It caches both, so each view update sees the latest pair.
 */
using UnityEngine;
using Game.Match;
using Game.Mail;

public class FreeForAllScoreProvider : MonoBehaviour, IMailSubscriber<FreeForAllScoreChangeMessage>
{
    [SerializeField]
    private FreeForAllScoreView _view;

    private void OnEnable()
    {
        MailMessenger.Subscribe<FreeForAllScoreChangeMessage>(this);
    }

    private void OnDisable()
    {
        MailMessenger.Unsubscribe<FreeForAllScoreChangeMessage>(this);
    }

    private int _place;
    private int _frag;

    #region Messages
    private void OnPlaceChanged(int place)
    {
        _place = place;
        _view.SetPlace(_place, _frag);
    }

    private void OnFragChanged(int frag)
    {
        _frag = frag;
        _view.SetFrag(_frag);
    }

    public void MailReceived(FreeForAllScoreChangeMessage message)
    {
        MailMessenger.MarkMessageAsRead(message);

        // The frag count is stored before the place update because SetPlace hands the cached frag
        // count to the crown.
        OnFragChanged(message.Score);
        OnPlaceChanged(message.Place);
    }
    #endregion
}
