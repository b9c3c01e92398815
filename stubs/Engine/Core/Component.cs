// Stand-in for Unity's Component, Behaviour and MonoBehaviour: component lookups, enabled flags, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject attachedTo;

        public GameObject gameObject => attachedTo;
        public Transform transform => attachedTo.transform;
        public string tag { get => attachedTo.tag; set => attachedTo.tag = value; }

        public bool CompareTag(string t) => attachedTo.tag == t;

        private static bool Live(Component c) => !c.destroyed;

        public T GetComponent<T>() => attachedTo.components.Where(Live).OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => attachedTo.components.Where(Live).FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => attachedTo.components.Where(Live).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, includeInactive, result);
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.components.Where(Live).OfType<T>());
            foreach (Transform child in t) Collect(child, includeInactive, result);
        }

        /// <summary>
        /// This climbs through inactive parents as well; Unity's overload without includeInactive
        /// skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public partial class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) StandIn.EnabledChanged(mb, value);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && attachedTo != null && attachedTo.activeInHierarchy;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal float resumeAt;
        internal int startFrame;
        internal bool done;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, startFrame = Time.frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            StandIn.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.stack.Contains(routine)).ToList()) StopCoroutine(co);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToList()) StopCoroutine(co);
        }

        /// <summary>
        /// The delay runs as a coroutine on this behaviour, so StopAllCoroutines cancels a pending
        /// Invoke here; in Unity, Invoke is separate from coroutines and survives
        /// StopAllCoroutines.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            StandIn.SendMessage(this, methodName);
        }

        public static void print(object message) => Debug.Log(message);
    }
}
