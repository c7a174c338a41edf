/*
 * Asset holding the colours for the battle UI: player, friend, enemy and squad colours, plus
 * separate spawn-effect colours for friends and enemies. The values are set in the inspector on
 * private serialized fields and exposed only through read-only getters, so runtime code can read
 * them but not change them.
 */
using UnityEngine;

namespace GameUI
{
    public class BattleUIConfig : ScriptableObject
    {
        [SerializeField]
        private Color _playerColor;
        [SerializeField]
        private Color _friendColor;
        [SerializeField]
        private Color _enemyColor;
        [SerializeField]
        private Color _squadColor;
        /// <summary>
        /// The spawn-effect colours are kept apart from the team colours, so the two can differ.
        /// </summary>
        [SerializeField]
        private Color _friendSpawnFXColor;
        [SerializeField]
        private Color _enemySpawnFXColor;
        public Color PlayerColor
        {
            get
            {
                return _playerColor;
            }
        }

        public Color FriendColor
        {
            get
            {
                return _friendColor;
            }
        }

        public Color EnemyColor
        {
            get
            {
                return _enemyColor;
            }
        }

        public Color SquadColor
        {
            get
            {
                return _squadColor;
            }
        }

        public Color FriendSpawnFXColor
        {
            get
            {
                return _friendSpawnFXColor;
            }
        }

        public Color EnemySpawnFXColor
        {
            get
            {
                return _enemySpawnFXColor;
            }
        }
    }
}
