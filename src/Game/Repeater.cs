/*
 * Hands out a sequence of retry delays, one per call, and stays on the last value once the list
 * runs out.
 */
namespace Game
{
    public class Repeater
    {
        private float[] _timeouts;
        private int _count;

        private readonly float[] _defaultTimeouts = {3f, 5f, 10f, 10f, 10f, 20f};

        public Repeater()
        {
            Init(_defaultTimeouts);
        }

        public Repeater(params float[] timeouts)
        {
            Init(timeouts);
        }

        public bool Finished
        {
            get { return _count >= _timeouts.Length; }
        }

        private void Init(params float[] timeouts)
        {
            _timeouts = timeouts;
        }

        public float NextTimeout()
        {
            // The index is clamped to the last entry. With the defaults, Finished becomes true
            // after the sixth call, and the seventh and later calls keep returning 20 while the
            // count keeps growing.
            var c = _count >= _timeouts.Length ? _timeouts.Length - 1 : _count;
            var t = _timeouts[c];
            ++_count;
            return t;
        }

        public void Reset()
        {
            _count = 0;
        }

        public int RepeatCount()
        {
            return _count;
        }
    }
}
