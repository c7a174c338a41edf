/*
 * Fills a bot match with bots once the player's team is known. After waiting one frame it either
 * handles an existing team or subscribes to TeamAssignedEvent, then adds up to five friends from a
 * randomly picked preset and up to six random enemies. One bit array indexed by bot resource index
 * records each type already made, so no bot type appears twice across both teams.
 */
using Game.Match;
using Game.Resource;
using System.Collections;
using Game.Core;
using UnityEngine;
using System.Collections.Generic;
using Game.Team;

public class BotMasterController : MonoBehaviour {
    [System.Serializable]
    public class BotsPreset {
        public string[] botIds;
    }

    public BotsPreset[] friendsPresets;

    private System.Collections.BitArray _usedBots;

    IEnumerator Start() {
        yield return null;
        if (Match.instance != null) {
            if (Match.instance.team != null) {
                OnPlayerTeamSetuped(Match.instance.team);
            }
            else {
                Match.instance.TeamAssignedEvent += OnPlayerTeamSetuped;
            }
        }
    }

    private void OnPlayerTeamSetuped(Team team) {
        Match.instance.TeamAssignedEvent -= OnPlayerTeamSetuped;
        SetupTeams();
    }

    private void SetupTeams() {
        IBotMatch match = Match.instance as IBotMatch;
        if (match == null) {
            return;
        }

        BotsPreset randomPreset = null;
        if (friendsPresets.Length > 0) {
            randomPreset = friendsPresets[UnityEngine.Random.Range(0, friendsPresets.Length)];
        }
        int globalEdge = 5;
        // Friends stop at the first preset id that is unknown or already used, or that the match
        // refuses, and later ids are not tried.
        if (randomPreset != null && randomPreset.botIds != null) {
            for (int i = 0; i < globalEdge; i++) {
                if (i >= randomPreset.botIds.Length) {
                    break;
                }
                IBot friend = GetUniqBot(randomPreset.botIds[i]);
                if (friend == null) {
                    break;
                }
                if (!match.AddBotToPlayerTeam(friend)) {
                    break;
                }
            }
        }
        globalEdge = 6;
        for (int i = 0; i < globalEdge; i++) {
            IBot bot = GetUniqRandomBot();
            if (bot == null) {
                break;
            }
            // Enemies stop once no unused type is left or the match refuses a bot.
            if (!match.AddBotToEnemyTeam(bot)) {
                break;
            }
        }
    }

    private IBot GetUniqBot(string id) {
        int index = ResourceProvider<IBotResource>.instance.GetIndex(id);
        if (_usedBots == null) {
            int botsTypesCount = ResourceProvider<IBotResource>.instance.count;
            _usedBots = new System.Collections.BitArray(botsTypesCount);
        }
        // A negative index from GetIndex or an already used type yields null.
        if (index >= 0 && !_usedBots[index]) {
            _usedBots[index] = true;
            return ResourceProvider<IBotResource>.instance.Make(index);
        }
        return null;
    }

    private IBot GetUniqRandomBot() {
        int botsTypesCount = ResourceProvider<IBotResource>.instance.count;
        if (_usedBots == null) {
            _usedBots = new System.Collections.BitArray(botsTypesCount);
        }
        int index = UnityEngine.Random.Range(0, botsTypesCount);
        // On a collision the first unused index is taken instead: with types 0 to 3, if 2 is drawn
        // but used and 0 is free, 0 is picked. When every type is used the result is null.
        if (_usedBots[index]) {
            index = -1;
            for (int i = 0; i < _usedBots.Count; i++) {
                if (!_usedBots[i]) {
                    index = i;
                    break;
                }
            }
        }
        if (index >= 0) {
            _usedBots[index] = true;
            return ResourceProvider<IBotResource>.instance.Make(index);
        }
        return null;
    }
}
