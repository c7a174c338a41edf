/*
 * Runs a single-player tutorial match in which the player captures zones. Assigning captureZones
 * wraps each CaptureZone in a nested CaptureZoneController. After MatchStarted resets the scores,
 * a coroutine runs every half second: it advances each zone by the elapsed time, adds points for
 * the zones each team owns, and raises TeamScoreChangedEvent. Zone controllers raise this match's
 * zone events rather than posting mail, and react only to the player's actor. MatchFinished stops
 * the coroutine and unhooks the zones.
 */
using System;
using System.Collections;
using Game.Match;
using UnityEngine;

public class TutorialKOHMatch : SingleplayerMatch, ICaptureZonesDependent
{
	public event Action<int, int> TeamScoreChangedEvent;

	public event Action<TutorialKOHMatch.CaptureZoneController> onZoneCapturingValueChanged;

	public event Action<TutorialKOHMatch.CaptureZoneController> onZoneStartCapturing;

	public event Action<TutorialKOHMatch.CaptureZoneController> onZoneStopCapturing;

	public event Action<TutorialKOHMatch.CaptureZoneController> onZoneCaptured;

	public override MatchType matchType
	{
		get
		{
			return MatchType.TutorialKOH;
		}
	}

	public CaptureZone[] captureZones
	{
		get
		{
			return this._captureZoneObjects;
		}
		set
		{
			this._captureZoneObjects = value;
			this._captureZones = new TutorialKOHMatch.CaptureZoneController[value.Length];
			for (int i = 0; i < this._captureZoneObjects.Length; i++)
			{
				CaptureZone captureZone = this._captureZoneObjects[i];
				// Each controller's id is its zone's index in the array.
				this._captureZones[i] = new TutorialKOHMatch.CaptureZoneController(this, i, captureZone);
			}
		}
	}

	private void MatchFinalize()
	{
		foreach (TutorialKOHMatch.CaptureZoneController captureZoneController in this._captureZones)
		{
			captureZoneController.OnDestroy();
		}
	}

	private void UpdateZones(float dt)
	{
		foreach (TutorialKOHMatch.CaptureZoneController captureZoneController in this._captureZones)
		{
			captureZoneController.Update(dt);
		}
	}

	/// <summary>
	/// Each tick adds owned zones × (zone lead + 1) × perPointRatio × dt, truncated to an int and
	/// capped at winScore. For example, 2 zones against 0 with ratio 1 and dt 0.5 gives 2 × 3 × 1 ×
	/// 0.5 = 3 points.
	/// </summary>
	private void UpdateScores(float dt)
	{
		int team0Zones = 0;
		int team1Zones = 0;
		for (int i = 0; i < this._captureZones.Length; i++)
		{
			TutorialKOHMatch.CaptureZoneController captureZoneController = this._captureZones[i];
			int teamOwnerId = captureZoneController.GetTeamOwnerId();
			if (teamOwnerId >= 0)
			{
				// Tutorial zones only report owner -1 or 0, so team 1 never gains zones here.
				team0Zones += ((teamOwnerId != 0) ? 0 : 1);
				team1Zones += ((teamOwnerId != 1) ? 0 : 1);
			}
		}
		this._scores[0] = Mathf.Min(this._scores[0] + (int)((float)(team0Zones * (Mathf.Max(0, team0Zones - team1Zones) + 1) * this.perPointRatio) * dt), this.winScore);
		this._scores[1] = Mathf.Min(this._scores[1] + (int)((float)(team1Zones * (Mathf.Max(0, team1Zones - team0Zones) + 1) * this.perPointRatio) * dt), this.winScore);
		if (this.TeamScoreChangedEvent != null)
		{
			this.TeamScoreChangedEvent(0, this._scores[0]);
			this.TeamScoreChangedEvent(1, this._scores[1]);
		}
	}

	protected override void MatchStarted()
	{
		for (int i = 0; i < this._scores.Length; i++)
		{
			this._scores[i] = 0;
		}
		base.MatchStarted();
		base.StartCoroutine(this.UpdateCoroutine());
	}

	protected override void MatchFinished(MatchState finishState)
	{
		base.MatchFinished(finishState);
		base.StopAllCoroutines();
		this.MatchFinalize();
	}

	private IEnumerator UpdateCoroutine()
	{
		// dt is measured from Time.time rather than assumed to be 0.5 s, so the first tick runs
		// with a dt of about zero.
		YieldInstruction periodYI = new WaitForSeconds(0.5f);
		float prevT = Time.time;
		for (;;)
		{
			float dt = Time.time - prevT;
			prevT = Time.time;
			this.UpdateZones(dt);
			this.UpdateScores(dt);
			yield return periodYI;
		}
	}

	public Transform GetSpawnPoint(string pointName, int presetIndex, int pointIndex)
	{
		Transform[] spawnPoints = base.GetSpawnPoints(presetIndex);
		if (spawnPoints == null || spawnPoints.Length == 0)
		{
			return null;
		}
		// A pointIndex of zero or less, or past the end of the array, falls back to the first
		// spawn point.
		int index = (pointIndex <= 0 || pointIndex >= spawnPoints.Length) ? 0 : pointIndex;
		return spawnPoints[index];
	}

