/*
 * Ends a team match when a team stays empty. Team handlers are attached when the match starts, and
 * each member removal re-checks that team. An empty team is destroyed at once, or after
 * _teamDestructedTimeout through one shared coroutine. Teams form a ring through next, and each
 * walk stops on null or on returning to its start. Timeout results are settled by comparing team
 * sizes.
 */
using System.Collections;
using Game.Damage;
using Game.Team;
using UnityEngine;

namespace Game.Match
{
	[SelectionBase]
	public abstract class TeamMatch : Game.Match.NetworkMatch, Game.Match.IMatch, Game.Match.ITeamMatch
	{
		/// <summary>
		/// Seconds an emptied team must stay empty before it counts as destroyed. A value up to
		/// 0.01 destroys at once; a negative value never destroys.
		/// </summary>
		[SerializeField]
		private float _teamDestructedTimeout;

		/// <summary>
		/// Cleared by StopTeamManagement, so a waiting check coroutine leaves its loop.
		/// </summary>
		private bool _shouldCheckTeamDestruction;
		private bool _isTeamDestructedCheckCoroutineRunning;


		protected TeamInfo[] teamsInfo
		{
			get;
			private set;
		}

		public new Game.Team.Team team
		{
			get
			{
				return base.team;
			}
			set
			{
				base.team = value;
			}
		}

		protected override void OnDestroy()
		{
			// Handlers are detached here only while the match is in progress; MatchFinished
			// detaches them on its own path.
			if (matchState == Game.Match.MatchState.InProgress)
			{
				StopTeamManagement();
			}

			base.OnDestroy();
		}

		protected override void StartMatch()
		{
			base.StartMatch();

			StartTeamManagement();
		}

		protected override void MatchFinished(Game.Match.MatchState finishState)
		{
			StopTeamManagement();

			base.MatchFinished(finishState);

			team = null;
		}

		protected virtual void StartTeamManagement()
		{
			// Sized for two teams, so team.index must be 0 or 1.
			teamsInfo = new TeamInfo[2];

			var teamsListFirstTeam = Game.Team.TeamManager.GetTeamWithIndex(0);
			var team = teamsListFirstTeam;
			while (team != null)
			{
				StartTeamManagement(team);

				team = team.next;

				if (team == teamsListFirstTeam)
				{
					break;
				}
			} 

			// проверки будут произведены уже после старта всех команд
			team = teamsListFirstTeam;
			// CheckTeamDestruction writes into teamsInfo[team.index], which
			// StartTeamManagement(team) creates, so every team must be started first.
			while (team != null)
			{
				CheckTeamDestruction(team);

				team = team.next;

				if (team == teamsListFirstTeam)
				{
					break;
				}
			} 
		}

		protected virtual void StartTeamManagement(Team.Team team)
		{
			teamsInfo[team.index] = CreateTeamInfo(team);

			team.memberRemovedEvent += TeamMemberRemoved;
		}

		protected virtual void StopTeamManagement()
		{
			_shouldCheckTeamDestruction = false;

			var teamsListFirstTeam = Game.Team.TeamManager.GetTeamWithIndex(0);
			var team = teamsListFirstTeam;
			while (team != null)
			{
				StopTeamManagement(team);

				team = team.next;

				if (team == teamsListFirstTeam)
				{
					break;
				}
			} 
		}

		protected virtual void StopTeamManagement(Team.Team team)
		{
			team.memberRemovedEvent -= TeamMemberRemoved;
		}

		protected virtual void TeamMemberRemoved(ITeamMember member, int index, Team.Team team, DamageInfo damageInfo)
		{
			CheckMemberDestruction(member, index, team, damageInfo);
		}

		protected virtual TeamInfo CreateTeamInfo(Team.Team team)
		{
			return new TeamInfo();
		}

		protected virtual void CheckMemberDestruction(ITeamMember member, int index, Team.Team team, DamageInfo damageInfo)
		{
			CheckTeamDestruction(team);
		}

