/*
 * Puts an injectable service over the global Player state. The properties read Player's static
 * fields directly, and FestivalInfos also writes to them. Initialize and Dispose connect Player's
 * loaded and level-up events to the injected Inited and LevelUp signals, so consumers can listen
 * through signals instead of the static events. Initialize has to run before those events fire, or
 * the subscribers will miss them.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Logs;
using BattleMechs.Client.Message.Festival;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;
using strange.extensions.signal.impl;

namespace MVCS.Services.Player
{
    public class PlayerService : IPlayerService, IInitializable, IDisposable
    {
        public class Inited : Signal { };
        public class LevelUp : Signal { };

        [Inject] private Inited _onInitedSignal;
        [Inject] private LevelUp _onLevelUpSignal;

        public bool IsLoaded { get { return global::Player.isLoaded; } }
        public CustomParamsMessage CustomParams { get { return global::Player.serverCustomParamsData; } }
        public int Level { get { return global::Player.level; } }
        public FullPlayer FullPlayerData { get { return global::Player.serverPlayerData; } }

        public List<FestivalInfoMessage> FestivalInfos
        {
            get { return global::Player.FestivalInfos; }
            // The setter replaces the list on the global Player, so every reader of
            // Player.FestivalInfos sees the new value.
            set { global::Player.FestivalInfos = value; }
        }

        public void Initialize()
        {
            // Dispose removes these handlers using new delegates built from the same Dispatch
            // method groups. C# matches delegates by target and method, so that removal detaches
            // the handlers added here.
            global::Player.playerLoadedEvent += _onInitedSignal.Dispatch;
            global::Player.playerLevelUpEvent += _onLevelUpSignal.Dispatch;
        }

        public void Dispose()
        {
            global::Player.playerLoadedEvent -= _onInitedSignal.Dispatch;
            global::Player.playerLevelUpEvent -= _onLevelUpSignal.Dispatch;
        }
    }
}