	public int winScore = 100;

	public int perPointRatio = 1;

	private TutorialKOHMatch.CaptureZoneController[] _captureZones;

	private CaptureZone[] _captureZoneObjects;

	private int[] _scores = new int[2];

	/// <summary>
	/// Tutorial zone logic: only the player's actor counts, the player captures as team 0, and the
	/// zone events go to the owning match.
	/// </summary>
	public class CaptureZoneController
	{
		public CaptureZoneController(TutorialKOHMatch owner, int id, CaptureZone captureZone)
		{
			this._owner = owner;
			this._id = id;
			this._captureZone = captureZone;
			// Sets the zone's controller reference to null, so the CaptureZone holds no
			// ICaptureZoneController for tutorial zones.
			this._captureZone.controller = null;
			this._captureZone.onActorEnter += this.OnActorEnter;
			this._captureZone.onActorExit += this.OnActorExit;
		}

		public int id
		{
			get
			{
				return this._id;
			}
		}

		public string name
		{
			get
			{
				return this._captureZone.name;
			}
		}

		public float captureValue
		{
			get
			{
				return this._captureValue;
			}
		}

		public bool isCaptured
		{
			get
			{
				return this._isCaptured;
			}
		}

		public CaptureZone captureZone
		{
			get
			{
				return this._captureZone;
			}
		}

		/// <summary>
		/// Returns team 0 only once the zone is captured and its value is non-zero; otherwise
		/// returns -1.
		/// </summary>
		public int GetTeamOwnerId()
		{
			if (this._captureValue == 0f || !this._isCaptured)
			{
				return -1;
			}
			return 0;
		}

		public int GetTeamCapturerId()
		{
			return (!this._playerPresent) ? -1 : 0;
		}

		private void OnActorEnter(CaptureZone cz, Game.Actor.IActor actor)
		{
			if (actor == Game.Actor.PlayerActor.instance)
			{
				this._playerPresent = true;
				this.OnZoneStartCapturing();
				this.UpdateCapturingSpeed();
			}
		}

		private void OnActorExit(CaptureZone cz, Game.Actor.IActor actor)
		{
			if (actor == Game.Actor.PlayerActor.instance)
			{
				this._playerPresent = false;
				this.UpdateCapturingSpeed();
				this.OnZoneStopCapturing();
			}
		}

		public void OnDestroy()
		{
			this._captureZone.onActorEnter -= this.OnActorEnter;
			this._captureZone.onActorExit -= this.OnActorExit;
		}

		private void UpdateCapturingSpeed()
		{
			// The speed is 1 while the player is inside and 0 otherwise, so progress holds still
			// rather than decaying; 1 × 0.2 per second fills the zone in 5 seconds.
			this._capturingSpeed = (float)((!this._playerPresent) ? 0 : 1);
		}

		private void OnZoneStopCapturing()
		{
			if (this._owner.onZoneStopCapturing != null)
			{
				this._owner.onZoneStopCapturing(this);
			}
		}

		private void OnZoneCaptured()
		{
			this._isCaptured = true;
			// The zone shows as friendly only when the match's team index is 0.
			this._captureZone.state = ((this.GetTeamOwnerId() != this._owner.team.index) ? CaptureZone.State.CapturedByEnemies : CaptureZone.State.CapturedByFriends);
			if (this._owner.onZoneCaptured != null)
			{
				this._owner.onZoneCaptured(this);
			}
		}

		private void OnZoneStartCapturing()
		{
			// Once the zone is captured, later entries raise no start event.
			if (!this._isCaptured && this._owner.onZoneStartCapturing != null)
			{
				this._owner.onZoneStartCapturing(this);
			}
		}

		/// <summary>
		/// The zone is captured only if the player is present when the value reaches ±1. After that
		/// the value stays saturated, so later updates raise no further events.
		/// </summary>
		private void SetCaptureValue(float newValue)
		{
			if (this._captureValue != newValue)
			{
				if (!(this._captureValue >= 1f) || !(newValue >= 1f))
				{
					if (!(this._captureValue <= -1f) || !(newValue <= -1f))
					{
						if (Mathf.Abs(newValue) >= 1f)
						{
							newValue = Mathf.Clamp(newValue, -1f, 1f);
							if (this._playerPresent)
							{
								this.OnZoneCaptured();
							}
						}
						this._captureValue = newValue;
						if (this._owner.onZoneCapturingValueChanged != null)
						{
							this._owner.onZoneCapturingValueChanged(this);
						}
					}
				}
			}
		}

		public void Update(float dt)
		{
			float newValue = this._captureValue + this._capturingSpeed * TutorialKOHMatch.CaptureZoneController._capturingAbsoluteSpeed * dt;
			this.SetCaptureValue(newValue);
		}

		private const float _capturingTime = 5f;

		private const float _capturingAbsoluteSpeed = 0.2f;

		private TutorialKOHMatch _owner;

		private CaptureZone _captureZone;

		private int _id = -1;

		private bool _playerPresent;

		private float _captureValue;

		private bool _isCaptured;

		private float _capturingSpeed;
	}
}
