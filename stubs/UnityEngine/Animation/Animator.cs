// Stand-in for the Unity engine (UnityEngine): Animator, AnimatorStateInfo, AnimatorTransitionInfo,
// StateMachineBehaviour, AvatarTarget and MatchTargetWeightMask. The animator holds its parameters and
// the state last played on each layer; there is no controller graph, so no state moves on by itself.
// The one thing its clips do here is their animation events, as the content gives them: the message that
// the animation a trigger starts ends with, and the events of the clips its default state plays once it
// is enabled, sent to the animator's object at the start of the next frame.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> _integers = new Dictionary<int, int>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        float _speed = 1f;
        // The content's animation events: a trigger's name and the message its animation ends with.
        [SerializeField] Dictionary<string, string> m_EndMessages;
        // The clips its controller's default state plays once the animator is enabled, as the content
        // gives them: their events are sent to the animator's object at the start of the next frame.
        [SerializeField] List<AnimationClip> m_DefaultClips;

        public float speed { get { return _speed; } set { _speed = value; } }
        public bool applyRootMotion { get; set; }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public float gravityWeight { get { return 0f; } }
        public bool isMatchingTarget { get { return false; } }
        public int layerCount { get { return 1; } }

        // The engine hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        internal override void OnBehaviourEnabled()
        {
            foreach (AnimationClip clip in m_DefaultClips ?? new List<AnimationClip>())
                foreach (AnimationEvent e in clip.events ?? new AnimationEvent[0])
                    EngineLoop.AtFrameStart(() => { if (this && isActiveAndEnabled) SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver); });
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
            string message;
            if (m_EndMessages != null && m_EndMessages.TryGetValue(name, out message))
                EngineLoop.AtFrameStart(() => { if (this && gameObject.activeInHierarchy) SendMessage(message, SendMessageOptions.DontRequireReceiver); });
        }

        public void SetTrigger(int id) { _triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { _triggers.Remove(id); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { _bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            bool value;
            return _bools.TryGetValue(id, out value) && value;
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { _floats[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { _integers[id] = value; }

        public void SetLayerWeight(int layerIndex, float weight) { _layerWeights[layerIndex] = weight; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer); }

        // Layer -1 means the first layer that has the state; with no controller that is layer 0. With no
        // controller to tag states, a played state is tagged with its own name.
        public void Play(int stateNameHash, int layer)
        {
            var info = new AnimatorStateInfo { shortNameHash = stateNameHash, fullPathHash = stateNameHash, tagHash = stateNameHash };
            _states[layer < 0 ? 0 : layer] = info;
        }

        public void StartPlayback()
        {
        }

        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            _states.TryGetValue(layerIndex, out info);
            return info;
        }

        // Without a controller there are no transitions: the next state is none.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
        }

        public void InterruptMatchTarget(bool completeMatch)
        {
        }

        // No controller means no state machine behaviours.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorTransitionInfo
    {
        public int nameHash { get; internal set; }
        public int userNameHash { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public enum AvatarTarget
    {
        Root = 0
    }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }

        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }
}
