// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by registered builders, async loading.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Stand-in only: scene name -> code that creates the scene's objects (filled by the prefab builders).
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        public static void LoadScene(string sceneName)
        {
            var op = new AsyncOperation(sceneName) { allowSceneActivation = true };
            op.progress = 0.9f;
            loading.Add(op);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            loading.Add(op);
            return op;
        }

        // Called by the frame loop after deferred destroys: loading advances one step per frame.
        internal static void EndOfFrame()
        {
            foreach (var op in loading.ToArray())
            {
                if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); continue; }
                if (!op.allowSceneActivation) continue;
                loading.Remove(op);
                Activate(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // Destroys the current scene's objects (not those kept by DontDestroyOnLoad), then builds the new one.
        static void Activate(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var build)) throw new ArgumentException("Scene '" + sceneName + "' has no builder in SceneManager.builders.");
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) Object.DestroyImmediate(go);
            build();
        }

        internal static void Reset() => loading.Clear();
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
