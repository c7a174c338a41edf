/*
 * Drives the in-battle spawn panel. SetActors builds a model for each slot from the active preset
 * and garage and binds it to its slot view. It then waits until every view reports its render
 * finished before clearing the in-progress flag, optionally starting the spawn flow and calling
 * back. Button handlers and slot selections are only re-raised as events, which the
 * SpawnController presenter created in Awake handles. Each time the panel comes to the foreground
 * it refreshes the presets, spawn point, resurrection price and active buffs widgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Actor;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Match;
using GameUI;
using GameUI.Presets;
using ModestTree;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SpawnPanel : BattleView, ISpawnPanel, ISpawnPanelForTest, IMailSubscriber<BeaconWasStolenWhileSpawnPanelActive>
{
	public event Action<int> RobotSelectedEvent;
	public event Action ActiveBuffsClickedEvent;
	public event Action CancelSpawnPrepareEvent;
	public event Action CancelPointSelectEvent;

	private const string ChangeCaption = "combat/spawn/select_robot_panel/title_change";
	private const string SelectCaption = "combat/spawn/select_robot_panel/title";
	private const string BeaconStolenKey = "combat/spawn/point_lost";
	/// <summary>
	/// Point index that stands for the team base rather than a capture beacon.
	/// </summary>
	private const int BaseSpawnPointIndex = 99;

	[SerializeField] protected SpawnElementView[] SpawnElementsView;

	[SerializeField] private GameObject _cancelButton;
	[SerializeField] private Text _captionText;
	
	[SerializeField] private GameObject _activeBuffsButton;
	[SerializeField] private Text _activeBuffsCount;

	[SerializeField] private GameObject _selectPointButton;
	[SerializeField] private KOHBeaconProvider _pointKohBeaconProvider;
	[SerializeField] private Text _pointKohText;
	[SerializeField] private Image _pointBaseIcon;
	
	[SerializeField] private PresetsChoosePanel _presetsPanel;
	[SerializeField] private UI.Battle.Resurrection.ResurrectionPrice _tokenResurrectionPrice;
	[SerializeField] private NotificationPanel _notificationPanel;

	/// <summary>
	/// Captions for point indexes 0 to 4; other indexes fall back to the service's point name.
	/// </summary>
	private readonly string[] BeaconNames = {"A", "B", "C", "D", "E"};

	private Coroutine _spawnCoroutine;
	private Coroutine _waitForRenderingCoroutine;
	private SpawnElementModel[] _spawnElementModels;
	/// <summary>
	/// Set from SetActors until its finish callback runs; a new call while it is set first cancels
	/// the running renders and both coroutines.
	/// </summary>
	private bool _isSetActorInProgress;

	private bool _savedVisibleState;
	private int _selectedSlot;
	
	private IBattlePresenter _presenter;

	private void Awake()
	{
		_presenter = new SpawnController(this);
		_presenter.Init();

		MailMessenger.Subscribe(this);

		_presetsPanel.Selected += OnPresetSelected;
	}

	private void OnDestroy()
	{
		if (_presetsPanel != null)
		{
			_presetsPanel.Selected -= OnPresetSelected;
		}

		// Models hold subscriptions on views, the player actor and the resurrection service, so
		// each one is disposed with the panel.
		if (_spawnElementModels != null)
		{
			for (int i = 0; i < _spawnElementModels.Length; i++)
			{
				if (_spawnElementModels[i] != null)
				{
					_spawnElementModels[i].Dispose();
				}
			}
		}

		_pointKohBeaconProvider = null;
		_pointBaseIcon = null;
		
		_presenter.Terminate();
		
		MailMessenger.Unsubscribe(this);
		Hide();
	}

	public void SetActors(List<MechDataWrapper> actors, bool showAfterSet, Action onFinished = null)
	{
		if (_isSetActorInProgress)
		{
			Debug.Log("Aborting previous actors rendering");
			SpawnElementsView.ForEach(x => x.CancelRendering());
			
			_spawnCoroutine.May(ApplicationContext.CoroutineRunner.Stop);
			_waitForRenderingCoroutine.May(ApplicationContext.CoroutineRunner.Stop);
		}

		_isSetActorInProgress = true;

		// Runs once all renders are done: it clears the flag, starts the spawn flow only when
		// showAfterSet is set, then calls onFinished.
		Action finish = () =>
		                {
			                _isSetActorInProgress = false;
			                if (showAfterSet)
			                {
				                MatchContext.SpawnService.StartSpawnFlow();
			                }
			                onFinished.SafeInvoke();
		                };
		
		_spawnCoroutine = ApplicationContext.CoroutineRunner.Start(SetupSpawnElements(actors, finish));
	}

	public void SaveState()
	{
		// Pairs with RestoreState, which shows or hides the panel to match the saved activeSelf.
		_savedVisibleState = gameObject.activeSelf;
	}

	public void RestoreState()
	{
		if (_savedVisibleState)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	public void SetCancelButtonState(bool state)
	{
		if (_cancelButton != null)
		{
			_cancelButton.SetActive(state);
		}

		// With the cancel button on, the caption is the change title; otherwise it is the select
		// title.
		UIUtils.SetValueToText(_captionText, Localization.GetText(state ? ChangeCaption : SelectCaption));
	}

	public override void DidEnterForeground()
	{
		base.DidEnterForeground();

		TryEnablePresetsPanel();
		UpdateSelectPointPanelState();
		TryEnableResurrectionPrice();
		TryEnableActiveBuffsPanel();
	}

	private void TryEnableResurrectionPrice()
	{
		// The price appears only when resurrection is enabled, tokens are short and tokens can
		// still pay for it.
		_tokenResurrectionPrice.gameObject.SetActive(MatchContext.ResurrectionService.IsEnabled &&
		                                             !MatchContext.ResurrectionService.HaveEnoughTokens() &&
		                                             MatchContext.ResurrectionService.CanResurrectForTokens());
	}

	private void TryEnableActiveBuffsPanel()
	{
		// The count stays 0 when there is no network player, info model or buffs array; the button
		// also needs no player actor, buffs available and at least one buff.
		var buffsCount = 0;
		if (PhotonNetwork.player != null)
		{
			var infoModel = MatchContext.PlayerGameInfoService.GetModel(PhotonNetwork.player.ID);
			if (infoModel != null)
			{
				var buffs = infoModel.BuffsCollectionModel.Buffs;
				if (buffs != null)
				{
					buffsCount = buffs.Length;
				}
			}
		}
		
		_activeBuffsButton.SetActive(PlayerActor.instance == null &&
		                             Player.BuffsAvailable &&
		                             (buffsCount > 0));
		_activeBuffsCount.text = buffsCount.ToString();
	}

	public void UpdateSelectPointPanelState()
	{
		bool shouldShow = MatchContext.SpawnService.ShouldShowMap();
		_selectPointButton.SetActive(shouldShow);

		if (!shouldShow)
		{
			return;
		}

		int pointIndex = MatchContext.SpawnService.SelectedPointData.PointIndex;
		// -1 means no point is chosen, so the icon and text keep their previous values.
		if (pointIndex == -1)
		{
			return;
		}

		_pointKohBeaconProvider.ChangePointIndex(pointIndex);

		var show = pointIndex == BaseSpawnPointIndex;

		_pointBaseIcon.enabled = show;
		// The text shows for beacon indexes; a negative index other than -1 disables both the icon
		// and the text.
		_pointKohText.enabled = pointIndex >= 0 && pointIndex != BaseSpawnPointIndex;

		// For the base, and only while there is no player actor, the spectator camera binds to the
		// team's first spawn point in the current preset.
		if (show)
		{
			int teamIndex = Match.instance.team.index;
			Match battleMatch = Match.instance as Match;

			var firstSpawnPoint = battleMatch.GetFirstTeamSpawnPoint(teamIndex);
			var spawnPointTransform = battleMatch.GetSpawnPoint(battleMatch.SpawnPresetIndex, firstSpawnPoint);

			if (PlayerActor.instance == null)
			{
				SpectatorController.instance.SetupBindTransform(spawnPointTransform);
			}
		}
		else
		{
			string customPointDescription = MatchContext.SpawnService.SelectedPointData.PointDescription;
			
			// Caption order is the custom description, then the beacon letter, then the point
			// name; index 2 without a description shows "C".
			if (string.IsNullOrEmpty(customPointDescription))
			{
				if (pointIndex >= 0 && pointIndex < BeaconNames.Length)
				{
					_pointKohText.text = BeaconNames[pointIndex];
				}
				else
				{
					_pointKohText.text = MatchContext.SpawnService.SelectedPointName;
				}
			}
			else
			{
				_pointKohText.text = customPointDescription;
			}

			if (PlayerActor.instance == null)
			{
				var captureZonesDependent = Match.instance as ICaptureZonesDependent;
				if (captureZonesDependent != null)
				{
					// pointIndex is used directly as the capture zone index, and the camera binds
					// to the parent of that zone's spawn point for the player's team.
					var captureZone = captureZonesDependent.captureZones[pointIndex];
					var spawnPointTransform = captureZone.GetSpawnPointByTeamIndex(
															Match.instance.SpawnPresetIndex,
															Match.instance.team);

					SpectatorController.instance.SetupBindTransform(spawnPointTransform.parent);
				}
			}
		}
	}

	public void SetAutospawnTimer(int slot, long autospawnAt)
	{
		// Only the given slot runs a countdown and every other view's countdown is stopped; a slot
		// outside the array stops them all.
		for (var i = 0; i < SpawnElementsView.Length; i++)
		{
			var spawnElementView = SpawnElementsView[i];
			if (i == slot)
			{
				spawnElementView.SetupAutospawnTimer(autospawnAt);
			}
			else
			{
				spawnElementView.DisableAutospawnCoroutine();
			}
		}
	}

	private void TryEnablePresetsPanel()
	{
		var source = new PresetsMatchSource();
		// With one purchased preset or none there is nothing to switch, so the panel is hidden.
		if (source.PurchasedPresetsCount <= 1)
		{
			_presetsPanel.gameObject.SetActive(false);
			return;
		}

		_presetsPanel.gameObject.SetActive(true);
		bool isCustomUnlocked = MatchContext.MatchPresetsService.IsPresetSwitchUnlocked();
		_presetsPanel.Init(isCustomUnlocked ? 
			PresetsChoosePanel.Type.AllPresetsSelectable : 
			PresetsChoosePanel.Type.BasicAndCustomPreset,
			MatchContext.MatchPresetsService.ActivePreset,
			source,
			PresetsChoosePanel.SinglePresetBehaviour.HideSingle);
	}

	private void OnPresetSelected(int presetIndex)
	{
		// The selection mark moves only when the service accepts the switch.
		bool isPresetSwitched = MatchContext.MatchPresetsService.TryChangeSet(presetIndex);
		if (isPresetSwitched)
		{
			_presetsPanel.MarkSelected(presetIndex);
		}
	}

	private void OnSlotSelected(int selectedSlot)
	{
		MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.SpawnClick));
		RobotSelectedEvent.SafeInvoke(selectedSlot);
	}

	public void OnActiveBuffsClick()
	{
		ActiveBuffsClickedEvent.SafeInvoke();
	}

	public void OnChangePointClick()
	{
		CancelPointSelectEvent.SafeInvoke();
	}

	public void OnCancelClick()
	{
		CancelSpawnPrepareEvent.SafeInvoke();
	}

	/// <summary>
	/// The slot count is the larger of garage slots and preset mechs, so garage 3 and preset 4 give
	/// four models, the last one NoSlot. Garage slots are SlotWithMech when selectable and
	/// EmptySlot otherwise. SpawnElementsView needs at least that many entries.
	/// </summary>
	private IEnumerator SetupSpawnElements(List<MechDataWrapper> actors, Action onFinished = null)
	{
		// The render wait starts before the slots are set up; its first check comes at the end of
		// the frame, after them.
		_waitForRenderingCoroutine = ApplicationContext.CoroutineRunner.Start(WaitForFinishingRender(onFinished));

		int presetIndex = MatchContext.MatchPresetsService.ActivePreset;
		int mechsInPresetCount = Match.instance.GetMechsCountFromPreset(presetIndex);
		int minSlotsToShow = Mathf.Max(Player.garage.MechSlotsCount, mechsInPresetCount);

		// Old models are unsubscribed and disposed before the array is replaced, so they stop
		// raising selection events and listening to services.
		if (_spawnElementModels != null)
		{
			for (int j = 0; j < _spawnElementModels.Length; j++)
			{
				if (_spawnElementModels[j] != null)
				{
					_spawnElementModels[j].RobotSelectedEvent -= OnSlotSelected;
					_spawnElementModels[j].Dispose();
				}
			}
		}

		_spawnElementModels = new SpawnElementModel[minSlotsToShow];
		
		for (var i = 0; i < minSlotsToShow; i++)
		{
			SpawnElementType elementType = i >= Player.garage.MechSlotsCount ?
				SpawnElementType.NoSlot :
				SpawnPanelUtilities.IsSlotAvailableForSelection(i) ?
					SpawnElementType.SlotWithMech :
					SpawnElementType.EmptySlot;

			MechDataWrapper wrapper = Match.instance.GetMechDataBySlotAndPresetForSelection(i, presetIndex);
			SetupSpawnElement(wrapper, SpawnElementsView[i], i, elementType);
		}

		// This coroutine ends only when the render wait does.
		yield return _waitForRenderingCoroutine;
	}

	private void SetupSpawnElement(
		MechDataWrapper wrapper, 
		SpawnElementView spawnElementView, 
		int i, 
		SpawnElementType elementType)
	{
		var element = spawnElementView;
		var spawnElementModel = _spawnElementModels[i] = new SpawnElementModel(element, i);

		// The view subscribes before Setup so it receives the initial type, actor and state
		// events.
		element.Init(spawnElementModel);
		spawnElementModel.RobotSelectedEvent += OnSlotSelected;
		
		spawnElementModel.Setup(elementType, wrapper, elementType == SpawnElementType.SlotWithMech
			? SpawnElementState.ReadyForAction
			: SpawnElementState.None);
	}

	private IEnumerator WaitForFinishingRender(Action onFinished)
	{
		bool allRendersFinished;
		
		do
		{
			yield return new WaitForEndOfFrame();

			allRendersFinished = true;
			// Every view in the array is checked, not only the ones just set up; one unfinished
			// view keeps the loop going for another frame.
			SpawnElementsView.Foreach(view => allRendersFinished &= view.IsRenderFinished);
		} while (!allRendersFinished);

		_waitForRenderingCoroutine = null;
		onFinished.SafeInvoke();
	}

	public void MailReceived(BeaconWasStolenWhileSpawnPanelActive message)
	{
		_notificationPanel.Show(Localization.GetText(BeaconStolenKey));
	}

	public override void HandleBackClick()
	{
		// Back closes the panel only when a player actor exists or the map can be shown.
		bool shouldClose = PlayerActor.instance != null || MatchContext.SpawnService.ShouldShowMap();
		if (shouldClose)
			Hide();
	}

	public bool IsOnScreen()
	{
		return gameObject.GetActive();
	}

	/// <summary>
	/// Explicit interface member, so tests reach the view array without it being public.
	/// </summary>
	SpawnElementView[] ISpawnPanelForTest.SpawnElementsView
	{
		get
		{
			return SpawnElementsView;
		}
	}
}
