/*
 * A Unity view that builds and initializes its presenter in Awake and terminates it in OnDestroy.
 * It exposes the OK button click as OnOkClickEvent and lets the presenter set the timer text and
 * button visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class BattleConnectionView : BattleView, IBattleConnectionView
	{
		[SerializeField]
		private Text _timer;

		[SerializeField]
		private GameObject _button;

		private IBattlePresenter _presenter;

		public event EventHandler OnOkClickEvent;

		private void Awake() {
			_presenter = new BattleConnectionPresenter(this);
			_presenter.Init();
		}

		private void OnDestroy() {
			_presenter.Terminate();
		}

		public void OnOkButtonClick() {
			if (OnOkClickEvent != null) {
				OnOkClickEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Left empty, so a back press does nothing while this view is handled.
		/// </summary>
		public override void HandleBackClick() {

		}

		public void SetTime(string value) {
			_timer.text = value;
		}

		public void ShowButton() {
			_button.SetActive(true);
		}

		public void HideButton() {
			_button.SetActive(false);
		}
	}
}