		protected virtual void CheckTeamDestruction(Team.Team team)
		{
			if (team.Members.Count <= 0)
			{
				// With timeout 5 at Time.time 100, checkTime becomes 105.
				if (0.01f < _teamDestructedTimeout)
				{
					teamsInfo[team.index].checkTime = Time.time + _teamDestructedTimeout;

					// Only one coroutine runs at a time; a running one picks up this new checkTime
					// on its next pass.
					if (!_isTeamDestructedCheckCoroutineRunning)
					{
						StartCoroutine(TeamDestructionCheckCoroutine(_teamDestructedTimeout));
					}
				}
				else if (0.0f <= _teamDestructedTimeout)
				{
					TeamDestructed(team);
				}
			}
		}

		private IEnumerator TeamDestructionCheckCoroutine(float timeout)
		{
			_shouldCheckTeamDestruction = true;
			_isTeamDestructedCheckCoroutineRunning = true;

			yield return new WaitForSeconds(timeout + 0.1f);

			while (_shouldCheckTeamDestruction)
			{
				var minCheckTime = float.MaxValue;
				Team.Team firstDestructedTeam = null;

				// This walk starts at the local team, so with no team assigned nothing is found
				// and the coroutine ends.
				var teamsListFirstTeam = team;
				var teamsListCurrentTeam = teamsListFirstTeam;

				while (teamsListCurrentTeam != null)
				{
					if(teamsListCurrentTeam.Members.Count <= 0)
					{
						var checkTime = teamsInfo[teamsListCurrentTeam.index].checkTime;
						if (checkTime < minCheckTime)
						{
							minCheckTime = checkTime;
							firstDestructedTeam = teamsListCurrentTeam;
						}
					}

					teamsListCurrentTeam = teamsListCurrentTeam.next;

					if (teamsListCurrentTeam == teamsListFirstTeam)
					{
						break;
					}
				}

				// The empty team with the earliest checkTime is destroyed once its time is due. A
				// team that has refilled is skipped, and if no team is empty the coroutine stops
				// without ending the match.
				if (firstDestructedTeam != null)
				{
					var current = Time.time;
					if (minCheckTime <= current)
					{
						TeamDestructed(firstDestructedTeam);
						break;
					}
					else
					{
						// Waits until the earliest due time plus a 0.1 second margin, then scans
						// again.
						yield return new WaitForSeconds(minCheckTime - current + 0.1f);
					}
				}
				else
				{
					break;
				}
			}

			_shouldCheckTeamDestruction = false;
			_isTeamDestructedCheckCoroutineRunning = false;
		}

		protected virtual void TeamDestructed(Team.Team destructedTeam)
		{
			// When the server controls the win condition, an emptied team does not end the match
			// locally.
			if (Features.IsServerControls(ServerFeatures.WinCondition))
				return;

			if (matchState == MatchState.InProgress)
			{
				// When connected, an emptied local team means Lost and any other team means Won;
				// when disconnected, the result is Interrupted.
				MatchFinished(isConnected ? (destructedTeam == team ? Game.Match.MatchState.Lost : Game.Match.MatchState.Won) : Game.Match.MatchState.Interrupted);
			}
		}

		protected override Game.Match.MatchState CalculateTimeoutMatchResult()
		{
			var scoredTeam = Game.Team.TeamManager.GetTeamWithIndex(0);
			var winTeam = scoredTeam;
			var otherTeam = scoredTeam.next;
			var scoredTeamCount = scoredTeam.Members.Count;
			var scoredTeamGameplayCount = scoredTeamCount;
			// Tracks the smallest team size and the largest one with its team. Sizes 3 and 1 make
			// team 0 win, sizes 3 and 4 make team 1 win, and sizes 2 and 2 give a draw.
			while (otherTeam != scoredTeam)
			{ 
				var otherTeamCount = otherTeam.Members.Count;
				if (otherTeamCount < scoredTeamCount)
				{
					scoredTeamCount = otherTeamCount;
				}
				else if (scoredTeamGameplayCount < otherTeamCount)
				{
					scoredTeamGameplayCount = otherTeamCount;
					winTeam = otherTeam;
				}
				otherTeam = otherTeam.next;
			}

			return (scoredTeamCount < scoredTeamGameplayCount) ? ((winTeam == team) ? Game.Match.MatchState.Won : Game.Match.MatchState.Lost) : Game.Match.MatchState.Draw;
		}

		protected class TeamInfo
		{
			/// <summary>
			/// The Time.time at which an empty team counts as destroyed.
			/// </summary>
			public float checkTime;
		}
	}
}
