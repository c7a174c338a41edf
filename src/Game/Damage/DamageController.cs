/*
 * Tracks hit points, maximum hit points and a heal limit for one damageable object. It applies
 * damage and heals either from local hits through AffectHp or from the server through the
 * InflictServer methods, and reports each change through events. Destruction sets hp to zero and
 * fires DestructedEvent at most once, after which change subscribers are dropped. The maximum is
 * scaled by a multiplier taken from the owner's MechStatsComponent, and resizing the maximum
 * rescales hp and the heal limit proportionally.
 */
using System;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle.Stats;
using Game.Actor;
using Game.Actor.Components;
using Game.Equipment;
using Game.Mail;
using Game.Secure;
using Game.Weapon;
using Scripts.Utils;
using UnityEngine;

namespace Game.Damage
{
    /// <summary>
    /// Контроллер урона.
    /// </summary>
    [AddComponentMenu("Game/Damage/Damage Controller")]
    public class DamageController : MonoBehaviour, IDamageController, IInitialSetup
    {
        public event Action<IDamageController, DamageInfo> WillHPChangeEvent;
        public event Action<IDamageController, DamageInfo> HPChangedEvent;
        public event Action<IDamageController, DamageInfo> Damaged;
        public event Action<IDamageController, DamageInfo> Healed;
        public event Action<IDamageController, float> HealLimitChanged;
        public event Action<IDamageController, DamageInfo> DestructedEvent;

        /// <summary>
        /// Scaled damage or heal at or below this amount is ignored.
        /// </summary>
        public const float DamageThreshold = 0.001f;
        /// <summary>
        /// Fraction of the maximum used as the heal limit floor when Player.CustomParamsData is
        /// null.
        /// </summary>
        public const float DefaultMinimalHealLimitFactor = 0.2f;

        /// <summary>
        /// Static, so process ids are unique across all controllers; the first id handed out is 1.
        /// </summary>
        private static int _lastDamageProcessId;

        [SerializeField] private bool _isShield;
        [SerializeField] private SecureFloat _secureMaxHp = new SecureFloat();
        private readonly SecureFloat _secureHp = new SecureFloat();
        private readonly SecureFloat _healLimit = new SecureFloat();

        /// <summary>
        /// Cached reciprocal of maxHP. SetMaxHP reads the old value before refreshing it.
        /// </summary>
        private float _invMaxHP;
        /// <summary>
        /// Factor applied inside SetMaxHP, so the stored maximum already includes it.
        /// </summary>
        private float _hpMultiplier = 1f;
        /// <summary>
        /// Floor that damage cannot push HealLimit below.
        /// </summary>
        private float _minimalHealLimit;

        private object _owner;
        private MechStatsComponent _mechStatsComponent;

        /// <summary>
        /// Максимальное количество хп, алиас _secureMaxHp.Value.
        /// </summary>
        public float maxHP
        {
            get
            {
                return _secureMaxHp.Value;
            }
            set
            {
                SetMaxHP(value);
            }
        }

        /// <summary>
        /// Caps how far local heals can raise hp. The setter fires HealLimitChanged on every write,
        /// including the rescale in SetMaxHP and the two writes in Damage.
        /// </summary>
        public float HealLimit
        {
            get
            {
                return _healLimit.Value;
            }
            set
            {
                _healLimit.Value = value;
                Extensions.SafeInvoke(HealLimitChanged, this, _healLimit.Value);
            }
        }

        /// <summary>
        /// Количество хп, алиас _secureHp.Value.
        /// </summary>
        public float hp
        {
            get
            {
                return _secureHp.Value;
            }
            private set
            {
                _secureHp.Value = value;
            }
        }

        /// <summary>
        /// Fraction of the maximum left. Example: hp 30 with maxHP 120 gives 0.25.
        /// </summary>
        public float health
        {
            get
            {
                return hp * _invMaxHP;
            }
        }

        public bool isDestructed
        {
            get
            {
                return hp <= 0f;
            }
        }

        bool IDamageController.IsShield
        {
            get
            {
                return _isShield;
            }
        }

        /// <summary>
        /// Владелец. Владелец способен реагировать на входящий урон.
        /// </summary>
        public object owner
        {
            // Detaches from the previous owner's stats before attaching to the new one. Setting
            // null therefore resets the multiplier and leaves no subscription.
            set
            {
                UnsubscribeOwner();
                _owner = value;
                SubscribeOwner();
            }
            get { return _owner; }
        }

        /// <summary>
        /// Multiplier applied in Damage. InflictServerDamage leaves it at 0, so later AffectHp
        /// damage scales to 0 and is ignored until it is set again.
        /// </summary>
        public float damageScale { get; set; }
        public float HealScale { get; set; }

        public int damageProcessId { get; set; }

        public void InitialSetup()
        {
        }

        public static int GenDamageProcessId()
        {
            return _lastDamageProcessId += 1;
        }

