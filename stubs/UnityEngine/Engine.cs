// Stand-in for the Unity engine loop. The host calls Engine.Step to run one frame and Engine.Reset
// to start from nothing. A frame: time advances (scaled by Time.timeScale); Start for new scripts;
// FixedUpdate; the physics step; Update; due Invokes and coroutines; the animators; LateUpdate;
// then WaitForEndOfFrame, pending destroys, a pending scene load and the answers that a server gave
// meanwhile. Messages are found by name, private ones too. Instantiate copies what Unity serializes
// and points references into the original hierarchy at their counterparts in the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public static class Engine
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time, rate;
        }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<Action> s_Answers = new List<Action>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static int s_Frame;

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            s_Frame++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            if (Time.deltaTime > 0f)
            {
                // FixedUpdate and the physics step run once per frame with the frame's scaled
                // deltaTime, unlike Unity, which runs them zero or more times a frame in steps of
                // Time.fixedDeltaTime.
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Animator animator in Live<Animator>()) animator.Tick(Time.deltaTime);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            FlushDestroys();
            SceneManager.LoadPending();
            Action[] answers = s_Answers.ToArray();
            s_Answers.Clear();
            foreach (Action answer in answers) answer();
            Input.EndFrame();
        }

        /// <summary>Forgets every object, scene builder, callback and stored value.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_ToDestroy.Clear();
            s_Answers.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Application.quitCalled = false;
            PlayerPrefs.DeleteAll();
            Resources.s_Assets.Clear();
            // Random gets the same fixed seed on every Reset, unlike Unity, whose starting seed
            // varies from run to run.
            Random.InitState(0);
            Input.EndFrame();
            SceneManager.Reset();
            Physics2D.Reset();
            PhotonNetwork.Reset();
        }

        /// <summary>A server's answer, which arrives at the end of the frame.</summary>
        internal static void Answer(Action answer) { s_Answers.Add(answer); }

        internal static IEnumerable<T> Live<T>() where T : Behaviour
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is T b && b.isActiveAndEnabled) yield return b;
                }
            }
        }

        internal static Object Create(Type type)
        {
            object o = Activator.CreateInstance(type, true);
            FillSerializable(o);
            return (Object)o;
        }

        internal static Component AddRaw(GameObject go, Type type)
        {
            Component c = (Component)Create(type);
            c.gameObject = go;
            go.m_Components.Add(c);
            return c;
        }

        internal static void MakeTemplate(GameObject go)
        {
            go.m_Template = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children) MakeTemplate(child.gameObject);
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            }
            return s_Methods[key] = found;
        }

        /// <summary>Calls the method of that name, if the target has one, and returns its result.</summary>
        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo method = Method(target.GetType(), name);
            if (method == null) return null;
            // A method whose parameter count differs from the arguments sent gets null or default
            // values for all of its parameters in this stub, unlike Unity's SendMessage, which
            // reports an error for a method that needs a parameter it was not given.
            if (method.GetParameters().Length != args.Length) args = new object[method.GetParameters().Length];
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Sends a message to every started script (or every script) that is active and enabled.</summary>
        internal static void Broadcast(string name, bool startedOnly = true, params object[] args)
        {
            foreach (Behaviour b in Live<Behaviour>())
            {
                if (b.m_Started || !startedOnly) Send(b, name, args);
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.m_Destroyed) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && !b.m_Destroyed) Wake(b);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Active) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_Awoken && b.enabled) Send(b, "OnDisable");
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Active) Deactivate(child.gameObject);
            }
        }

        static void RunStarts()
        {
            bool ran = true;
            while (ran)
            {
                ran = false;
                foreach (Behaviour b in Live<Behaviour>())
                {
                    if (b.m_Started || !b.m_Awoken) continue;
                    b.m_Started = true;
                    ran = true;
                    Send(b, "Start");
                }
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            c.frame = s_Frame;
            if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(c);
                    continue;
                }
                if (endOfFrame != c.wait is WaitForEndOfFrame) continue;
                // Only WaitForSeconds and WaitForEndOfFrame are told apart; any other yielded
                // value, a Coroutine or WaitForFixedUpdate included, resumes on the next frame,
                // unlike Unity, which waits for a yielded Coroutine to finish and resumes
                // WaitForFixedUpdate after the fixed step.
                bool ready = c.wait is WaitForSeconds ? Time.time >= c.resumeAt : endOfFrame || s_Frame > c.frame;
                if (ready) Advance(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i) || Time.time < i.time) continue;
                if (i.rate >= 0f) i.time += i.rate;
                else s_Invokes.Remove(i);
                if (i.owner) Send(i.owner, i.method);
                else s_Invokes.Remove(i);
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj && !s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
        }

        static void FlushDestroys()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object obj = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c) DestroyNow(c);
                else if (obj != null) obj.m_Destroyed = true;
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyNow(c);
            go.m_Destroyed = true;
            go.transform.SetParent(null);
            s_Objects.Remove(go);
        }

        static void DestroyNow(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b && b.m_Awoken)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            c.m_Destroyed = true;
            if (!(c is Transform)) c.gameObject.m_Components.Remove(c);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            if (original is ScriptableObject)
            {
                Object copy = Create(original.GetType());
                CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(root, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = root.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation;
            }
            clone.SetActive(root.m_Active);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, m_Active = parent != null && source.m_Active };
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.rotation = source.transform.rotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (!(c is Transform) && !c.m_Destroyed) map[c] = AddRaw(go, c.GetType());
            }
            foreach (Transform child in source.transform.m_Children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) yield return f;
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                if (TryCopy(f.GetValue(source), map, out object value)) f.SetValue(target, value);
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                if (map != null && map.TryGetValue(o, out Object mapped)) copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array items = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryCopy(array.GetValue(i), map, out object item)) return false;
                    items.SetValue(item, i);
                }
                copy = items;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                {
                    if (!TryCopy(entry, map, out object item)) return false;
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (!IsSerializableClass(type)) return false;
            copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return true;
        }

        /// <summary>As Unity's loader does, a serialized field of a serializable class is never null.</summary>
        static void FillSerializable(object o)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) == null && IsSerializableClass(f.FieldType)) f.SetValue(o, Activator.CreateInstance(f.FieldType, true));
            }
        }
    }
}
