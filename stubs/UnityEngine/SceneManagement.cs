// Stand-in for UnityEngine.SceneManagement. A load takes effect at the end of the frame: it
// destroys every object that DontDestroyOnLoad did not keep, makes the scene active, raises
// activeSceneChanged and then runs the builder that the host registered for that name (stand-in
// call SceneManager.RegisterBuilder); with none, the scene is empty. Then every active script that
// has OnLevelWasLoaded(int level) gets it. There are no build settings: a scene's build index is the
// order in which the host registered its builder.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static Scene s_Active;
        static string s_Pending;
        static AsyncOperation s_Operation;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void RegisterBuilder(string sceneName, Action builder)
        {
            if (!s_Builders.ContainsKey(sceneName)) s_BuildOrder.Add(sceneName);
            s_Builders[sceneName] = builder;
        }

        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { s_Pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_Pending = sceneName;
            return s_Operation = new AsyncOperation();
        }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            AsyncOperation operation = s_Operation;
            s_Pending = null;
            s_Operation = null;
            foreach (GameObject go in Engine.s_Objects.ToArray())
            {
                if (!go.m_Kept && go.transform.parent == null) Engine.DestroyNow(go);
            }
            Scene previous = s_Active;
            s_Active = new Scene { name = name };
            if (activeSceneChanged != null) activeSceneChanged(previous, s_Active);
            if (s_Builders.TryGetValue(name, out Action builder)) builder();
            Engine.Broadcast("OnLevelWasLoaded", false, s_BuildOrder.IndexOf(name));
            if (operation != null) operation.isDone = true;
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_BuildOrder.Clear();
            s_Active = new Scene { name = "" };
            s_Pending = null;
            s_Operation = null;
            activeSceneChanged = null;
        }
    }
}
