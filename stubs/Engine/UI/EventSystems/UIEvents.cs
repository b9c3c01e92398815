// Host-facing helper of the UI stand-in (not a Unity type): acts as the user's pointer and keyboard on the UI, sending
// the events Unity's input module would send to the handlers on the objects.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIEvents
    {
        /// <summary>Pointer travel used when a drag's start and end lie closer than the drag threshold (or the drop
        /// target is null, i.e. off the UI).</summary>
        private static readonly Vector2 DefaultDragTravel = new Vector2(200f, -200f);
        private const float DragThreshold = 10f;

        private static GameObject s_Hovered;
        private static readonly List<GameObject> s_PointerOver = new List<GameObject>();

        /// <summary>The object the pointer rests on (Hover), or null.</summary>
        public static GameObject hovered => s_Hovered ? s_Hovered : null;

        /// <summary>What GraphicRaycaster.Raycast reports, topmost first: the hovered object, or while a click or
        /// drag is being sent, the object(s) under the pointer then. Inactive and destroyed objects are left out.</summary>
        public static IReadOnlyList<GameObject> PointerOver
        {
            get
            {
                var list = new List<GameObject>();
                foreach (var go in s_PointerOver)
                    if (go && go.activeInHierarchy && !list.Contains(go)) list.Add(go);
                if (list.Count == 0 && hovered != null && hovered.activeInHierarchy) list.Add(hovered);
                return list;
            }
        }

        /// <summary>Pointer down, up and click on the target (or its nearest parent that handles each), as a left
        /// click: a Button invokes onClick, a Toggle flips, a Selectable gets selected. Returns false when nothing
        /// on it (or above it) handles a pointer press or click, or the pressed Selectable is not interactable.</summary>
        public static bool Click(GameObject target)
        {
            if (!target) return false;
            s_PointerOver.Clear();
            s_PointerOver.Add(target);
            try
            {
                var data = NewPointer(target);
                var pressed = PointerDown(target, data);
                EventDispatch.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                var clickHandler = EventDispatch.GetEventHandler<IPointerClickHandler>(target);
                if (clickHandler != null && clickHandler == pressed)
                    EventDispatch.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
                data.pointerPress = null;
                if (pressed == null) return false;
                var selectable = pressed.GetComponent<Selectable>();
                return selectable == null || (selectable.IsActive() && selectable.IsInteractable());
            }
            finally
            {
                s_PointerOver.Clear();
            }
        }

        /// <summary>Moves the pointer onto the target: pointer exit to the previously hovered object and its parents
        /// up to the common parent, then pointer enter to the target and its parents up to it, as Unity does.</summary>
        public static void Hover(GameObject target)
        {
            var old = hovered;
            if (old == target) return;
            var common = CommonAncestor(old, target);
            var data = NewPointer(target);
            for (var t = old ? old.transform : null; t != null && t.gameObject != common; t = t.parent)
                EventDispatch.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            s_Hovered = target;
            data.pointerEnter = target;
            for (var t = target ? target.transform : null; t != null && t.gameObject != common; t = t.parent)
                EventDispatch.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
        }

        /// <summary>Moves the pointer off the target (off the UI): pointer exit to it and its parents. If the target
        /// is null, off whatever is hovered.</summary>
        public static void Unhover(GameObject target)
        {
            var current = hovered;
            var from = target;
            if (current != null && (target == null || IsUnder(current, target)))
            {
                from = current;
                s_Hovered = null;
            }
            if (!from) return;
            var data = NewPointer(from);
            for (var t = from.transform; t != null; t = t.parent)
                EventDispatch.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }

        /// <summary>Presses on 'from', drags to 'to' (null: off the UI) and releases there: pointer down, begin drag,
        /// drag (delta = the pointer's travel), pointer up, drop on 'to' (or its nearest parent with a drop handler),
        /// end drag. While the pointer moves and is released, eventData.pointerCurrentRaycast is 'to' and
        /// GraphicRaycaster.Raycast reports the dragged object (on top) and then 'to'.</summary>
        public static void Drag(GameObject from, GameObject to)
        {
            if (!from) return;
            s_PointerOver.Clear();
            s_PointerOver.Add(from);
            try
            {
                var data = NewPointer(from);
                Vector2 start = data.position;
                Vector2 end = to ? ScreenPosition(to) : start + DefaultDragTravel;
                if ((end - start).magnitude < DragThreshold) end = start + DefaultDragTravel;

                var pressed = PointerDown(from, data);
                data.pointerDrag = EventDispatch.GetEventHandler<IDragHandler>(from);
                if (data.pointerDrag != null)
                {
                    EventDispatch.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    data.dragging = true;
                    if (pressed != data.pointerDrag)
                    {
                        EventDispatch.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                        pressed = null;
                        data.pointerPress = null;
                    }
                }

                s_PointerOver.Clear();
                s_PointerOver.Add(from);
                if (to) s_PointerOver.Add(to);
                data.position = end;
                data.delta = end - start;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = to };
                if (data.dragging)
                    EventDispatch.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));

                data.delta = Vector2.zero;
                EventDispatch.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                data.pointerPress = null;
                if (data.dragging)
                {
                    if (to) EventDispatch.ExecuteHierarchy<IDropHandler>(to, h => h.OnDrop(data));
                    EventDispatch.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                }
                data.dragging = false;
                data.pointerDrag = null;
            }
            finally
            {
                s_PointerOver.Clear();
            }
        }

        /// <summary>Types into a text field (TMP_InputField or InputField) on the target: its text becomes the given
        /// text (a TMP_InputField invokes onValueChanged). False if there is no field, or it is inactive or not
        /// interactable.</summary>
        public static bool Type(GameObject target, string text)
        {
            if (!target) return false;
            var tmp = target.GetComponent<TMP_InputField>();
            if (tmp != null)
                return Guard(tmp, () => tmp.text = text);
            var legacy = target.GetComponent<InputField>();
            if (legacy != null)
                return Guard(legacy, () => legacy.text = text);
            return false;
        }

        /// <summary>The submit key (Return) on the target, or on the selected object if the target is null: a
        /// TMP_InputField invokes onSubmit and onEndEdit, a Button onClick, a Toggle flips. False if nothing there
        /// handles submit.</summary>
        public static bool Submit(GameObject target)
        {
            if (!target) target = EventSystem.current.currentSelectedGameObject;
            if (!target) return false;
            var data = new BaseEventData(EventSystem.current);
            return EventDispatch.Execute<ISubmitHandler>(target, h => h.OnSubmit(data));
        }

        /// <summary>Sets the value of a Slider, TMP_Dropdown (option index) or Toggle (non-zero is on) on the target
        /// as the user would (events fire on change). False if there is none, or it is inactive or not
        /// interactable.</summary>
        public static bool SetValue(GameObject target, float value)
        {
            if (!target) return false;
            var slider = target.GetComponent<Slider>();
            if (slider != null) return Guard(slider, () => slider.value = value);
            var dropdown = target.GetComponent<TMP_Dropdown>();
            if (dropdown != null) return Guard(dropdown, () => dropdown.value = (int)value);
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null) return Guard(toggle, () => toggle.isOn = value != 0f);
            return false;
        }

        private static bool Guard(Selectable selectable, Action change)
        {
            if (!selectable.IsActive() || !selectable.IsInteractable()) return false;
            try
            {
                change();
            }
            catch (Exception e)
            {
                StandIn.Errors.Add(e);
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>Pointer down as Unity's input module sends it: the selection is cleared unless the pressed object
        /// is the selected one, then pointer down goes to the target or its nearest parent handling it. Returns the
        /// pressed object (or, with no down handler, the click handler).</summary>
        private static GameObject PointerDown(GameObject target, PointerEventData data)
        {
            var system = EventSystem.current;
            var selectHandler = EventDispatch.GetEventHandler<ISelectHandler>(target);
            if (selectHandler != system.currentSelectedGameObject && !system.alreadySelecting)
                system.SetSelectedGameObject(null, data);
            var pressed = EventDispatch.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            if (pressed == null) pressed = EventDispatch.GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = pressed;
            return pressed;
        }

        private static PointerEventData NewPointer(GameObject over)
        {
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = over ? ScreenPosition(over) : Vector2.zero,
                pointerCurrentRaycast = new RaycastResult { gameObject = over },
                pointerEnter = hovered,
            };
        }

        private static Vector2 ScreenPosition(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        private static bool IsUnder(GameObject go, GameObject ancestor)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t == ancestor.transform) return true;
            return false;
        }

        private static GameObject CommonAncestor(GameObject a, GameObject b)
        {
            if (!a || !b) return null;
            for (var ta = a.transform; ta != null; ta = ta.parent)
                for (var tb = b.transform; tb != null; tb = tb.parent)
                    if (ta == tb) return ta.gameObject;
            return null;
        }
    }
}
