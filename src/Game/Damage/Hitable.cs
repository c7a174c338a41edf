/*
 * A hit target on a game object that links the hit to its damage controller, its DOT controller
 * and an owner object. InitHitables assigns one actor as owner to every Hitable under a root
 * object.
 */
using Game.Actor;
using Game.Common;
using Game.Secure;
using Game.Weapon;
using UnityEngine;

namespace Game.Damage
{
    /// <summary>
    /// Игровой объект, в который можно попасть.
    /// </summary>
    public class Hitable : MonoBehaviour, IHitable
    {
        [SerializeField]
        private HitType _hitType;

        private object _owner;

        /// <summary>
        /// Тип.
        /// </summary>
        public HitType hitType
        {
            get
            {
                return _hitType;
            }
            set
            {
                _hitType = value;
            }
        }

        [SerializeField]
        private DamageController _damageController;

        [SerializeField] private DOTController _dotController;

        /// <summary>
        /// Контроллер урона.
        /// </summary>
        public IDamageController damageController
        {
            get
            {
                return _damageController;
            }
            set
            {
                // Only a DamageController is stored; any other IDamageController implementation
                // leaves the field null.
                _damageController = value as DamageController;
            }
        }

        /// <summary>
        /// Владелец.
        /// </summary>
        public object owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        public IDOTController dotController
        {
            get { return _dotController; }
            // Only a DOTController is stored; any other implementation leaves the field null.
            set { _dotController = value as DOTController; }
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Вызывать, когда объкты прицепляются к актору
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="root"></param>
        public static void InitHitables(IActor actor, GameObject root)
        {

            // Passing true includes inactive children, so hitables on disabled parts get the owner
            // as well.
            var hitables = root.GetComponentsInChildren<Hitable>(true);

            for (int i = 0; i < hitables.Length; i++)
            {
                hitables[i].owner = actor;
            }
        }

    }
}
