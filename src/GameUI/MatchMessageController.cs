/*
 * Kill feed. Team member removals and multi-kill streaks become formatted messages. Names are
 * colored by their relation to the player and escaped for rich text. Messages are shown by
 * recycling a fixed pool of MatchMessageDestroy rows: the oldest row is reused for the newest
 * message, and older rows fade. Start builds the pool, localizes the plain-destroy format, and
 * subscribes to both teams, the match's team assignment and the multi-kill service.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Actor;
using Game.Core;
using Game.Damage;
using Game.Equipment;
using Game.Match;
using Game.Team;
using Game.Localization;

namespace GameUI
{
	public class MatchMessageController : MonoBehaviour
	{
		[SerializeField] RectTransform _container;
		[SerializeField] string _destroyedByWeaponMessageFormat;
		[SerializeField] string _destroyedMessageFormat;
		[SerializeField] string _multiKillMessageFormat;
		/// <summary>
		/// Alpha removed per step of age. The newest row has alpha 1.
		/// </summary>
		[SerializeField] float _transparencyStep = 0.25f;
		[SerializeField] BattleUIConfig _config;

		/// <summary>
		/// Ordered from oldest message first to newest last.
		/// </summary>
		readonly LinkedList<MatchMessageDestroy> _messageHolders = new LinkedList<MatchMessageDestroy>();
		/// <summary>
		/// The player's team layer. GetColor compares it with the layer of an actor's root object.
		/// </summary>
		int _allyTeamLayer;

		void Start()
		{
			// get all _messageHolders
			MatchMessageDestroy[] destroyHolders = _container.GetComponentsInChildren<MatchMessageDestroy>(true);
			for (var i = 0; i < destroyHolders.Length; i++)
				_messageHolders.AddLast(destroyHolders[i]);

			// Only this format is localized; the other two are used as serialized.
			_destroyedMessageFormat = Localization.GetText(_destroyedMessageFormat, false);

			// Listens to teams 0 and 1.
			for (var i = 0; i < 2; i++)
				TeamManager.GetTeamWithIndex(i).memberRemovedEvent += OnMemberRemoved;

			IMatch match = Match.instance;
			if (match != null)
			{
				match.TeamAssignedEvent += OnTeamAssigned;
				if (match.team != null)
					_allyTeamLayer = match.team.layer;
			}

			MatchContext.MultiKillService.OnMultiKillHappened += MultiKillHappened;
		}

		void OnDestroy()
		{
			IMatch match = Match.instance;
			if (match != null)
				match.TeamAssignedEvent -= OnTeamAssigned;

			for (var i = 0; i < 2; i++)
				TeamManager.GetTeamWithIndex(i).memberRemovedEvent -= OnMemberRemoved;

			if (MatchContext.MultiKillService != null)
				MatchContext.MultiKillService.OnMultiKillHappened -= MultiKillHappened;
		}

		void OnTeamAssigned(Team team)
		{
			_allyTeamLayer = team.layer;
		}

		void OnMemberRemoved(ITeamMember member, int index, Team team, DamageInfo damageInfo)
		{
			// A member that is not an IActor becomes null, giving the enemy color and an empty
			// name.
			var deathActor = member as IActor;
			if (damageInfo != null)
			{
				// An equipment causer gives the weapon message with the killer. If its Equipment
				// is null, nothing is shown.
				var causer = damageInfo.causer as IEquipmentComponent;
				if (causer != null)
				{
					var iEquipment = causer.Equipment;
					if (iEquipment != null)
					{
						var killActor = iEquipment.actor;
						var weaponName = Game.Utils.PromotionUtils.GetEquipmentColorizedName(iEquipment);
						string killerName = GetName(killActor);
						// don't show message, in case killer is unknown e.g. NPC kill
						if (!string.IsNullOrEmpty(killerName))
						{
							string killerColor = GetColor(killActor);
							string deathColor = GetColor(deathActor);
							// Format arguments: {0} killer color, {1} killer name, {2} colorized
							// weapon name, {3} victim color, {4} victim name.
							string message = string.Format(_destroyedByWeaponMessageFormat, killerColor, killerName, weaponName, deathColor, GetName(deathActor));
							// The row is highlighted when the player made the kill.
							Push(message, IsMe(killActor), 0);
						}
					}
				}
				else
				{
					// The causer is not equipment, so the message names only the victim.
					Push(string.Format(_destroyedMessageFormat, GetColor(deathActor), GetName(deathActor)), false, 0);
				}
			}
			else
			{ // general case
				Push(string.Format(_destroyedMessageFormat, GetColor(deathActor), GetName(deathActor)), false, 0);
			}
		}

		/// <summary>
		/// Checks run in order: null means enemy, the player means player color, a different layer
		/// means enemy, a squad member means squad, and anything else means friend.
		/// </summary>
		string GetColor(IActor actor)
		{
			if (actor == null)
				return UIUtils.ColorToHex(_config.EnemyColor);
			if (IsMe(actor))
				return UIUtils.ColorToHex(_config.PlayerColor);
			var squadMember = actor as ISquadMember;
			var team = actor.root.gameObject.layer;
			if (team != _allyTeamLayer)
				return UIUtils.ColorToHex(_config.EnemyColor);
			if (squadMember != null && squadMember.IsInMySquad)
				return UIUtils.ColorToHex(_config.SquadColor);
			
			return UIUtils.ColorToHex(_config.FriendColor);
		}

		bool IsMe(IActor actor)
		{
			return (actor == PlayerActor.instance);
		}

		string GetName(IActor actor)
		{
			// Escaping keeps tags inside an actor name from being read as rich text. A null actor
			// gives an empty string.
			return actor != null ? UIUtils.EscapeRichTextTags(actor.name) : string.Empty;
		}

		/// <summary>
		/// Needs a non-empty pool. The first node, the oldest message, is refilled and moved to the
		/// end. The loop then walks from newest to oldest, setting alpha to 1 minus age × step.
		/// With a step of 0.25 and four rows the alphas are 1, 0.75, 0.5 and 0.25.
		/// </summary>
		void Push(string message, bool isMe, short tokens)
		{
			var last = _messageHolders.First;
			last.Value.Show(message, tokens);
			last.Value.SetMyHighlightVisible(isMe);
			_messageHolders.RemoveFirst();
			_messageHolders.AddLast(last);
			var node = _messageHolders.Last;
			int index = 0;
			while (node != null)
			{
				node.Value.SetAlpha(1 - index * _transparencyStep);
				node = node.Previous;
				index++;
			}
		}

		void MultiKillHappened(IActor actor, short streakSize, short tokens)
		{
			// A single kill is not a streak, so no message is shown.
			if (streakSize <= 1)
				return;
			// The localization key depends on the streak size.
			string preText = Localization.GetText(MatchContext.MultiKillService.GetLocKeyForStreak(streakSize), true);
			Push(string.Format(_multiKillMessageFormat, preText, GetColor(actor), GetName(actor)), false, tokens);
		}
	}
}
