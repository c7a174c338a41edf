/*
 * Holds free-for-all scores decoded from server frag arrays, keeps a per-session cache of frags
 * and place, and mirrors them onto actors as FragLeaderStatusEffect.
 */
using System.Collections.Generic;
using BattleMechs.Client.Game;
using ExitGames.Client.Photon;
using Game.ActorNetwork;
using Game.Common;
using Game.StatusEffects;
using static KOHGame;

namespace Game.Match.Models {
	public class FreeForAllModel {
		public int[] ServerState;
		public int MyId;
		public int MyScore;
		public int MyPlace;
		public int PlyersCount;
		public FinishReason FinishReason;
        public FinishResult FinishResult;

		private readonly Dictionary<int, FragsAndPlace> _fragsState = new Dictionary<int, FragsAndPlace>();

		public string NamingMode = "NickName";

		public void UpdateScore(int[] newServerScore) {
			ServerState = newServerScore;

			// Array position is taken as the rank, and players without frags share the last place:
			// with PlyersCount 8 and 5 entries, index 1 with 3 frags gives place 2, and a 0-frag
			// entry gives place 8.
			var defaultPlace = System.Math.Max(PlyersCount, ServerState.Length);
			MyScore = 0;
			// If MyId is absent from the array, the local player ends with score 0 and the default
			// place.
			MyPlace = defaultPlace;

            for (int i = 0; i < ServerState.Length; i++) {
				// Only the low 16 bits of each entry are decoded into a session id and a frag
				// count.
				var frags = (ushort)ServerState[i];
				var fragData = FragsSerializer.Deserialize(frags);

				var sessionId = fragData.SessionId;
				var fragsCount = fragData.Count;
				var place = fragsCount > 0 ? i + 1 : defaultPlace;

				FragsAndPlace fragsAndPlace = _fragsState.ContainsKey(sessionId) ?
					_fragsState[sessionId] :
					_fragsState[sessionId] = new FragsAndPlace();

                fragsAndPlace.Place = place;
				fragsAndPlace.Frags = fragsCount;

				if (sessionId == MyId)
				{
					MyPlace = place;
					MyScore = fragsCount;
				}

				INetActor netActor = Game.ActorNetwork.ActorNetwork.Find(sessionId);
                if (netActor == null)
                    continue;
                IStatusEffectManager effectManager = Iface.FindIface<IStatusEffectManager>(netActor);
				effectManager.Replace(new FragLeaderStatusEffect(place, fragsCount));
			}
		}

		public void UpdateStatus(Game.ActorNetwork.ActorNetwork actorNetwork) {
			int ownerId = actorNetwork.photonView.ownerId;

			// Actors with no cached state get no effect until the next score sync.
			if (!_fragsState.ContainsKey(ownerId)) return;
			FragsAndPlace fragAndPlace = _fragsState[ ownerId ];

			var effectManager = Iface.FindIface<IStatusEffectManager>(actorNetwork.actor);
			effectManager.Replace(new FragLeaderStatusEffect(fragAndPlace.Place, fragAndPlace.Frags));
		}

		public bool NicknameIsEnabled
		{
			get
			{
				return NamingMode == "NickName";
			}
		}

		public class FragsAndPlace {
			public int Frags;
			public int Place;
		}
	}
}
