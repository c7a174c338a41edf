/*
 * Maps server preset strings to flag values so happenings can be tested against combined masks.
 */
using System;
namespace MVCS.Services.Happenings
{
    public static class HappeningPreset
    {
        /// <summary>
        /// Each member is a separate bit, so a mask such as Permanent | Lottery matches either
        /// preset through a bitwise AND.
        /// </summary>
        [Flags]
        public enum Type
        {
            None = 1 << 0,
            Permanent = 1 << 1,
            Lottery = 1 << 2
        }
        public static Type FromString(string value)
        {
            switch (value)
            {
                case "PERMANENT_GACHA":
                case "PermanentGacha":
                    return Type.Permanent;
                case "LUCKY_SPIN":
                case "Lottery":
                case "LOTTERY":
                    return Type.Lottery;            
            }
            // Unknown strings and null fall through to None.
            return Type.None;
        }
    }
}
