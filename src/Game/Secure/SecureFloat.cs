/*
 * Stores a float as an XOR-masked integer part plus a plain fractional part, so the value is never
 * held as one readable number. Reading Value unmasks the integer part and adds the fraction back.
 */
using UnityEngine;

namespace Game.Secure
{
    /// <summary>
    /// This data type is used to make float value stored in memory harder to find.
    /// Use it instead of a classic float type every time you need some protection against memory readers \ cheaters.
    /// <para />
    /// If you need to set value (e.g. load it from a saved game)
    ///   use the Value property instead of a direct set.
    /// </summary>
    /// <remarks>
    /// More information at http://wiki.unity3d.com/index.php/Protection_Against_Wallhackers_and_Speedhackers
    /// </remarks>
    [System.Serializable]
    public class SecureFloat
    {
        [SerializeField, SetProperty("Value")]
        public float initialValue;


        [SerializeField, HideInInspector]
        private int fixedpoint;

        [SerializeField, HideInInspector]
        private float floatingpoint;

        [SerializeField, HideInInspector]
        private int key = 12348765;

        public SecureFloat()
        {
            fixedpoint = 0 ^ key;
            floatingpoint = 0.0f;
        }
        public SecureFloat(float newValue)
        {
            Value = newValue;
        }

        public void UpdateKey()
        {
            // Unmasks with the old key before drawing a new one, so Value reads the same before
            // and after; floatingpoint is left untouched.
            int decryptedFixedpoint = fixedpoint ^ key;

            key = Random.Range(short.MinValue, short.MaxValue);

            fixedpoint = decryptedFixedpoint ^ key;
        }

        public float Value
        {
            get
            {
                return (fixedpoint ^ key) + floatingpoint;
            }
            set
            {
                // The cast truncates toward zero, so 3.75 splits into 3 and 0.75, and -2.5 into -2
                // and -0.5. Adding the parts restores the value either way.
                fixedpoint = (int)value;
                floatingpoint = value - fixedpoint;
                fixedpoint ^= key;
            }
        }
    }
}
