/*
 * Defines mail messages for application pause, focus and quit, and a persistent MonoBehaviour that
 * turns Unity's pause and quit callbacks into immediate notifications. When that object is
 * destroyed, it ends ApplicationContext and then disposes the logger.
 */
using Game.Mail;
using ZENRIVAN.Logs;
using UnityEngine;

namespace Game.Core {
    public class AppPauseMessage : MailMessage {
        public AppPauseMessage(bool pause) : base(StorageType.IMMEDIATE_NOTIFICATION, null) {
            Pause = pause;
        }

        public bool Pause { get; private set; }
    }

    public class AppFocusMessage : MailMessage {
        public AppFocusMessage(bool focused) : base(StorageType.IMMEDIATE_NOTIFICATION, null) {
            Focused = focused;
        }

        public bool Focused { get; private set; }
    }
    
    public class AppQuitMessage : MailMessage {
        public AppQuitMessage()
            : base(StorageType.IMMEDIATE_NOTIFICATION, null) {}
    }

    public sealed class AppMonoBehaviour : MonoBehaviour {
        void OnApplicationPause(bool pause) {
            // pause is true when the app goes to the background and false on resume. The badge
            // service reacts to the false case.
            MailMessenger.AddMessageToInbox(new AppPauseMessage(pause));
        }
        
        void OnApplicationQuit() {
            MailMessenger.AddMessageToInbox(new AppQuitMessage());
        }

        void Awake() {
        }
        
        void OnDestroy() {
            App.Instance.EndContext("ApplicationContext");
            LogManager.DisposeLogger();
        }
    }
}
