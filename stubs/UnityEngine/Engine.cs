// Stand-in for the engine's player loop (not a Unity API; the host drives it). It keeps the live
// objects and runs Unity's frame order on simulated time: Awake/OnEnable when the scene starts
// or an object is activated or instantiated, Start before the first Update, then Update,
// coroutines, Invoke, tweens on automatic update, physics, end-of-frame waits and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke { public MonoBehaviour target; public string method; public float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool SceneStarted { get; private set; }
        /// <summary>Exceptions thrown by the game's code; Unity logs them and goes on, and so does this loop.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Called by DOTween's stand-in each frame for tweens on automatic update.</summary>
        public static Action<float> TweenUpdate;
        static bool inEndOfFrame;

        /// <summary>Runs an action after a delay of game time; the SDK stand-ins answer through it, as a
        /// network answers later.</summary>
        public static void Schedule(float delay, Action action) { scheduled.Add(new KeyValuePair<float, Action>(Time.unscaledTime + delay, action)); }

        /// <summary>Marks a hierarchy as an asset (a prefab): it gets no calls until instantiated.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            foreach (var g in Tree(go)) g.isAsset = true;
            return go;
        }

        public static void StartScene()
        {
            SceneStarted = true;
            foreach (var go in objects.ToArray())
                if (go.transform.parentInternal == null && !go.isAsset) UpdateActivation(go);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.frameDelta);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// Unlike Unity's player loop, no FixedUpdate or LateUpdate is called, and physics steps
        /// after Update and coroutines instead of before Update.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = Time.frameDelta * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.frameDelta;
            Input.BeginFrame();

            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !IsLive(mb) || !mb.enabled_) continue;
                mb.started = true;
                MethodInfo start = FindMethod(mb.GetType(), "Start");
                if (start == null) continue;
                object r = Call(mb, start);
                if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
            }
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.started || !mb.enabled_ || !IsLive(mb)) continue;
                MethodInfo update = FindMethod(mb.GetType(), "Update");
                if (update != null) Call(mb, update);
            }
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.waitingOn is EndOfFrameWait) continue;
                if (c.waitingOn is float at && Time.time + 1e-5f < at) continue;
                if (c.waitingOn is Coroutine inner && !inner.done) continue;
                if (c.waitingOn is int frame && Time.frameCount < frame) continue;
                Step(c);
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time + 1e-5f || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (!inv.target) continue;
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method);
                if (m != null) Call(inv.target, m);
            }
            foreach (var job in scheduled.ToArray())
            {
                if (job.Key > Time.unscaledTime + 1e-5f) continue;
                scheduled.Remove(job);
                Guard(job.Value);
            }
            TweenUpdate?.Invoke(Time.deltaTime);
            foreach (var body in bodies.ToArray()) body.Integrate(Time.deltaTime);
            inEndOfFrame = true;
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.waitingOn is EndOfFrameWait w && w.frame <= Time.frameCount) Step(c);
            inEndOfFrame = false;
            coroutines.RemoveAll(c => c.done);
            ProcessDestroys();
        }

        sealed class EndOfFrameWait { public int frame; }

        internal static bool IsLive(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject_;
            return !mb.destroyed && go != null && !go.destroyed && !go.isAsset && go.activeInHierarchy;
        }

        internal static void UpdateActivation(GameObject root)
        {
            if (!SceneStarted || root == null) return;
            foreach (var go in Tree(root))
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
        }

        static void Refresh(MonoBehaviour mb)
        {
            if (IsLive(mb) && !mb.awoken)
            {
                mb.awoken = true;
                CallByName(mb, "Awake");
            }
            bool live = IsLive(mb);
            if (live && mb.enabled_ && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                CallByName(mb, "OnEnable");
            }
            else if ((!live || !mb.enabled_) && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                CallByName(mb, "OnDisable");
                if (!live) StopCoroutines(mb, null);
            }
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Only behaviours with Start or Update need the frame loop's attention.</summary>
        internal static bool Ticks(Type type) { return FindMethod(type, "Start") != null || FindMethod(type, "Update") != null; }

        static void CallByName(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null) Call(mb, m);
        }

        static object Call(object target, MethodInfo m)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { null }); }
            catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
        }

        /// <summary>Runs a callback from the game the way the engine does: an exception is logged and play goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Fail(e); }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!IsLive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var c in coroutines)
                if (c.owner == owner && (name == null || c.name == name)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Fail(e); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (current is WaitForSeconds ws) c.waitingOn = Time.time + ws.seconds;
                else if (current is WaitForEndOfFrame) c.waitingOn = new EndOfFrameWait { frame = Time.frameCount + (inEndOfFrame ? 1 : 0) };
                else if (current is Coroutine inner) c.waitingOn = inner;
                else c.waitingOn = Time.frameCount + 1;
                return;
            }
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject go) DestroyTree(go);
                    else if (o is Component c) DestroyComponent(c);
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject root)
        {
            var tree = Tree(root);
            foreach (var go in tree)
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
            foreach (var go in tree) { go.destroyed = true; objects.Remove(go); }
            Transform t = root.transform;
            if (t.parentInternal != null) t.parentInternal.children.Remove(t);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnableCalled) { mb.onEnableCalled = false; CallByName(mb, "OnDisable"); }
                if (mb.awoken) CallByName(mb, "OnDestroy");
                StopCoroutines(mb, null);
                behaviours.Remove(mb);
            }
            if (c is Rigidbody rb) bodies.Remove(rb);
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject_.components.Remove(c);
        }
    }
}
