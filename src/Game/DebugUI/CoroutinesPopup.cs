/*
 * Lists, one per line, the type names of every coroutine held by the shared coroutine runner. The
 * list is rebuilt on enable and whenever a CoroutineCollectionUpdated mail arrives. The mail
 * subscription follows enable and disable, so a hidden popup gets no updates. Button listeners
 * added in Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using GameUI;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Game.Core;
using Game.Mail;

namespace Game.DebugUI
{
	public class CoroutinesPopup : MonoBehaviour, IMailSubscriber<CoroutineCollectionUpdated>
	{
		public delegate void OnCloseHandler();

		public Text content;
		public Button closeButton;
		public Button checkButton;

		public event OnCloseHandler onClose;

		public void MailReceived(CoroutineCollectionUpdated message)
		{
			UpdateContent();
		}

		protected virtual void Awake()
		{
			closeButton.onClick.AddListener(OnClose);
			checkButton.onClick.AddListener(OnCheck);
		}

		private void OnEnable()
		{
			MailMessenger.Subscribe(this);
			UpdateContent();
		}

		private void OnDisable()
		{
			MailMessenger.Unsubscribe(this);
		}

		private void OnDestroy()
		{
			closeButton.onClick.RemoveListener(OnClose);
			checkButton.onClick.RemoveListener(OnCheck);
		}

		/// <summary>
		/// With no coroutines, the text becomes empty.
		/// </summary>
		private void UpdateContent()
		{
			string context = string.Empty;
			var coroutines = ApplicationContext.CoroutineRunner.coroutines;
			for (int i = 0; i < coroutines.Count; ++i)
			{
				context += coroutines[i].GetType().FullName + '\n';
			}
			content.text = context;
		}

		/// <summary>
		/// Listeners to onClose are notified before the popup destroys itself.
		/// </summary>
		private void OnClose()
		{
			if (onClose != null)
			{
				onClose();
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// Starts a coroutine on the shared runner that only waits five seconds.
		/// </summary>
		private void OnCheck()
		{
			ApplicationContext.CoroutineRunner.Start(Coroutine());
		}

		private IEnumerator Coroutine()
		{
			yield return new WaitForSeconds(5f);
		}
	}
}
