// Stand-in for the Unity engine (UnityEngine): the frame loop the host and tests drive, Time, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static float fixedAccumulator;
        static GameObject mouseTarget;
        static bool mouseWasDown, focusSent;

        public static event Action onLateTick;
        public static event Action onReset;
        // Stand-in only: every exception a message or coroutine threw (Unity logs them and goes on).
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static void Run(float seconds, float step = 1f / 30f)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / step));
            for (int i = 0; i < n; i++) Frame(step);
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);

            fixedAccumulator += Time.deltaTime;
            // Nothing limits how many fixed steps one long frame can run, unlike Unity, which caps
            // them through Time.maximumDeltaTime; a single Frame(1f) at the default 0.02 runs
            // FixedUpdate 50 times.
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                // Only components that have started get FixedUpdate, and Start runs after this
                // loop, so a new component gets no FixedUpdate in its first frame, unlike Unity,
                // where Start comes before the first FixedUpdate.
                foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) mb.SendMessageInternal("FixedUpdate");
            }
            // Start for every live component that has not started, in creation order (also those Start creates).
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                    if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; any = true; mb.SendMessageInternal("Start"); }
                if (!any) break;
            }
            if (!focusSent) { focusSent = true; Broadcast("OnApplicationFocus", true); }
            SendMouseEvents();
            foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) mb.SendMessageInternal("Update");
            StepCoroutines(false);
            foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) mb.SendMessageInternal("LateUpdate");
            try { onLateTick?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            StepCoroutines(true);
            ProcessDestroys();
            SceneManager.EndOfFrame();
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            exceptions.Clear();
            fixedAccumulator = 0;
            mouseTarget = null;
            mouseWasDown = focusSent = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ResetMemory();
            SceneManager.Reset();
            onReset?.Invoke();
        }

        internal static void LogException(Exception e) => exceptions.Add(e);

        /// <summary>A message to every live behaviour (OnApplicationFocus).</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.live && !mb.destroyed) mb.SendMessageInternal(name, args);
        }

        // ---- mouse messages ----
        // From the mouse state: OnMouseDown to the topmost UI object under the pointer (or its nearest
        // parent) that defines it, then OnMouseDrag each frame while the button is held and OnMouseUp on
        // release, both to that same object.
        static void SendMouseEvents()
        {
            bool down = Input.GetMouseButton(0);
            if (down && !mouseWasDown)
            {
                // The target comes from a raycast against UI graphics, then a walk up to the
                // nearest parent that defines OnMouseDown, unlike Unity, which sends mouse
                // messages to the object whose Collider the mouse ray hits; OnMouseEnter,
                // OnMouseOver, OnMouseExit and OnMouseUpAsButton are never sent here.
                var hit = EventSystems.EventSystem.RaycastGraphics(Input.mousePosition);
                for (var t = hit != null ? hit.transform : null; t != null && mouseTarget == null; t = t.parent)
                    if (t.gameObject.GetComponents<MonoBehaviour>().Any(mb => MonoBehaviour.FindMessage(mb.GetType(), "OnMouseDown") != null)) mouseTarget = t.gameObject;
                SendMouse("OnMouseDown");
            }
            else if (down) SendMouse("OnMouseDrag");
            else if (mouseWasDown) { SendMouse("OnMouseUp"); mouseTarget = null; }
            mouseWasDown = down;
        }
        static void SendMouse(string name)
        {
            if (mouseTarget == null) return;
            foreach (var mb in mouseTarget.GetComponents<MonoBehaviour>()) if (mb.live) mb.SendMessageInternal(name);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0, t)));
        static void ProcessDestroys()
        {
            var due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    foreach (var t in go.transform.Subtree()) t.gameObject.DeactivateComponents();
                foreach (var t in go.transform.Subtree().ToList())
                {
                    foreach (var c in t.gameObject.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) { StopCoroutines(mb, null); if (mb.awoken) mb.SendMessageInternal("OnDestroy"); }
                        c.destroyed = true;
                    }
                    t.gameObject.destroyed = true;
                    GameObject.all.Remove(t.gameObject);
                }
                go.transform.Detach();
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Disable();
                    StopCoroutines(mb, null);
                    if (mb.awoken) mb.SendMessageInternal("OnDestroy");
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && (match == null || match(c))) c.Stop();
            coroutines.RemoveAll(c => c.done);
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Step();
            coroutines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Inside FixedUpdate this still holds the frame's scaled step, unlike Unity, which returns
        /// fixedDeltaTime there.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            // The step is taken as given with no upper bound, unlike Unity, which clamps deltaTime
            // to Time.maximumDeltaTime.
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            time += deltaTime; unscaledTime += dt; frameCount++;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        float waitUntil;
        int steppedFrame = -1;

        internal void Stop() { done = true; stack.Clear(); }

        internal bool Ready(bool endOfFrame)
        {
            if (owner != null && (owner.destroyed || !owner.gameObject.activeInHierarchy)) { Stop(); return false; }
            if (endOfFrame) return wait is WaitForEndOfFrame;
            if (wait is WaitForEndOfFrame || steppedFrame == Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.time >= waitUntil;
            if (wait is Coroutine c) return c.done;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            wait = null;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { stack.Push(nested); continue; }
                wait = cur;
                if (cur is WaitForSeconds ws) waitUntil = Time.time + ws.seconds;
                if (cur is Coroutine c && c.done) { continue; }
                return;
            }
        }
    }
}
