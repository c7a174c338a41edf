/*
 * Runs a capture zone on this client. It keeps a list of the team members standing in a
 * CaptureZone and turns that list into a signed capture speed. Each Update moves a capture value
 * in the range [-1, 1] by that speed; negative values belong to team 0 and positive values to team
 * 1. The CaptureZone's enter and exit callbacks keep the _actors list and the _isBlocked flag up
 * to date and recompute the speed. SetCaptureValue turns value crossings into state transitions,
 * and each transition and value change is posted through MailMessenger. Destroy unhooks the
 * handlers that the constructor subscribes.
 */
using System.Collections.Generic;
using Game.Mail;
using UnityEngine;

public class LocalCaptureZoneController : ICaptureZoneController
{
	public ZoneState State
	{
		get
		{
			return this.state;
		}
	}

	public int Id
	{
		get
		{
			return this._id;
		}
	}

	public string Name
	{
		get
		{
			return this._captureZone.name;
		}
	}

	public float CaptureValue
	{
		get
		{
			return this._captureValue;
		}
	}

	public bool IsCaptured
	{
		get
		{
			// DuringSteal still counts as captured, because the owner keeps the zone until the
			// value reaches zero.
			return this.State == ZoneState.Captured || this.State == ZoneState.DuringSteal;
		}
	}

	public CaptureZone captureZone
	{
		get
		{
			return this._captureZone;
		}
	}

	public LocalCaptureZoneController(KOHGame owner, int id, CaptureZone captureZone)
	{
		this._owner = owner;
		this._id = id;
		this._captureZone = captureZone;
		this._captureZone.controller = this;
		this._captureZone.onActorEnter += this.OnActorEnter;
		this._captureZone.onActorExit += this.OnActorExit;
	}

	/// <summary>
	/// A ZoneStateChanged message is posted only when the state or the reported team differs from
	/// the last post, so a repeated pair is silent. Only Captured and Neutral update the
	/// CaptureZone's friend/enemy display; other states leave it unchanged.
	/// </summary>
	private void SetState(ZoneState state, int teamId)
	{
		if (state != this.state || teamId != this.prevTeamInMessage)
		{
			this.state = state;
			this.prevTeamInMessage = teamId;
			ZoneStateChanged message = new ZoneStateChanged(this, teamId);
			MailMessenger.AddMessageToInbox(message);
			if (state == ZoneState.Captured)
			{
				// The owner is taken from the sign of the value and compared with the local game's
				// team index.
				this._captureZone.state = ((this.GetTeamOwnerId() != this._owner.team.index) ? CaptureZone.State.CapturedByEnemies : CaptureZone.State.CapturedByFriends);
			}
			else if (state == ZoneState.Neutral)
			{
				this._captureZone.state = CaptureZone.State.Neutral;
			}
		}
	}

	private Game.Team.ITeamMember GetTeamMember(Game.Actor.IActor actor)
	{
		return Game.Common.Iface.FindIface<Game.Team.ITeamMember>(actor);
	}

	private void OnActorEnter(CaptureZone cz, Game.Actor.IActor actor)
	{
		Game.Team.ITeamMember teamMember = this.GetTeamMember(actor);
		// The member is removed first, so a member who is already listed re-enters as an exit
		// followed by an enter, and the list never holds duplicates.
		this.RemoveActor(teamMember, teamMember.Team);
		if (!this._isBlocked)
		{
			// Blocking is tested against the newcomer before it is added. Reading _actors[0] is
			// safe here because GetIsBlocked only returns true for a non-empty list. If the zone
			// becomes newly blocked and the listed team does not hold it, every listed capturer
			// gets a stop message.
			this._isBlocked = this.GetIsBlocked(teamMember);
			if (this._isBlocked && !this.IsCapturedByPlayerTeam(this._actors[0]))
			{
				this.OnZoneStopCapturing();
			}
		}
		this._actors.Add(teamMember);
		// A member of the holding team never starts a capture. The first member starts the whole
		// zone, and each later member only gets its own start message.
		if (!this._isBlocked && !this.IsCapturedByPlayerTeam(teamMember))
		{
			if (this._actors.Count == 1)
			{
				this.OnZoneStartCapturing();
			}
			else
			{
				this.OnActorStartCapturing(teamMember);
			}
		}
		this.UpdateCapturingSpeed();
	}

	private void OnActorExit(CaptureZone cz, Game.Actor.IActor actor)
	{
		Game.Team.ITeamMember teamMember = this.GetTeamMember(actor);
		this.RemoveActor(teamMember, teamMember.Team);
	}

	public bool IsActorInZone(Game.Actor.IActor actor)
	{
		Game.Team.ITeamMember teamMember = this.GetTeamMember(actor);
		return this._actors.Contains(teamMember);
	}

