// Stand-in for Unity's UnityEngine.EventSystems EventSystem (plain, for running the game's scripts outside the engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Keeps the selected object and tells the old and new one (IDeselectHandler / ISelectHandler) when it
    /// changes, as Unity does. If the scene has no EventSystem when one is asked for, one is made.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => !s);
                if (s_Systems.Count == 0)
                {
                    var found = FindObjectOfType<EventSystem>();
                    if (!found) found = new GameObject("EventSystem").AddComponent<EventSystem>();
                    if (!s_Systems.Contains(found)) s_Systems.Add(found);
                }
                return s_Systems[0];
            }
            set
            {
                s_Systems.Remove(value);
                if (value != null) s_Systems.Insert(0, value);
            }
        }

        /// <summary>The current EventSystem without making one (null if there is none).</summary>
        internal static EventSystem currentOrNull
        {
            get
            {
                s_Systems.RemoveAll(s => !s);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected ? m_CurrentSelected : null;

        /// <summary>True while the selection is being changed (handlers are running).</summary>
        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == currentSelectedGameObject) return;
                if (pointer == null) pointer = new BaseEventData(this);
                var previous = currentSelectedGameObject;
                EventDispatch.Execute<IDeselectHandler>(previous, h => h.OnDeselect(pointer));
                m_CurrentSelected = selected;
                EventDispatch.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>Sends an event to the handlers on an object, the way the engine's ExecuteEvents does: every enabled
    /// component implementing the handler interface gets it; an exception in one is logged and the rest go on.</summary>
    internal static class EventDispatch
    {
        public static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (!target) return false;
            bool any = false;
            foreach (var handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    StandIn.Errors.Add(e);
                    Debug.LogException(e);
                }
            }
            return any;
        }

        public static bool CanHandle<T>(GameObject target) where T : class, IEventSystemHandler
        {
            if (!target) return false;
            foreach (var handler in target.GetComponents<T>())
                if (!(handler is Behaviour b) || b.isActiveAndEnabled) return true;
            return false;
        }

        /// <summary>The object itself or the nearest parent that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (var t = target ? target.transform : null; t != null; t = t.parent)
                if (CanHandle<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        /// <summary>Sends to the object itself or the nearest parent that handles T; returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            var handlerObject = GetEventHandler<T>(target);
            Execute(handlerObject, call);
            return handlerObject;
        }
    }
}
