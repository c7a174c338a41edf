/*
 * Capture cooldown policy. StartTimer picks a duration by index and stores its end time on the
 * server-synced local clock. GetCooldown returns the seconds left, or zero when there is no mech
 * or damage controller, when health is below the threshold, when no timer is set, or when the
 * timer has run out.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;

namespace Game.Match
{
    /// <summary>
    /// Политика КД захвата (см. ICooldownPolicy)
    /// </summary>
    public class CooldownPolicy : ICooldownPolicy
    {
        private readonly float           _healthTreshold;
        private readonly System.TimeSpan[] _timers;
        /// <summary>
        /// End of the running cooldown; MinValue means no timer is running.
        /// </summary>
        private System.DateTime          _timestamp = System.DateTime.MinValue;


        /// <param name="healthTreshold">[0;1] Какой процент здоровья должен быть у механа, чтобы КД действовал. Если &lt; healthTreshold, КД не действует</param>
        /// <param name="timers">Список таймеров КД</param>
        public CooldownPolicy(float healthTreshold, System.TimeSpan[] timers)
        {
            _healthTreshold = healthTreshold;
            _timers         = timers;
        }


        void ICooldownPolicy.StartTimer(int index)
        {
            // With timers {30s, 60s}, index 1 ends the cooldown 60 seconds from now, while index 2
            // or -1 clears any running timer.
            if (index < 0 || index >= _timers.Length )
            {
                _timestamp = System.DateTime.MinValue;
                return;
            }
            
            var time = ServerTimeUtils.LocalTimeFromServerTime();
            _timestamp = time.Add(_timers[index]);
        }


        float ICooldownPolicy.GetCooldown(IActor mechActor)
        {
            if (mechActor == null)
            {
                return 0.0f;
            }

            var hp = Iface.FindIface<IDamageController>(mechActor);
            if (hp == null)
            {
                return 0.0f;
            }
            
            // A mech whose health ratio hp/maxHP is under the threshold has no cooldown, whatever
            // the timer says.
            var k = hp.hp / hp.maxHP;
            if (k < _healthTreshold)
            {
                return 0.0f;
            }

            // No timer has been started, or the last StartTimer index was out of range.
            if (_timestamp == System.DateTime.MinValue)
            {
                return 0;
            }
            
            var time = ServerTimeUtils.LocalTimeFromServerTime();
            if (time > _timestamp)
            {
                return 0.0f; // прошло КД
            }

            // An end time of 12:00:30 with a current time of 12:00:10 gives 20 seconds.
            return (float)_timestamp.Subtract(time).TotalSeconds;
        }
    }
}