	/// <summary>
	/// Returns false when the member is not in the list, and true once it has been removed.
	/// </summary>
	public bool RemoveActor(Game.Team.ITeamMember teamActor, Game.Team.Team team)
	{
		if (!this._actors.Contains(teamActor))
		{
			return false;
		}
		// The last member leaving gets its stop message, then the list is emptied and blocking is
		// reset.
		if (this._actors.Count == 1)
		{
			this.OnZoneStopCapturing();
			this._isBlocked = false;
			this._actors.Clear();
			this.UpdateCapturingSpeed();
			return true;
		}
		this._actors.Remove(teamActor);
		// While the zone is blocked, blocking is rechecked against the first remaining member; if
		// the contest has ended and that member's team does not hold the zone, capture restarts
		// for everyone inside. When the zone is not blocked, only the leaving member gets a stop
		// message, built with the team passed in by the caller.
		if (this._isBlocked)
		{
			this._isBlocked = this.GetIsBlocked(null);
			if (!this._isBlocked && this._actors.Count > 0 && !this.IsCapturedByPlayerTeam(this._actors[0]))
			{
				this.OnZoneStartCapturing();
			}
		}
		else
		{
			this.OnActorStopCapturing(teamActor, team);
		}
		this.UpdateCapturingSpeed();
		return true;
	}

	public void Destroy()
	{
		this._captureZone.onActorEnter -= this.OnActorEnter;
		this._captureZone.onActorExit -= this.OnActorExit;
	}

	private bool IsCapturedByPlayerTeam(Game.Team.ITeamMember actor)
	{
		return this.GetTeamOwnerId() == actor.Team.index && this.IsCaptured;
	}

