/*
 * Keeps an on-screen damage log: AddDamage writes one formatted, colour-coded line into a pool of
 * up to 20 Text lines and reuses the oldest line once the pool is full. ParseDamageInfo turns a
 * DamageInfo into an "actor:equipment" label and reports whether the local player caused the
 * damage.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Game.Core;
using Game.Equipment;
using Game.Mail;
using Game.Damage;
using Game.Actor;

public class DamageDebugPopup : MonoBehaviour, IMailSubscriber<DamageMessage>
{
	internal enum DamageReceivedType
	{
		You,
		Enemy,
	}

	/// <summary>
	/// Line colours: red for damage the local player takes, yellow for damage enemies take.
	/// </summary>
	private static readonly Dictionary<DamageReceivedType, Color> damageTypeColors = new Dictionary<DamageReceivedType, Color>
	{
		{ DamageReceivedType.You, Color.red },
		{ DamageReceivedType.Enemy, Color.yellow },
	};

	public Transform Content;

	private const int logsCount = 20;
	private int _currentLogUsed;

	private const string LocalPlayerName = "YOU";
	private const string ShieldTag = "EnergyShield";
	private const string LogLinePath = "UI/Popups/LogLine";

	private List<Text> _logs = new List<Text>();
	private static string _prefabPath = "UI/Popups/DamageDebugPopup";

	public void MailReceived(DamageMessage message)
	{
	}

	private void AddDamage(string receiver, float damage, string causer, DamageReceivedType type)
	{
		string content = string.Format("[{0}] received [{1}] damage from [{2}]", receiver, damage, causer);

		Text text = null;
		// Until logsCount lines are used, the next unused line is taken. After that, the oldest
		// line (index 0) is moved to the end of the list and rewritten, so the 21st entry
		// overwrites the first.
		if (_currentLogUsed != logsCount)
		{
			text = _logs[_currentLogUsed++];
		}
		else
		{
			text = _logs[0];
			_logs.RemoveAt(0);
			_logs.Add(text);
		}
		text.text = content;
		text.color = damageTypeColors[type];
		// Moving the line to the end of its parent puts the newest entry last in the display.
		text.transform.SetAsLastSibling();
		text.gameObject.SetActive(true);
	}

	private string ParseDamageInfo(DamageInfo damageInfo, ref bool attackerIsPlayer)
	{
		if (damageInfo == null)
			return string.Empty;

		string actorName = string.Empty;
		string equipmentName = string.Empty;

		if (damageInfo.causer != null)
		{
			IEquipmentComponent equipmentComponent = damageInfo.causer as IEquipmentComponent;

			if (equipmentComponent != null && equipmentComponent.Equipment != null)
			{
				IEquipment equipment = equipmentComponent.Equipment;
				IActor actor = equipment.actor;
				if (actor != null)
				{
					actorName = actor.name;
					// attackerIsPlayer is only ever set to true, never cleared, so the caller must
					// pass false in. For example, the player's equipment "Laser" gives
					// "YOU:Laser", and a causer that is not an equipment component gives ":".
					if (actor == PlayerActor.instance)
					{
						attackerIsPlayer = true;
						actorName = LocalPlayerName;
					}
				}
				equipmentName = equipment.equipmentName;
			}
		}

		return string.Format("{0}:{1}", actorName, equipmentName);
	}
}
