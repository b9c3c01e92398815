// Stand-in for Unity's UnityEngine.UI Selectable, Navigation and ColorBlock (plain, for running the game's scripts outside the engine).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        public Selectable selectOnLeft { get; set; }

        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color selectedColor { get; set; }

        public Color disabledColor { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
            selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
        };
    }

    /// <summary>Something the user can select, press and hover. Pressing it selects it (when interactable and its
    /// navigation is not None); making it non-interactable while selected clears the selection, as Unity does.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        private bool m_Interactable = true;
        private Navigation m_Navigation = Navigation.defaultNavigation;
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var system = EventSystem.currentOrNull;
                if (!m_Interactable && system != null && system.currentSelectedGameObject == gameObject)
                    system.SetSelectedGameObject(null);
            }
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        /// <summary>Interactable, and no CanvasGroup above it turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group && group.enabled)
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>Explicit navigation gives its selectOnDown; Automatic and Vertical look for the nearest selectable
        /// below; None and Horizontal give null.</summary>
        public Selectable FindSelectableOnDown()
        {
            switch (m_Navigation.mode)
            {
                case Navigation.Mode.Explicit: return m_Navigation.selectOnDown;
                case Navigation.Mode.Automatic:
                // This stub searches straight down in world space, unlike Unity, which first turns
                // the direction by the transform's rotation.
                case Navigation.Mode.Vertical: return FindSelectable(Vector3.down);
                default: return null;
            }
        }

        /// <summary>The nearest active, interactable selectable in that direction (by position), scored as Unity
        /// scores it: alignment over squared distance.</summary>
        private Selectable FindSelectable(Vector3 direction)
        {
            // This stub measures from this object's pivot to the other's pivot, unlike Unity,
            // which measures from the point on this rect's edge in that direction to the other
            // rect's center.
            Vector3 origin = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (var other in s_Selectables)
            {
                if (other == this || !other || !other.IsActive() || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None)
                    continue;
                Vector3 offset = other.transform.position - origin;
                float along = Vector3.Dot(direction, offset);
                if (along <= 0) continue;
                float score = along / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this)) s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        /// <summary>
        /// This stub only stores the colors and never applies them, unlike Unity, which on enter,
        /// exit, press and select moves the selection state and by default tints the target graphic
        /// with the matching ColorBlock color.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
