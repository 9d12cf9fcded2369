// Stand-in for Unity's Animator. The host builds a RuntimeAnimatorController's states (AnimatorState
// is a stand-in type): each has a name, the trigger that enters it from any state, a length in
// seconds, the state that follows it once it has played, and its StateMachineBehaviours. Setting
// runtimeAnimatorController gives the animator its own copies of the behaviours and enters the first
// state. Each frame a set trigger moves to its state (OnStateExit, then OnStateEnter); otherwise the
// state plays (OnStateUpdate with normalizedTime = time in the state / its length) and moves on to
// its follower once it has played. A state's animation events (a normalized time and a method name,
// as a clip's events are) are sent to the animator's object, as SendMessage sends them, when the
// state's time passes them, on each loop of a state that has no follower. Floats, integers and layer
// weights are held.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string name;
        public string trigger;
        public float length = 1f;
        public string next;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        public (float time, string method)[] events = new (float, string)[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        RuntimeAnimatorController m_Controller;
        RuntimeAnimatorController m_Built;
        StateMachineBehaviour[][] m_Behaviours;
        int m_State;
        float m_Time;
        readonly List<int> m_Triggers = new List<int>();
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Build();
            }
        }

        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
        public int GetInteger(string name) { return m_Integers.TryGetValue(StringToHash(name), out int i) ? i : 0; }
        public void SetInteger(string name, int value) { m_Integers[StringToHash(name)] = value; }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        /// <summary>A trigger that no state takes is dropped.</summary>
        public void SetTrigger(int id)
        {
            Build();
            if (m_Built != null && IndexOfTrigger(id) >= 0 && !m_Triggers.Contains(id)) m_Triggers.Add(id);
        }

        public void ResetTrigger(string name) { m_Triggers.Remove(StringToHash(name)); }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Build();
            return m_Behaviours == null ? new T[0] : m_Behaviours.SelectMany(b => b).OfType<T>().ToArray();
        }

        int IndexOfTrigger(int id)
        {
            return m_Built.states.FindIndex(s => s.trigger != null && StringToHash(s.trigger) == id);
        }

        void Build()
        {
            if (m_Built == m_Controller) return;
            m_Built = m_Controller;
            m_Triggers.Clear();
            if (m_Built == null) return;
            m_Behaviours = m_Built.states.Select(s => s.behaviours.Select(b => Instantiate(b)).ToArray()).ToArray();
            Enter(0);
        }

        void OnEnable()
        {
            // Coming back into use, the animator starts again from its first state.
            if (m_Built == null) return;
            m_Triggers.Clear();
            Enter(0);
        }

        void Enter(int state)
        {
            m_State = state;
            m_Time = 0f;
            foreach (StateMachineBehaviour b in m_Behaviours[state]) b.OnStateEnter(this, Info(), 0);
        }

        void Move(int state)
        {
            foreach (StateMachineBehaviour b in m_Behaviours[m_State]) b.OnStateExit(this, Info(), 0);
            Enter(state);
        }

        AnimatorStateInfo Info()
        {
            return new AnimatorStateInfo { normalizedTime = m_Time / m_Built.states[m_State].length };
        }

        internal void Tick(float dt)
        {
            Build();
            if (m_Built == null) return;
            if (m_Triggers.Count > 0)
            {
                int id = m_Triggers[0];
                m_Triggers.RemoveAt(0);
                Move(IndexOfTrigger(id));
                return;
            }
            AnimatorState current = m_Built.states[m_State];
            float from = m_Time / current.length;
            m_Time += dt;
            float to = m_Time / current.length;
            foreach (var e in current.events)
            {
                bool passed = current.next == null ? Mathf.FloorToInt(to - e.time) > Mathf.FloorToInt(from - e.time) : from < e.time && e.time <= to;
                if (passed) gameObject.SendMessage(e.method);
            }
            foreach (StateMachineBehaviour b in m_Behaviours[m_State]) b.OnStateUpdate(this, Info(), 0);
            if (current.next != null && m_Time >= current.length) Move(m_Built.states.FindIndex(s => s.name == current.next));
        }
    }
}

namespace UnityEngine.Animations
{
    // The namespace exists in Unity; the game imports it and uses none of its types.
    internal static class Placeholder { }
}
