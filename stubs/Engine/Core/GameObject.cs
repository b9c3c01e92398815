// Stand-in for Unity's UnityEngine.GameObject: names, tags, layers, active flags, components and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = StandIn.BuildingAssets;
            AttachComponent(typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault() ?? typeof(object)) ? new RectTransform() : new Transform());
            if (!isAsset) StandIn.AddRoot(this);
            foreach (var t in components)
                if (!(typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(isAsset ? null : SceneManagement.Scene.ActiveName, !isAsset && !StandIn.Loading);

        public bool CompareTag(string t) => tag == t;

        internal void SetActiveSilently(bool value) => active = value;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) StandIn.HierarchyActiveChanged(this, now);
        }

        internal void AttachComponent(Component c)
        {
            c.attachedTo = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) components[0] = transform.ToRect();
            var c = typeof(Transform).IsAssignableFrom(type) ? transform : (Component)Activator.CreateInstance(type, true);
            if (c.attachedTo == this) return c;
            AttachComponent(c);
            StandIn.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => transform.GetComponentsInChildren(includeInactive, result);
        public bool TryGetComponent<T>(out T component) => transform.TryGetComponent(out component);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                // A leading '/' looks among the roots only; otherwise the path may start at any object.
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                var starts = name.StartsWith("/") ? StandIn.Roots() : StandIn.SceneObjects();
                foreach (var start in starts.Where(r => r.name == first && r.activeInHierarchy))
                {
                    var found = path == first ? start.transform : start.transform.Find(path.Substring(first.Length + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return StandIn.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// Any tag matches because there is no list of defined tags, whereas Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            StandIn.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