	/// <summary>
	/// Returns true when any listed member belongs to a different team from the reference member,
	/// which is additionalActor when given and otherwise the first listed member. An empty list is
	/// never blocked.
	/// </summary>
	private bool GetIsBlocked(Game.Team.ITeamMember additionalActor)
	{
		if (this._actors.Count <= 0)
		{
			return false;
		}
		Game.Team.ITeamMember teamMember = (additionalActor == null) ? this._actors[0] : additionalActor;
		foreach (Game.Team.ITeamMember otherMember in this._actors)
		{
			if (otherMember.Team.index != teamMember.Team.index)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A value of 0 maps to -1 (no owner), a positive value to team 1, and a negative value to team
	/// 0.
	/// </summary>
	public int GetTeamOwnerId()
	{
		if (this._captureValue == 0f)
		{
			return -1;
		}
		return (this._captureValue >= 0f) ? 1 : 0;
	}

	/// <summary>
	/// Team 0 pushes the value negative and any other index pushes it positive, which matches
	/// GetTeamOwnerId.
	/// </summary>
	private float GetTeamSpeedDirection(int teamIdx)
	{
		return (teamIdx == 0) ? -1f : 1f;
	}

	/// <summary>
	/// A blocked zone does not move. With a non-zero value and nobody inside, a captured zone is
	/// pushed toward its own end, while an uncaptured zone is pulled back toward zero.
	/// </summary>
	private void UpdateCapturingSpeed()
	{
		this._capturingSpeed = 0f;
		if (this._isBlocked)
		{
			return;
		}
		if (this._actors.Count <= 0)
		{
			this._capturingSpeed = ((!this.IsCaptured) ? -1f : 1f) * Mathf.Sign(this._captureValue);
		}
		else
		{
			// One member moves at speed 1, and each extra member adds 0.5; for example, three
			// team-1 members give +2.0.
			this._capturingSpeed = this.GetTeamSpeedDirection(this._actors[0].Team.index) * (1f + (float)(this._actors.Count - 1) * 0.5f);
		}
	}

	private void OnActorStartCapturing(Game.Team.ITeamMember teamMemberActor)
	{
		Game.Actor.IActor actor = Game.Common.Iface.FindIface<Game.Actor.IActor>(teamMemberActor);
		// A member is stealing when the zone is captured and that member's team is not the owner.
		bool isStealing = this.IsCaptured && this.GetTeamOwnerId() != teamMemberActor.Team.index;
		MailMessage message = null;
		if (isStealing)
		{
			message = new ActorStartStealingZoneMessage(actor, this);
		}
		else
		{
			message = new ActorStartCapturingZoneMessage(actor, this);
		}
		MailMessenger.AddMessageToInbox(message);
	}

	private void OnActorStopCapturing(Game.Team.ITeamMember teamMemberActor, Game.Team.Team team)
	{
		Game.Actor.IActor actor = Game.Common.Iface.FindIface<Game.Actor.IActor>(teamMemberActor);
		bool isStealing = this.IsCaptured && this.GetTeamOwnerId() != team.index;
		MailMessage message = null;
		if (isStealing)
		{
			message = new ActorStopStealingZoneMessage(actor, this);
		}
		else
		{
			message = new ActorStopCapturingZoneMessage(actor, this);
		}
		MailMessenger.AddMessageToInbox(message);
	}

	private void OnZoneStopCapturing()
	{
		foreach (Game.Team.ITeamMember teamMemberActor in this._actors)
		{
			this.OnActorStopCapturing(teamMemberActor, teamMemberActor.Team);
		}
	}

	private void OnZoneCaptured()
	{
		this.SetState(ZoneState.Captured, this.GetTeamOwnerId());
		foreach (Game.Team.ITeamMember teamMemberActor in this._actors)
		{
			this.OnActorStopCapturing(teamMemberActor, teamMemberActor.Team);
		}
	}

	private void OnZoneStartCapturing()
	{
		// The zone state and its team come from the first listed member. Every caller reaches this
		// point only with a non-empty list.
		bool isStealing = this.IsCaptured && this._actors.Count > 0 && this.GetTeamOwnerId() != this._actors[0].Team.index;
		ZoneState state = (!isStealing) ? ZoneState.DuringCapture : ZoneState.DuringSteal;
		int teamId = this._actors[0].Team.index;
		this.SetState(state, teamId);
		foreach (Game.Team.ITeamMember teamMemberActor in this._actors)
		{
			this.OnActorStartCapturing(teamMemberActor);
		}
	}

	/// <summary>
	/// When a captured zone loses its value, the controller posts Stolen, stops every member, posts
	/// Neutral, and then restarts capture for anyone still inside. An uncaptured zone just goes to
	/// Neutral with no team.
	/// </summary>
	private void OnZoneBecameNeutral()
	{
		if (this.IsCaptured)
		{
			// Reports the first member's team, or -1 when nobody is inside.
			int teamId = (this._actors.Count <= 0) ? -1 : this._actors[0].Team.index;
			this.SetState(ZoneState.Stolen, teamId);
			foreach (Game.Team.ITeamMember teamMemberActor in this._actors)
			{
				this.OnActorStopCapturing(teamMemberActor, teamMemberActor.Team);
			}
			this.SetState(ZoneState.Neutral, teamId);
			if (this._actors.Count > 0)
			{
				this.OnZoneStartCapturing();
			}
		}
		else
		{
			this.SetState(ZoneState.Neutral, -1);
		}
	}

	private void OnZoneRestored()
	{
		int teamId = (this._actors.Count <= 0) ? -1 : this._actors[0].Team.index;
		this.SetState(ZoneState.Captured, teamId);
	}

	private void SetCaptureValue(float newValue)
	{
		// Unchanged values are ignored, and so are moves that stay saturated at either end, so a
		// zone that is fully held does not post again.
		if (this._captureValue == newValue)
		{
			return;
		}
		if (this._captureValue >= 1f && newValue >= 1f)
		{
			return;
		}
		if (this._captureValue <= -1f && newValue <= -1f)
		{
			return;
		}
		bool wasNeutral = this._captureValue == 0f;
		// Reaching zero, or crossing it from a non-zero value, passes through neutral first. With
		// nobody inside, the value stops at 0. For example, 0.05 at speed -1 with dt 0.5 gives
		// -0.05, which becomes neutral and then 0.
		if (!wasNeutral && (Mathf.Sign(this._captureValue) != Mathf.Sign(newValue) || newValue == 0f))
		{
			this._captureValue = 0f;
			this.OnZoneBecameNeutral();
			if (this._actors.Count <= 0)
			{
				this._capturingSpeed = 0f;
				newValue = 0f;
			}
		}
		// Reaching either end clamps the value to ±1 before the owner is read. Occupants who are
		// not already the holders capture the zone; otherwise Captured is asserted again.
		if (Mathf.Abs(newValue) >= 1f)
		{
			newValue = Mathf.Clamp(newValue, -1f, 1f);
			this._captureValue = newValue;
			if (this._actors.Count > 0 && !this.IsCapturedByPlayerTeam(this._actors[0]))
			{
				this.OnZoneCaptured();
			}
			else
			{
				this.OnZoneRestored();
			}
		}
		this._captureValue = newValue;
		MailMessenger.AddMessageToInbox(new ZoneCapturingValueChangedMessage(this));
	}

	/// <summary>
	/// The speed is scaled by 0.2 per second, so one member fills the zone from 0 in 5 seconds and
	/// two members fill it in about 3.3 seconds.
	/// </summary>
	public void Update(float dt)
	{
		float newValue = this._captureValue + this._capturingSpeed * LocalCaptureZoneController._capturingAbsoluteSpeed * dt;
		this.SetCaptureValue(newValue);
	}

	/// <summary>
	/// Applies a value supplied from outside, then forces the state to Captured or Neutral with the
	/// owner taken from the new sign.
	/// </summary>
	public void SetState(float captureVal, bool captured)
	{
		this.SetCaptureValue(captureVal);
		ZoneState state = (!captured) ? ZoneState.Neutral : ZoneState.Captured;
		int teamId = this.GetTeamOwnerId();
		this.SetState(state, teamId);
	}

	private const float _capturingTime = 5f;

	private const float _capturingAbsoluteSpeed = 0.2f;

	private KOHGame _owner;

	private CaptureZone _captureZone;

	private int _id = -1;

	private float _captureValue;

	private float _capturingSpeed;

	private bool _isBlocked;

	private List<Game.Team.ITeamMember> _actors = new List<Game.Team.ITeamMember>();

	private ZoneState state;

	private int prevTeamInMessage = -1;
}