        /// <summary>
        /// Weapons of heal type heal; any other causer, including a non-weapon, deals damage.
        /// </summary>
        public DamageResult InflictServerHpAffect(DamageInfo damageInfo)
        {
            var weapon = damageInfo.causer as IWeapon;
            if (weapon != null && weapon.WeaponDamageType == WeaponDamageType.Heal)
            {
                return InflictServerHeal(damageInfo);
            }
            else
            {
                return InflictServerDamage(damageInfo);
            }
        }

        public DamageResult InflictServerDamage(DamageInfo damageInfo)
        {
            // Nothing is applied once hp is effectively zero or the component is disabled.
            if (hp < float.Epsilon || !enabled) // is destructing
            {
                return DamageResult.Ignored;
            }

            damageScale = 1f;
            // Server damage is applied at full scale.
            DamageResult result = Damage(damageInfo, true);
            damageScale = 0f;

            return result;
        }

        public DamageResult InflictServerHeal(DamageInfo healInfo)
        {
            if (hp < float.Epsilon || !enabled) // is destructing
            {
                return DamageResult.Ignored;
            }

            HealScale = 1f;
            DamageResult result = Heal(healInfo, true);
            HealScale = 0f;

            return result;
        }

        /// <summary>
        /// Handles a local hit. WillHPChangeEvent fires before the heal or damage is applied, even
        /// if the amount is later ignored below the threshold.
        /// </summary>
        public DamageResult AffectHp(DamageInfo damageInfo)
        {
            if (hp < float.Epsilon || !enabled) // is destructing
            {
                return DamageResult.Ignored;
            }

            Extensions.SafeInvoke(WillHPChangeEvent, this, damageInfo);

            var weapon = damageInfo.causer as IWeapon;
            if (weapon != null && weapon.WeaponDamageType == WeaponDamageType.Heal)
            {
                return Heal(damageInfo, false);
            }

            TryNotifyAboutDamage(damageInfo);
            return Damage(damageInfo, false);
        }

        /// <summary>
        /// Запустить процесс уничтожения.
        /// </summary>
        public void Destruct(DamageInfo damageInfo)
        {
            // Raises the reported damage to at least the remaining hp. Example: hp 40 with damage
            // 15 reports 40. A null info is passed through unchanged.
            if (damageInfo != null && damageInfo.damage < hp)
            {
                damageInfo.damage = hp;
            }

            hp = 0f;
            Destructed(damageInfo);
        }

        /// <summary>
        /// Update MaxHp value with new multiplier.
        /// </summary>
        /// <param name="newMultiplier"></param>
        public void UpdateMultiplier(float newMultiplier)
        {
            // Skipping a near-equal multiplier avoids a needless rescale and its events.
            if (Mathf.Approximately(_hpMultiplier, newMultiplier))
            {
                return;
            }

            // Recovers the unmodified maxHP and sets it again, scaled by the new multiplier. Example:
            // multiplier 1 to 1.5 with maxHP 100 gives 150.
            var diff = 1f / _hpMultiplier;
            // The setter multiplies by _hpMultiplier, so the new multiplier is
            // stored before this call.
            _hpMultiplier = newMultiplier;
            maxHP = maxHP * diff;
        }

        /// <summary>
        /// value is the unmultiplied maximum. Example: with multiplier 1, maxHP 100, hp 50 and
        /// HealLimit 80, a value of 150 gives hp 75, HealLimit 120, and an event diff of 50. hp and
        /// HealLimit must be rescaled while _invMaxHP still holds the old reciprocal.
        /// </summary>
        private void SetMaxHP(float value)
        {
            float newValue = value * _hpMultiplier;
            float diff = newValue - maxHP;
            hp *= newValue * _invMaxHP;
            HealLimit *= newValue * _invMaxHP;
            _secureMaxHp.Value = newValue;
            _invMaxHP = 1f / maxHP;

            // The floor is the server-supplied MinimalHP fraction of the new maximum when those
            // parameters exist. Example: maxHP 150 with the default 0.2 gives a floor of 30.
            CustomParamsMessage data = Player.CustomParamsData;
            if (data != null)
            {
                _minimalHealLimit = maxHP * (float)data.MinimalHP;
            }
            else
            {
                _minimalHealLimit = maxHP * DefaultMinimalHealLimitFactor;
            }

            if (HPChangedEvent != null)
            {
                HPChangedEvent(this, new DamageInfo(diff, null, 0f));
            }
        }

