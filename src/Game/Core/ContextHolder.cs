/*
 * Begins the named context when this object wakes and ends it on destroy, so the context lives
 * exactly as long as the GameObject.
 */
using Game.Core;
using Game.Mail;
using ZENRIVAN.Logs;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Core {
	public class ContextHolder  : MonoBehaviour {
		[SerializeField] public string ContextName;

		void Awake () {
		    App.Instance.BeginContext(ContextName);
		}

		void OnDestroy() {
		    App.Instance.EndContext(ContextName);
		}
	}
}
