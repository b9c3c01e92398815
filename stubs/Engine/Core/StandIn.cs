// Stand-in for the engine's player loop: scene roots, the MonoBehaviour life cycle in Unity's order, frames, coroutines and
// deferred destruction. Host-facing: LoadScene, BuildAssets, Frame, Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object NextFrame = new object();
        private static int suspended;

        /// <summary>Exceptions thrown by the game's scripts; the engine logs them and goes on, and so does this.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Called once a frame after the coroutines, before LateUpdate (tweens hook in here).</summary>
        public static event Action OnFrame;

        public static bool BuildingAssets { get; private set; }

        /// <summary>Builds prefabs and other assets: objects made inside are not in the scene and get no life cycle.</summary>
        public static T BuildAssets<T>(Func<T> build)
        {
            BuildingAssets = true;
            try { return build(); }
            finally { BuildingAssets = false; }
        }

        /// <summary>Builds scene objects the way a scene load does: fields are set first, then Awake and OnEnable run.</summary>
        public static void LoadScene(Action build)
        {
            Suspend();
            Loading = true;
            var before = roots.ToList();
            try { build(); }
            finally { Resume(); }
            try { foreach (var root in roots.Except(before).ToList()) Activate(root); }
            finally { Loading = false; }
        }

        /// <summary>True while a scene loads (its Awake and OnEnable calls): the scene is not loaded yet.</summary>
        public static bool Loading { get; private set; }

        public static void Reset()
        {
            foreach (var root in roots.ToList()) DestroyNow(root);
            roots.Clear();
            pendingDestroy.Clear();
            Errors.Clear();
            Time.Reset();
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            var behaviours = Behaviours();
            foreach (var mb in behaviours)
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            // FixedUpdate runs exactly once per Frame call whatever deltaTime is, whereas Unity
            // runs it zero or more times a frame, once for each fixed timestep that fits in the
            // elapsed time.
            foreach (var mb in behaviours) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
            foreach (var mb in behaviours) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            // Coroutines are stepped only in this one pass, so a coroutine that yields always
            // waits for a later Frame call, even for a yield that Unity resumes at the end of the
            // same frame, such as WaitForEndOfFrame.
            foreach (var mb in Behaviours())
                foreach (var co in mb.coroutines.ToList())
                    if (co.startFrame != Time.frameCount && mb.gameObject.activeInHierarchy) Step(co);
            OnFrame?.Invoke();
            foreach (var mb in behaviours) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (var (obj, at) in pendingDestroy.ToList())
                if (at <= Time.time)
                {
                    pendingDestroy.Remove((obj, at));
                    DestroyNow(obj);
                }
            Input.EndFrame();
        }

        /// <summary>The engine's quit: OnApplicationQuit on every running behaviour.</summary>
        public static void Quit()
        {
            foreach (var mb in Behaviours()) Call(mb, "OnApplicationQuit");
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        public static IEnumerable<GameObject> Roots() => roots.Where(r => !r.destroyed).ToList();

        public static IEnumerable<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (var r in Roots()) Walk(r.transform, result);
            return result;
        }

        private static void Walk(Transform t, List<GameObject> result)
        {
            if (t.gameObject.destroyed) return;
            result.Add(t.gameObject);
            foreach (var c in t.children) Walk(c, result);
        }

        private static List<MonoBehaviour> Behaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(m => !m.destroyed && m.awoken).ToList();

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        internal static void Suspend() => suspended++;

        internal static void Resume() => suspended--;

        internal static void Activate(GameObject go)
        {
            if (suspended > 0 || go.isAsset || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    if (mb.enabled && !mb.destroyed && go.activeInHierarchy) Call(mb, "OnEnable");
                }
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    if (mb.enabled) Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (suspended > 0 || go.isAsset || !go.activeInHierarchy || !(c is MonoBehaviour mb)) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (suspended > 0 || go.isAsset) return;
            if (active) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (suspended > 0 || mb.gameObject == null || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            Call(mb, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isAsset) Deactivate(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (var child in go.transform.children.ToList()) DestroyTree(child.gameObject);
        }

        internal static void SendMessage(MonoBehaviour mb, string name) => Call(mb, name);

        private static object Call(MonoBehaviour mb, string name)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                messages[(type, name)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done && Ready(co))
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    co.waitingOn = null;
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    co.waitingOn = null;
                    continue;
                }
                co.waitingOn = y ?? NextFrame;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case WaitUntil w: return w.predicate();
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }
}
