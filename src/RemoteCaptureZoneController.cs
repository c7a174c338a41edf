/*
 * Mirrors a capture zone whose value is set from outside through SetState. It clamps the value to
 * [-1, 1], infers state transitions from the value alone, and posts the same MailMessenger
 * messages that the local controller posts. Update and Destroy do nothing, and IsActorInZone and
 * RemoveActor always return true.
 */
using Game.Mail;
using UnityEngine;

public class RemoteCaptureZoneController : ICaptureZoneController
{
	public ZoneState State
	{
		get
		{
			return this.state;
		}
	}

	public int Id { get; private set; }

	public string Name
	{
		get
		{
			return this._captureZone.name;
		}
	}

	public float CaptureValue { get; private set; }

	public bool IsCaptured
	{
		get
		{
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

	public RemoteCaptureZoneController(int ownerTeamId, int id, CaptureZone captureZone)
	{
		this._ownerTeamIndex = ownerTeamId;
		this.Id = id;
		this._captureZone = captureZone;
		this._captureZone.controller = this;
	}

	public bool IsActorInZone(Game.Actor.IActor actor)
	{
		return true;
	}

	public bool RemoveActor(Game.Team.ITeamMember teamActor, Game.Team.Team team)
	{
		return true;
	}

	public void Destroy()
	{
	}

	public int GetTeamOwnerId()
	{
		if (this.CaptureValue == 0f)
		{
			return -1;
		}
		return (this.CaptureValue >= 0f) ? 1 : 0;
	}

	public void Update(float dt)
	{
	}

	/// <summary>
	/// The captured flag is not read. Unchanged values, and values that stay saturated at one end,
	/// are ignored.
	/// </summary>
	public void SetState(float captureVal, bool captured)
	{
		if (this.CaptureValue != captureVal)
		{
			if (!(this.CaptureValue >= 1f) || !(captureVal >= 1f))
			{
				if (!(this.CaptureValue <= -1f) || !(captureVal <= -1f))
				{
					float captureValue = this.CaptureValue;
					this.CaptureValue = Mathf.Clamp(captureVal, -1f, 1f);
					if (captureVal == 0f)
					{
						if (this.State == ZoneState.DuringSteal)
						{
							// A steal that reaches zero reports Stolen for the team opposite the
							// old sign, so a positive old value reports team 0.
							this.SetState(ZoneState.Stolen, (captureValue >= 0f) ? 0 : 1);
						}
						this.SetState(ZoneState.Neutral, -1);
						this._captureZone.state = CaptureZone.State.Neutral;
					}
					else if (Mathf.Abs(captureVal) >= 1f)
					{
						int ownerId = this.GetTeamOwnerId();
						this.SetState(ZoneState.Captured, ownerId);
						this._captureZone.state = ((ownerId != this._ownerTeamIndex) ? CaptureZone.State.CapturedByEnemies : CaptureZone.State.CapturedByFriends);
					}
					else if (Mathf.Abs(captureVal) < 1f)
					{
						// A partial value turns Captured into DuringSteal for the non-owning team,
						// and Neutral into DuringCapture for the sign's team. Any other state is
						// left unchanged.
						if (this.State == ZoneState.Captured)
						{
							int stealerId = (this.GetTeamOwnerId() != 1) ? 1 : 0;
							this.SetState(ZoneState.DuringSteal, stealerId);
						}
						else if (this.State == ZoneState.Neutral)
						{
							this.SetState(ZoneState.DuringCapture, this.GetTeamOwnerId());
						}
					}
					MailMessenger.AddMessageToInbox(new ZoneCapturingValueChangedMessage(this));
				}
			}
		}
	}

	/// <summary>
	/// A message is posted only when the state changes; a change of team alone does not post.
	/// </summary>
	private void SetState(ZoneState state, int teamId)
	{
		if (this.state != state)
		{
			this.state = state;
			MailMessenger.AddMessageToInbox(new ZoneStateChanged(this, teamId));
		}
	}

	private int _ownerTeamIndex;

	private CaptureZone _captureZone;

	private ZoneState state;
}
