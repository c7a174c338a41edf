// Stand-in for the Unity engine (UnityEngine): the legacy Animation component, AnimationState and
// AnimationClip, and AnimationCurve with Keyframe (evaluated as the engine does). Nothing moves: an
// animation state only keeps its time, which runs with the game clock while it plays. The one thing a
// clip does here is its animation events, as the content gives them: a played clip's messages are sent
// to the animation's object at the start of the next frame, in their order.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; }
    }

    public class AnimationState
    {
        float _time;
        float _speed = 1f;
        float _since;
        bool _playing;

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; private set; }

        public float length { get { return clip.length; } }

        public float speed
        {
            get { return _speed; }
            set { _time = time; _since = Time.time; _speed = value; }
        }

        public float time
        {
            get
            {
                Refresh();
                return _playing ? _time + (Time.time - _since) * _speed : _time;
            }
            set { _time = value; _since = Time.time; }
        }

        internal bool playing
        {
            get
            {
                Refresh();
                return _playing;
            }
        }

        internal void Start()
        {
            _since = Time.time;
            _playing = true;
        }

        internal void Halt()
        {
            _playing = false;
            _time = 0f;
        }

        // As in the engine, a state that has run past its clip stops and is rewound.
        void Refresh()
        {
            if (!_playing)
                return;
            float t = _time + (Time.time - _since) * _speed;
            if (_speed >= 0f ? t >= length : t <= 0f)
                Halt();
        }
    }

    public class Animation : Behaviour
    {
        // The clips are the component's settings (copied with it); their play states are its own.
        List<AnimationClip> _clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        AnimationClip _clip;

        public AnimationClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                if (value != null && !_clips.Contains(value))
                    _clips.Add(value);
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (_states.TryGetValue(name, out state))
                    return state;
                AnimationClip found = _clips.Find(c => c != null && c.name == name);
                if (found == null)
                    return null;
                state = new AnimationState(found);
                _states[name] = state;
                return state;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (var state in _states.Values)
                {
                    if (state.playing)
                        return true;
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && state.playing;
        }

        public AnimationClip GetClip(string name)
        {
            var state = this[name];
            return state != null ? state.clip : null;
        }

        public bool Play()
        {
            return _clip != null && Play(_clip.name);
        }

        // As in the engine, playing a state stops the others on the layer; the state keeps a time set before.
        // An inactive object's animation does not play.
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null || !isActiveAndEnabled)
                return false;
            foreach (var other in _states.Values)
            {
                if (other != state && other.playing)
                    other.Halt();
            }
            if (!state.playing)
            {
                state.Start();
                foreach (AnimationEvent e in state.clip.events ?? new AnimationEvent[0])
                    EngineLoop.AtFrameStart(() => { if (this && gameObject.activeInHierarchy) SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver); });
            }
            return true;
        }

        public void Stop()
        {
            foreach (var state in _states.Values)
                state.Halt();
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys ?? new Keyframe[0];
            System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys
        {
            get { return _keys; }
            set { _keys = value ?? new Keyframe[0]; }
        }

        public int length { get { return _keys.Length; } }

        // Hermite interpolation between the keys, clamped outside them, as the engine evaluates.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
                return 0f;
            if (time <= _keys[0].time)
                return _keys[0].value;
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time)
                return last.value;
            int i = 1;
            while (_keys[i].time < time)
                i++;
            Keyframe k0 = _keys[i - 1];
            Keyframe k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
