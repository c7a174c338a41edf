/*
 * Puts a DiceController behind a UI widget. On Awake it clones the assigned die, points the
 * clone's render-to-texture component at the RawImage, and records completion from the clone's
 * OnAnimationDone signal. The other methods forward to the clone. Dispose removes the listener and
 * destroys the clone.
 */
using RSG;
using Solvovel.App.Utils.Extensions;
using Solvovel.App.Utils.DisposableManagement;
using System;
using UnityEngine;
using UnityEngine.UI;
using MVCS.View.Gacha.Lottery.Widgets;
using GameUI;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class DiceWidget : MonoBehaviour, IDisposable
	{
		[SerializeField]
		private RawImage view3d;

		[SerializeField]
		private DiceController _diceController;

		public bool IsAnimationCompleted { get; private set; }

		private GameObject _diceObject;
		private Promise _completePromise;

		private void Awake()
		{
			_diceObject = Instantiate(_diceController.gameObject);
			_diceObject.GetComponent<ItemsRendererToTexture>().uiTexSprite = view3d;
			// From here on _diceController refers to the clone, so every later call drives the
			// instance rather than the serialized original.
			_diceController = _diceObject.GetComponent<DiceController>();
			// Becomes true when the settle finishes. StartAnimation sets it back to false.
			_diceController.OnAnimationDone
			.MapListener(() => IsAnimationCompleted = true)
			.DisposeWith(this);
		}

		public void StartAnimation()
		{
			IsAnimationCompleted = false;
			_diceController.StartAnimation();
		}

		public void ReleaseAnimation(int side)
		{
			_diceController.SetSelectedDiceAndRelease(side);
		}

		public System.Collections.IEnumerator ForceFinish()
		{
			yield return _diceController.ForceFinish();
		}

		/// <summary>
		/// Listeners are released before the clone is destroyed.
		/// </summary>
		public void Dispose()
		{
			this.DisposeBy();
			Destroy(_diceObject);
		}
	}
}
