/*
 * Implements the quality-change mail handler but ignores every message it receives.
 */
using UnityEngine;
using Game.Mail;
using Game.LOD;

public class QualityDebugPopup : MonoBehaviour, IMailSubscriber<QualityChangedMail>
{
    public void MailReceived(QualityChangedMail mail)
    {
    }
}
