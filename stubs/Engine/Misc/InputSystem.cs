// Stand-in for Unity's Input System package, UnityEngine.InputSystem: InputAction (with CallbackContext), InputActionMap,
// InputActionAsset, InputActionReference, InputBinding, PlayerInput and the devices (plain: no hardware is read; the host fires
// actions). Host-facing: build an asset with asset.AddActionMap(name).AddAction(name, type, binding); fire an action with
// asset.FindAction(name).Press() / Release() / SetValue(value), which sets its value, marks it pressed/released this frame and
// raises started/performed/canceled; InputSystem.EndFrame() (called from Input.EndFrame after each frame) clears the
// this-frame flags; PlayerInput.SetDevices(...) changes the paired devices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value = 0,
        Button = 1,
        PassThrough = 2
    }

    public enum InputActionPhase
    {
        Disabled = 0,
        Waiting = 1,
        Started = 2,
        Performed = 3,
        Canceled = 4
    }

    public static class InputSystem
    {
        private static readonly List<WeakReference<InputAction>> actions = new List<WeakReference<InputAction>>();

        internal static void Register(InputAction action) => actions.Add(new WeakReference<InputAction>(action));

        /// <summary>Called after each frame: clears every action's pressed/released-this-frame flags.</summary>
        public static void EndFrame()
        {
            actions.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (var w in actions.ToArray())
                if (w.TryGetTarget(out var a)) a.ClearFrameFlags();
        }
    }

    public class InputControl
    {
        internal InputControl(string name)
        {
            this.name = name ?? "";
            displayName = this.name;
        }

        public string name { get; }
        public string displayName { get; }
        /// <summary>
        /// A control that is not itself a device gives null here, unlike the Input System, where
        /// every control reports the device it belongs to.
        /// </summary>
        public virtual InputDevice device => null;
    }

    public class InputDevice : InputControl
    {
        /// <summary>A device with the given name (for example "Keyboard", "XInputControllerWindows", "DualShock4GamepadHID").</summary>
        public InputDevice(string name) : base(name) { }

        public override InputDevice device => this;

        public override string ToString() => name;
    }

    public class Keyboard : InputDevice
    {
        public Keyboard() : base("Keyboard") { }
    }

    public class Mouse : InputDevice
    {
        public Mouse() : base("Mouse") { }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad() : base("Gamepad") { }

        public Gamepad(string name) : base(name) { }
    }

    public struct InputBinding
    {
        public InputBinding(string path)
        {
            this.path = path;
            overridePath = null;
        }

        public string path { get; set; }
        public string overridePath { get; set; }
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;

        public override string ToString() => effectivePath ?? "";
    }

    public sealed class InputAction
    {
        private readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        private object value;
        private bool actuated;
        private bool pressedThisFrame;
        private bool releasedThisFrame;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name ?? "";
            this.type = type;
            if (!string.IsNullOrEmpty(binding)) m_Bindings.Add(new InputBinding(binding));
            InputSystem.Register(this);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public IReadOnlyList<InputBinding> bindings => m_Bindings;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        /// <summary>Disabling an action that is in progress cancels it.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (actuated)
            {
                actuated = false;
                value = null;
                if (type != InputActionType.PassThrough) Raise(InputActionPhase.Canceled);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(enabled ? value : null);

        public bool IsPressed() => enabled && actuated;

        public bool WasPressedThisFrame() => pressedThisFrame;

        public bool WasReleasedThisFrame() => releasedThisFrame;

        /// <summary>The name of the first binding's control, e.g. "Space", "Left Shift", "E", "LMB".</summary>
        public string GetBindingDisplayString()
        {
            if (m_Bindings.Count == 0) return "";
            return DisplayName(m_Bindings[0].effectivePath);
        }

        // --- Binding setup (host-facing, as the editor or a rebinding UI would do) ---

        public void AddBinding(string path) => m_Bindings.Add(new InputBinding(path));

        public void ApplyBindingOverride(string newPath) => ApplyBindingOverride(0, newPath);

        public void ApplyBindingOverride(int bindingIndex, string newPath)
        {
            var b = m_Bindings[bindingIndex];
            b.overridePath = newPath;
            m_Bindings[bindingIndex] = b;
        }

        public void RemoveAllBindingOverrides()
        {
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                var b = m_Bindings[i];
                b.overridePath = null;
                m_Bindings[i] = b;
            }
        }

        // --- Firing (host-facing) ---

        /// <summary>Presses a button action (value 1). False when the action is disabled (the input is then ignored, as the engine does).</summary>
        public bool Press() => SetValue(1f);

        /// <summary>Releases the action (value back to zero).</summary>
        public bool Release() => SetValue(null);

        /// <summary>
        /// Sets the action's value (a float, bool, Vector2...; null or zero means not actuated) and raises the callbacks the
        /// engine would: started and performed when it becomes actuated, performed when an actuated value changes, canceled
        /// when it returns to zero (a pass-through action raises performed on every change). Marks it pressed/released this frame.
        /// </summary>
        public bool SetValue(object newValue)
        {
            if (!enabled) return false;
            bool now = IsActuated(newValue);
            bool was = actuated;
            value = now ? newValue : null;
            actuated = now;
            if (now && !was) pressedThisFrame = true;
            if (!now && was) releasedThisFrame = true;
            if (type == InputActionType.PassThrough)
            {
                Raise(InputActionPhase.Performed);
                phase = InputActionPhase.Waiting;
            }
            else if (now && !was)
            {
                Raise(InputActionPhase.Started);
                Raise(InputActionPhase.Performed);
            }
            else if (now)
            {
                if (type == InputActionType.Value) Raise(InputActionPhase.Performed);
            }
            else if (was)
            {
                Raise(InputActionPhase.Canceled);
                phase = InputActionPhase.Waiting;
            }
            return true;
        }

        internal void ClearFrameFlags()
        {
            pressedThisFrame = false;
            releasedThisFrame = false;
        }

        internal object RawValue => value;

        private void Raise(InputActionPhase p)
        {
            phase = p;
            var ctx = new CallbackContext(this, p);
            Action<CallbackContext> handler = p == InputActionPhase.Started ? started : p == InputActionPhase.Performed ? performed : canceled;
            Invoke(handler, ctx);
            actionMap?.asset?.Notify(ctx);
        }

        private static void Invoke(Action<CallbackContext> handler, CallbackContext ctx)
        {
            if (handler == null) return;
            foreach (Action<CallbackContext> h in handler.GetInvocationList())
            {
                try
                {
                    h(ctx);
                }
                catch (Exception e)
                {
                    StandIn.Errors.Add(e);
                    Debug.LogException(e);
                }
            }
        }

        private static bool IsActuated(object v)
        {
            switch (v)
            {
                case null: return false;
                case bool b: return b;
                case float f: return Math.Abs(f) > 0f;
                case double d: return Math.Abs(d) > 0.0;
                case int i: return i != 0;
                case Vector2 v2: return v2.sqrMagnitude > 0f;
                case Vector3 v3: return v3.sqrMagnitude > 0f;
                default: return true;
            }
        }

        /// <summary>
        /// Values of another type are converted where they can be and otherwise give default,
        /// unlike the Input System, where ReadValue throws InvalidOperationException when the
        /// requested type does not match the control's value type.
        /// </summary>
        internal static TValue Convert<TValue>(object v) where TValue : struct
        {
            if (v is TValue t) return t;
            if (v == null) return default;
            object result = null;
            if (typeof(TValue) == typeof(float))
            {
                if (v is bool b) result = b ? 1f : 0f;
                else if (v is IConvertible) result = System.Convert.ToSingle(v);
                else if (v is Vector2 v2) result = v2.magnitude;
            }
            else if (typeof(TValue) == typeof(bool)) result = IsActuated(v);
            else if (typeof(TValue) == typeof(Vector2) && v is Vector3 v3) result = new Vector2(v3.x, v3.y);
            return result is TValue r ? r : default;
        }

        private static string DisplayName(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            string control = path.Substring(path.LastIndexOf('/') + 1);
            switch (control)
            {
                case "leftButton": return "LMB";
                case "rightButton": return "RMB";
                case "middleButton": return "MMB";
            }
            var sb = new StringBuilder();
            for (int i = 0; i < control.Length; i++)
            {
                char c = control[i];
                if (i == 0) sb.Append(char.ToUpperInvariant(c));
                else if (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(control[i - 1]))) sb.Append(' ').Append(c);
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        /// <summary>What a callback is told: the action and the phase that raised it.</summary>
        public struct CallbackContext
        {
            private readonly InputActionPhase m_Phase;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                m_Phase = phase;
            }

            public InputAction action { get; }
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => action != null ? action.ReadValue<TValue>() : default;

            public bool ReadValueAsButton() => action != null && action.IsPressed();
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name ?? "";
        }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public bool enabled => m_Actions.Count > 0 && m_Actions.All(a => a.enabled);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Matches action names only, ignoring case; the Input System also accepts an action's
            // ID here, which actions in this stub do not have.
            var a = m_Actions.FirstOrDefault(x => string.Equals(x.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (a == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return a;
        }

        /// <summary>Adds a new action to this map (host-facing setup, as the editor would do).</summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var a = new InputAction(name, type, binding) { actionMap = this };
            m_Actions.Add(a);
            return a;
        }

        public void Enable()
        {
            foreach (var a in m_Actions) a.Enable();
        }

        public void Disable()
        {
            foreach (var a in m_Actions) a.Disable();
        }

        public void RemoveAllBindingOverrides()
        {
            foreach (var a in m_Actions) a.RemoveAllBindingOverrides();
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> m_Maps = new List<InputActionMap>();
        private readonly List<PlayerInput> listeners = new List<PlayerInput>();

        public IReadOnlyList<InputActionMap> actionMaps => m_Maps;

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        /// <summary>Finds an action by name, or by "Map/Action".</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            if (actionNameOrId != null)
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash >= 0)
                    found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                else
                    foreach (var m in m_Maps)
                        if ((found = m.FindAction(actionNameOrId)) != null) break;
            }
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
            return found;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var m = m_Maps.FirstOrDefault(x => string.Equals(x.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (m == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'");
            return m;
        }

        /// <summary>Adds a new action map (host-facing setup, as the editor would do).</summary>
        public InputActionMap AddActionMap(string name)
        {
            var m = new InputActionMap(name) { asset = this };
            m_Maps.Add(m);
            return m;
        }

        public void Enable()
        {
            foreach (var m in m_Maps) m.Enable();
        }

        public void Disable()
        {
            foreach (var m in m_Maps) m.Disable();
        }

        /// <summary>The PlayerInput that first used this asset; another PlayerInput gets its own copy (as the engine does).</summary>
        internal PlayerInput owner;

        internal InputActionAsset Duplicate()
        {
            var copy = CreateInstance<InputActionAsset>();
            copy.name = name;
            foreach (var m in m_Maps)
            {
                var cm = copy.AddActionMap(m.name);
                foreach (var a in m.actions)
                {
                    var ca = cm.AddAction(a.name, a.type);
                    for (int i = 0; i < a.bindings.Count; i++)
                    {
                        ca.AddBinding(a.bindings[i].path);
                        if (!string.IsNullOrEmpty(a.bindings[i].overridePath)) ca.ApplyBindingOverride(i, a.bindings[i].overridePath);
                    }
                }
            }
            return copy;
        }

        internal void AddListener(PlayerInput p)
        {
            if (!listeners.Contains(p)) listeners.Add(p);
        }

        internal void RemoveListener(PlayerInput p) => listeners.Remove(p);

        internal void Notify(InputAction.CallbackContext ctx)
        {
            foreach (var p in listeners.ToArray()) p.Dispatch(ctx);
        }
    }

    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputAction action => m_Action;

        public void Set(InputAction action)
        {
            m_Action = action;
            name = action != null ? action.ToString() : "";
        }

        public static InputActionReference Create(InputAction action)
        {
            var r = CreateInstance<InputActionReference>();
            r.Set(action);
            return r;
        }
    }

    /// <summary>
    /// Pairs devices with an action asset and, while its input is active, passes every action callback to the components on
    /// its GameObject that have a method named "On" + the action's name (letters and digits only) taking a CallbackContext,
    /// the way the inspector's action events would be wired. Raises onControlsChanged when enabled and when devices change.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        private InputActionAsset m_Actions;
        /// <summary>
        /// Starts paired with a keyboard and a mouse, whatever the asset's control schemes say; the
        /// Input System's PlayerInput pairs devices by matching them against the schemes defined in
        /// its actions asset.
        /// </summary>
        private readonly List<InputDevice> m_Devices = new List<InputDevice> { new Keyboard(), new Mouse() };
        private bool active;

        public event Action<PlayerInput> onControlsChanged;
        public event Action<InputAction.CallbackContext> onActionTriggered;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (ReferenceEquals(m_Actions, value)) return;
                bool wasActive = active;
                if (wasActive) DeactivateInput();
                m_Actions = value;
                if (wasActive && value != null) ActivateInput();
            }
        }

        public IReadOnlyList<InputDevice> devices => m_Devices;

        /// <summary>
        /// Chosen from the first paired device alone, with two fixed scheme names; the Input System
        /// takes the scheme and its name from the control schemes defined in the asset.
        /// </summary>
        public string currentControlScheme =>
            m_Devices.Count == 0 ? null : m_Devices[0] is Keyboard || m_Devices[0] is Mouse ? "Keyboard&Mouse" : "Gamepad";

        public bool inputIsActive => active;

        public void ActivateInput()
        {
            if (m_Actions is null) return;
            var owner = m_Actions.owner;
            if (owner is null || owner.destroyed) m_Actions.owner = this;
            else if (!ReferenceEquals(owner, this))
            {
                m_Actions = m_Actions.Duplicate();
                m_Actions.owner = this;
            }
            // Enables every map of the asset, unlike the Input System's PlayerInput, which enables
            // only its current action map, the default one unless another is switched to.
            m_Actions.Enable();
            m_Actions.AddListener(this);
            active = true;
        }

        public void DeactivateInput()
        {
            active = false;
            if (m_Actions is null) return;
            m_Actions.RemoveListener(this);
            m_Actions.Disable();
        }

        /// <summary>Host-facing: pairs these devices instead (the first decides the control scheme) and raises onControlsChanged.</summary>
        public void SetDevices(params InputDevice[] devices)
        {
            m_Devices.Clear();
            if (devices != null) m_Devices.AddRange(devices.Where(d => d != null));
            RaiseControlsChanged();
        }

        private void OnEnable()
        {
            ActivateInput();
            RaiseControlsChanged();
        }

        private void OnDisable() => DeactivateInput();

        private void RaiseControlsChanged()
        {
            if (onControlsChanged == null) return;
            foreach (Action<PlayerInput> h in onControlsChanged.GetInvocationList())
            {
                try
                {
                    h(this);
                }
                catch (Exception e)
                {
                    StandIn.Errors.Add(e);
                    Debug.LogException(e);
                }
            }
        }

        internal void Dispatch(InputAction.CallbackContext ctx)
        {
            if (!active || destroyed || !isActiveAndEnabled) return;
            onActionTriggered?.Invoke(ctx);
            // Looks for "On" plus the action's name taking a CallbackContext and calls it for
            // every phase; the Input System's PlayerInput, when it sends messages, passes an
            // InputValue to such methods instead.
            string method = "On" + new string(ctx.action.name.Where(char.IsLetterOrDigit).ToArray());
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                if (c == null || !c.isActiveAndEnabled) continue;
                var m = FindHandler(c.GetType(), method);
                if (m == null) continue;
                try
                {
                    m.Invoke(c, new object[] { ctx });
                }
                catch (TargetInvocationException e)
                {
                    StandIn.Errors.Add(e.InnerException);
                    Debug.LogException(e.InnerException);
                }
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> handlers = new Dictionary<(Type, string), MethodInfo>();

        private static MethodInfo FindHandler(Type type, string name)
        {
            if (handlers.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(InputAction.CallbackContext) }, null);
            handlers[(type, name)] = m;
            return m;
        }
    }
}