        /// <summary>
        /// Writes the scaled damage back into damageInfo, so subscribers see the applied amount.
        /// Only local hits lower HealLimit, by damage times the weapon's HealLimitFactor, floored
        /// at _minimalHealLimit. Example: limit 100, damage 20 and factor 0.5 give 90. Change
        /// events fire before Destructed.
        /// </summary>
        private DamageResult Damage(DamageInfo damageInfo, bool serverDamage)
        {
            float damage = damageInfo.damage * damageScale;
            if (DamageThreshold < damage)
            {
                damageInfo.damage = damage;
                DamageResult result = DamageResult.Damaged;
                float value = hp -= damage;
                if (value <= 0f)
                {
                    hp = 0f;
                    result = DamageResult.Destructed;
                }

                if (!serverDamage)
                {
                    var weapon = damageInfo.causer as IWeapon;
                    if (weapon != null)
                    {
                        HealLimit -= damage * weapon.HealLimitFactor;
                        HealLimit = Mathf.Max(HealLimit, _minimalHealLimit);
                    }
                }

                Extensions.SafeInvoke(HPChangedEvent, this, damageInfo);
                Extensions.SafeInvoke(Damaged, this, damageInfo);

                if (result == DamageResult.Destructed)
                {
                    Destructed(damageInfo);
                }

                return result;
            }

            return DamageResult.Ignored;
        }

        private DamageResult Heal(DamageInfo healInfo, bool serverHeal)
        {
            float heal = healInfo.damage * HealScale;
            if (heal > DamageThreshold)
            {
                // Local heals are clamped to HealLimit below; server heals are not.
                hp += healInfo.damage;

                if (!serverHeal)
                {
                    hp = Mathf.Min(hp, HealLimit);
                }

                Extensions.SafeInvoke(HPChangedEvent, this, healInfo);
                Extensions.SafeInvoke(Healed, this, healInfo);

                return DamageResult.Healed;
            }

            return DamageResult.Ignored;
        }

        /// <summary>
        /// Shields never report. A message is posted only when the causer is equipment of the local
        /// player's actor and that actor is not this controller's owner.
        /// </summary>
        private void TryNotifyAboutDamage(DamageInfo damageInfo)
        {
            if (_isShield)
            {
                return;
            }

            if (damageInfo.causer is IEquipmentComponent)
            {
                var causerEquip = (IEquipmentComponent)damageInfo.causer;

                // this is sooo hackie
                IActor causerActor = causerEquip.Equipment.actor;
                if ((_owner != causerActor) && (causerActor == PlayerActor.instance))
                {
                    MailMessenger.AddMessageToInbox(new PlayerDealedDamageMessage(damageInfo));
                }
            }
        }

        /// <summary>
        /// Takes the handler, then clears DestructedEvent and HPChangedEvent before invoking it.
        /// Destruction is therefore reported once, and later calls find no handler.
        /// </summary>
        private void Destructed(DamageInfo damageInfo)
        {
            if (DestructedEvent != null)
            {
                Action<IDamageController, DamageInfo> destructed = DestructedEvent;
                DestructedEvent = null;
                HPChangedEvent = null;
                destructed.Invoke(this, damageInfo);
            }
        }

        /// <summary>
        /// Only an IActor owner that has a MechStatsComponent is followed, and its current stats
        /// are applied at once.
        /// </summary>
        private void SubscribeOwner()
        {
            var actor = _owner as IActor;
            if (actor == null)
                return;

            var mechStats = _mechStatsComponent = Common.Iface.FindIface<MechStatsComponent>(actor);
            if (_mechStatsComponent == null)
                return;

            mechStats.Change += OnMechStatsChange;
            OnMechStatsChange(_mechStatsComponent.Stats);
        }

        private void UnsubscribeOwner()
        {
            // Resets the multiplier to the unmodified stats even when no component was attached.
            OnMechStatsChange(MechStats.NotModified);
            if (_mechStatsComponent == null)
                return;

            _mechStatsComponent.Change -= OnMechStatsChange;
        }

        private void OnMechStatsChange(MechStats newStats)
        {
            // Shields follow the shield hp stat, other parts the mech hp stat.
            UpdateMultiplier(_isShield ? newStats.HpShields : newStats.HpMech);
        }

        private void Awake()
        {
            _secureHp.UpdateKey();
            _healLimit.UpdateKey();
            // Computed from the serialized maximum before any multiplier change.
            _invMaxHP = 1f / maxHP;
            damageScale = 1f;
            HealScale = 1f;
        }

        /// <summary>
        /// Each enable refills hp and the heal limit to the full maximum.
        /// </summary>
        private void OnEnable()
        {
            hp = maxHP;
            HealLimit = maxHP;
        }

        /// <summary>
        /// A controller destroyed while alive is destructed first, with itself as causer, so
        /// subscribers still receive a destruction.
        /// </summary>
        private void OnDestroy()
        {
            if (0f < hp)
            {
                // Uses the single static info shared by all controllers, so its fields are
                // overwritten on each such call.
                DamageInfo.damage = hp;
                DamageInfo.causer = this;
                Destruct(DamageInfo);
            }

            // if this thing going to be dispose, we don`t need anymore bubbling its death or other events
            owner = null;
        }

        private static readonly DamageInfo DamageInfo = new DamageInfo();
    }
}
