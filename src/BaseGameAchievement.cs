/*
 * Tracks one achievement's progress in PlayerPrefs, under keys built from its id, and sends that
 * progress to Unity's Social API. Add reads the stored value and adds to it, then Set caps it at
 * the target and saves it. ReportProgress compares the stored progress with the last value that
 * was sent successfully and with any report still waiting for its callback, then sends the
 * progress as a percentage. OnReportResult clears the waiting marker and, on success, records the
 * value as sent. The game-event methods at the end do nothing here; subclasses override the ones
 * they count.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Weapon;

public class BaseGameAchievement
{
	public BaseGameAchievement(string achievementId, int targetValue)
	{
		_id = achievementId;
		_targetValue = targetValue;
	}
	
	public string id { get { return _id; } }
	public int targetValue { get { return _targetValue; } }

	public virtual void Add(int value)
	{
		// A zero value returns without reading storage. A negative value goes through and lowers
		// the stored progress, because Set only caps the upper end.
		if (value == 0)
			return;
		
		int savedProgress = GetInt(_progressKey, 0);
		int newProgress = savedProgress + value;
		Set(newProgress);
	}

	public virtual void Set(int value)
	{
		// Only the upper bound is enforced: with target 10, Set(14) stores 10, but Set(-2) stores
		// -2.
		if (value>targetValue)
			value = targetValue;
		
		SaveInt(_progressKey, value);
	}

	public virtual void Unlock()
	{
		Set(_targetValue);
	}

	public virtual void ResetProgress()
	{
		// With both keys deleted, GetInt returns 0 for each, so any later positive progress counts
		// as unsent.
		DeleteKey(_progressKey);
		DeleteKey(_sendedProgressKey);
	}

	public virtual void ReportProgress()
	{
		int savedSendedProgress = GetInt(_sendedProgressKey, 0);
		int savedProgress = GetInt(_progressKey, 0);
			
		if (savedProgress<=savedSendedProgress) //nothing to send
			return;
		
		// Stops a second send for the same or a lower value while an earlier report is still
		// waiting for its callback.
		if (savedProgress<=_submitingProgress) //this progress has been sended already
			return;
		
		ReportProgress(savedProgress);
	}
	
	protected void ReportProgress(int value)
	{
		// This is set before the call, so a callback that runs at once can still reset it to 0 in
		// OnReportResult.
		_submitingProgress = value;
		if (Player.isLoggedInSocial)
		{
			// The value is sent as a percentage: progress 3 with target 10 sends 30.
			Social.ReportProgress(_id, 100.0f*value/targetValue, (success)=>
			{
				OnReportResult(success, value);
			});
		}
		else
		{
			// When the player is not logged in, this counts as a failed send, so the sent key
			// stays unchanged and a later ReportProgress tries again.
			OnReportResult(false, value);
		}
	}

	protected virtual void OnReportResult(bool success, int value)
	{
		// The marker is cleared whether or not the send succeeded, so a failed value can be sent
		// again on the next call.
		_submitingProgress = 0;
		if (success)
			SaveInt(_sendedProgressKey, value);
	}

	protected string _id = string.Empty;
	protected int _targetValue = 1;

	protected float _submitingProgress = 0;
	private const string _progressKey = "__progress";
	private const string _sendedProgressKey = "__sendedProgress";

	protected string GetFullParamName(string paramName)
	{
		// With id "win10" and param "__progress", the key is "achievement_win10___progress".
		return string.Format("achievement_{0}_{1}", _id, paramName);
	}
	
	protected void SaveInt(string name, int value)
	{
		PlayerPrefs.SetInt(GetFullParamName(name), value);
		// Every save helper writes to disk at once with PlayerPrefs.Save.
		PlayerPrefs.Save();
	}

	protected int GetInt(string name, int defaultVal)
	{
		return PlayerPrefs.GetInt(GetFullParamName(name), defaultVal);
	}

	protected void SaveString(string name, string value)
	{
		PlayerPrefs.SetString(GetFullParamName(name), value);
		PlayerPrefs.Save();
	}
	
	protected string GetString(string name, string defaultVal)
	{
		return PlayerPrefs.GetString(GetFullParamName(name), defaultVal);
	}

	protected void SaveFloat(string name, float value)
	{
		PlayerPrefs.SetFloat(GetFullParamName(name), value);
		PlayerPrefs.Save();
	}

	protected float GetFloat(string name, float defaultVal)
	{
		return PlayerPrefs.GetFloat(GetFullParamName(name), defaultVal);
	}

	protected void SaveBool(string name, bool value)
	{
		PlayerPrefs.SetInt(GetFullParamName(name), value ? 1 : 0);
		PlayerPrefs.Save();
	}

	protected bool GetBool(string name, bool defaultVal)
	{
		// Any stored nonzero int reads back as true.
		return PlayerPrefs.GetInt(GetFullParamName(name), defaultVal ? 1 : 0) == 0 ? false : true;
	}
	
	protected void SaveStringArray(string name, string[] value)
	{
		// A null or empty array is stored as an empty string. Elements are joined with ';', so an
		// element that contains ';' splits into several on read.
		string str = string.Empty; 
		if (value != null && value.Length > 0)
		{
			str = value[0];
			for (int i = 1; i < value.Length; i++)
			{
				str	+= ';' + value[i];
			}
		}	
		PlayerPrefs.SetString(GetFullParamName(name), str);
		PlayerPrefs.Save();
	}

	protected string[] GetStringArray(string name, string[] defaultVal)
	{
		// Reading with a null default tells a missing key apart from a stored one. A stored empty
		// string comes back as a one-element array holding "".
		string str = PlayerPrefs.GetString(GetFullParamName(name),null);
		if (str != null)
			return str.Split(';');
		return defaultVal;
	}

	protected void DeleteKey(string name)
	{
		PlayerPrefs.DeleteKey(GetFullParamName(name));
	}

	public virtual void PlayerLevelUp(int newLevel){}

	public virtual void MatchStarted() {}
	public virtual void MatchFinished(bool win){}

	public virtual void EquipmentBought(EquipmentFullInfo equipment){}

	public virtual void MechBought(MechFullInfo mech){}

	public virtual void ActorSpawned(){}

	public virtual void PlayerActorSpawned(){}

	public virtual void PlayerKillMech(Mech playerMech, Mech targetMech, Weapon killedByPlayerWeapon){}

	public virtual void TeamCapturedKOHZone(int zoneId, bool isOwnersAreFriends){}
	public virtual void PlayerCaptureKOHZone(int zoneId){}
	
	public virtual void PlayerTeamResultPosition(int position){}
}
