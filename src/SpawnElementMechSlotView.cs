/*
 * Shows one spawn slot's mech. It listens to a spawn element model for actor and state changes,
 * renders the mech through the equipment renderer, and sets the status signs and sprite tint to
 * match the state. The panel polls IsRenderFinished to track rendering; when the renderer cannot
 * finish at once, a coroutine on the shared runner waits for it while a loading animation plays. A
 * separate coroutine refreshes the autospawn countdown text.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class SpawnElementMechSlotView : MonoBehaviour {
	/// <summary>
	/// Polled by the panel at each frame end; it becomes true once the current mech is rendered, or
	/// at once when there is no mech.
	/// </summary>
	[HideInInspector]
	public bool IsRenderFinished;

	[SerializeField] private Color _deadMechSpriteColor = new Color(1f, 1f, 1f, 0.275f);
	[SerializeField] private GameObject _brokenMechSign;
	[SerializeField] private GameObject _usedMechSign;
	[SerializeField] private GameObject _readyMechSign;
	[SerializeField] private GameObject _resurrectionSign;
	[SerializeField] private GameObject _autoSpawnBlock;
	[SerializeField] private Text _autoSpawnTimer;

	[SerializeField] private List<RawImage> _mechSprites;
	[SerializeField] private List<ItemNameAndLevelBlock> _mechInfos;

	[SerializeField] private EquipmentRendererBase _renderer;
	[SerializeField] private GameObject _animation;

	private ISpawnElementModel _spawnElementModel;
	private RenderTexture _renderTexture;
	private Coroutine _renderCoroutine;
	private long _autospawnAt;
	private Coroutine _autospawnCoroutine;

	public void Init(ISpawnElementModel spawnElementModel)
	{
		_spawnElementModel = spawnElementModel;
		
		_spawnElementModel.ActorChanged += OnActorChanged;
		_spawnElementModel.StateChanged += OnStateChanged;
		
		// CancelRendering hides the sprites and only the renderer's postRender shows them again,
		// so the images stay hidden until a render has happened.
		_renderer.postRender += UpdateSpriteImages;

		// Starts from a blank slot: no render coroutine, renderer off, sprites hidden and every
		// sign cleared through state None.
		CancelRendering();
	}

	private void OnDestroy()
	{
		_spawnElementModel.ActorChanged -= OnActorChanged;
		_spawnElementModel.StateChanged -= OnStateChanged;
		_renderer.postRender -= UpdateSpriteImages;

		Destroy(_renderTexture);
		_renderTexture = null;

		CancelRendering();
	}

	private void OnEnable()
	{
		_autoSpawnBlock.TrySetActive(TimeToAutospawn > 0);
	}

	private void OnStateChanged(SpawnElementState state)
	{
		// ReadyForResurrection turns on both the resurrection sign and the ready sign; only
		// ReadyForAction gets full-colour sprites, and every other state uses the faded colour.
		_brokenMechSign.TrySetActive(state == SpawnElementState.Broken);
		_usedMechSign.TrySetActive(state == SpawnElementState.InUse);
		_resurrectionSign.TrySetActive(state == SpawnElementState.ReadyForResurrection);
		_readyMechSign.TrySetActive(state == SpawnElementState.ReadyForAction ||
		                            state == SpawnElementState.ReadyForResurrection);

		_mechSprites.ForEach(x => x.color = state == SpawnElementState.ReadyForAction ? Color.white : _deadMechSpriteColor);
	}

	private void OnActorChanged(MechDataWrapper wrapper)
	{
		RenderActorImage(wrapper);
		SetMechNameLevel(wrapper);
	}

	public void CancelRendering()
	{
		if (_renderCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_renderCoroutine);
			_renderCoroutine = null;
		}
		_renderer.Disable();
		_mechSprites.ForEach(x => x.enabled = false);
		OnStateChanged(SpawnElementState.None);
	}

	public void SetupAutospawnTimer(long autospawnAt)
	{
		_autospawnAt = autospawnAt;
		_autoSpawnBlock.TrySetActive(true);

		// The previous countdown coroutine is handed to Stop before a new one starts.
		_autospawnCoroutine.May(ApplicationContext.CoroutineRunner.Stop);
		_autospawnCoroutine = ApplicationContext.CoroutineRunner.Start(AutospawnCoroutine());
	}

	public void DisableAutoSpawn()
	{
		_autoSpawnBlock.TrySetActive(false);
		_autospawnAt = -1;

		if (_autospawnCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_autospawnCoroutine);
			_autospawnCoroutine = null;
		}
	}

	private IEnumerator AutospawnCoroutine()
	{
		// Division truncates toward zero, so a gap of -500 still yields 0 and the timer keeps
		// showing 0 until the gap reaches -1000.
		while (TimeToAutospawn >= 0)
		{
			var timeLeft = TimeToAutospawn;
			_autoSpawnTimer.TrySetText(timeLeft.ToString());
			yield return new WaitForSeconds(0.5f);
		}

		_autospawnAt = -1;
	}

	private void RenderActorImage(MechDataWrapper data)
	{
		// An empty slot counts as rendered straight away, so the panel's wait does not stall on
		// it.
		if (data.IsEmpty)
		{
			IsRenderFinished = true;
			return;
		}

		IsRenderFinished = false;
		_renderer.RenderMech(data);

		// The renderer may finish synchronously; otherwise the animation plays until
		// WaitForRendering sees it done.
		if (_renderer.Complete)
		{
			OnRenderingComplete();
		}
		else
		{
			_animation.SetActive(true);
			_renderCoroutine = ApplicationContext.CoroutineRunner.Start(WaitForRendering());
		}
	}

	private void SetMechNameLevel(MechDataWrapper data)
	{
		foreach (var mechInfo in _mechInfos)
		{
			if (data.IsEmpty)
			{
				mechInfo.gameObject.SetActive(false);
				continue;
			}
			mechInfo.gameObject.SetActive(true);
			mechInfo.Set(data);
		}
	}

	private void UpdateSpriteImages()
	{
		_mechSprites.ForEach(x => x.enabled = true);
	}

	private IEnumerator WaitForRendering()
	{
		yield return _renderer.Wait();
		OnRenderingComplete();
	}

	private void OnRenderingComplete()
	{
		IsRenderFinished = true;
		_animation.SetActive(false);
		_renderCoroutine = null;
	}

	/// <summary>
	/// Integer division by 1000: autospawnAt 12500 at server time 10000 gives 2.
	/// </summary>
	private long TimeToAutospawn { get { return (_autospawnAt - ServerTimeUtils.currentServerTime) / 1000; } }
}
