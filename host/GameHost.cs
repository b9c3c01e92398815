// The start: the engine's part at start-up. It builds the prefabs and the scene from the layouts in Scene/ (a layout
// under Scene/Prefabs/... is registered for Resources.Load under its path), then runs frames and acts as the user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class GameHost
{
    public static string SceneFolder => Path.Combine(AppContext.BaseDirectory, "Scene");

    private static bool assetsBuilt;

    /// <summary>The setting that points the login button at this machine (the code's default address is elsewhere).</summary>
    public static string ServerAddress = Environment.GetEnvironmentVariable("GAME_SERVER_IP") ?? "127.0.0.1";

    /// <summary>Builds the prefabs once a process, then the scene; Awake and OnEnable run, Start runs on the first frame.</summary>
    public static void Start()
    {
        StandIn.Reset();
        UIManager.defaultIP = ServerAddress;
        // Web requests (the QR screen's SVG) go to this machine, never to the addresses written in the code.
        UnityEngine.Networking.UnityWebRequest.RedirectHost ??= Environment.GetEnvironmentVariable("STANDIN_WEB_BASE") ?? "http://127.0.0.1:8080";
        if (!assetsBuilt)
        {
            StandIn.BuildAssets(() =>
            {
                RegisterInputAssets();
                foreach (var file in Directory.GetFiles(SceneFolder, "*.txt", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "scene.txt" && !Path.GetRelativePath(SceneFolder, f).StartsWith("Parts")))
                {
                    string path = Path.GetRelativePath(SceneFolder, file).Replace('\\', '/');
                    Resources.Register(path.Substring(0, path.Length - 4), SceneText.Build(File.ReadAllText(file))[0]);
                }
                SceneText.ApplyFields();
                return 0;
            });
            assetsBuilt = true;
        }
        StandIn.LoadScene(() =>
        {
            SceneText.Build(File.ReadAllText(Path.Combine(SceneFolder, "scene.txt")));
            SceneText.ApplyFields();
        });
    }

    /// <summary>The Input System asset with the actions the code looks up and handles, and the input data assets.</summary>
    private static void RegisterInputAssets()
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        foreach (var name in new[] { "Look", "Move", "WeaponSway" }) map.AddAction(name, InputActionType.Value);
        foreach (var (name, key) in new[] { ("Fire", "<Mouse>/leftButton"), ("HoldAim", "<Mouse>/rightButton"), ("PressAim", "<Mouse>/rightButton"),
                     ("Jump", "<Keyboard>/space"), ("Sprint", "<Keyboard>/leftShift"), ("Reload", "<Keyboard>/r"), ("Interact", "<Keyboard>/e"),
                     ("Ping", "<Mouse>/middleButton"), ("Chat", "<Keyboard>/enter"), ("Inventory", "<Keyboard>/tab"), ("Pause", "<Keyboard>/escape"),
                     ("DrinkPotion", "<Keyboard>/q"), ("EquipGrenade", "<Keyboard>/g"), ("SwapWeapon", "<Keyboard>/x"), ("PushToTalk", "<Keyboard>/v"),
                     ("VoiceChatMenu", "<Keyboard>/b"), ("UISubmit", "<Keyboard>/enter"), ("UICancel", "<Keyboard>/escape"), ("UIDropItem", "<Keyboard>/delete") })
            map.AddAction(name, InputActionType.Button, key);
        Resources.Register("Input/PlayerControls", asset);
        foreach (var action in map.actions) Resources.Register("Input/Actions/" + action.name, InputActionReference.Create(action));
        foreach (var mixer in new[] { "Music", "Voice", "SFX" }) Resources.Register("Audio/" + mixer, new UnityEngine.Audio.AudioMixer { name = mixer });
        Resources.Register("Input/CameraInputData", ScriptableObject.CreateInstance<CameraInputData>());
        Resources.Register("Input/MovementInputData", ScriptableObject.CreateInstance<MovementInputData>());
    }

    /// <summary>Runs frames of 1/60 s; with realTime each also takes that long, so the socket's data can arrive.</summary>
    public static void Frames(int count, bool realTime = false)
    {
        for (int i = 0; i < count; i++)
        {
            StandIn.Frame();
            if (realTime) System.Threading.Thread.Sleep(16);
        }
    }

    /// <summary>A scene object by name, inactive ones included; or an active one by a path (e.g. BuyList/ExchangeElement(Clone)).</summary>
    public static GameObject Find(string name) =>
        (name.Contains('/') ? GameObject.Find(name) : StandIn.Roots().Select(r => SceneText.Find(r.transform, name)).FirstOrDefault(g => g != null))
        ?? throw new ArgumentException("No object named " + name);

    public static InputAction Action(string name) =>
        Player.Instance.GetComponent<PlayerInput>().actions.FindAction(name) ?? throw new ArgumentException("No action " + name);

    /// <summary>Carries out one typed command; returns what it prints.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg(int i) => words.Length > i ? words[i] : throw new ArgumentException("usage: see help");
        switch (words[0])
        {
            case "type":
                UIEvents.Type(Find(arg(1)), words.Length > 2 ? words[2] : "");
                break;
            case "click":
                UIEvents.Click(Find(arg(1)));
                break;
            case "shiftclick":
                Input.PressKey(KeyCode.LeftShift);
                UIEvents.Click(Find(arg(1)));
                Frames(1);
                Input.ReleaseKey(KeyCode.LeftShift);
                break;
            case "hover":
                UIEvents.Hover(Find(arg(1)));
                break;
            case "unhover":
                UIEvents.Unhover(Find(arg(1)));
                break;
            case "drag":
                UIEvents.Drag(Find(arg(1)), words.Length > 2 && words[2] != "none" ? Find(words[2]) : null);
                break;
            case "key":
                var keys = arg(1).Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToList();
                keys.ForEach(Input.PressKey);
                Frames(1);
                keys.ForEach(Input.ReleaseKey);
                break;
            case "hold":
                Input.PressKey(Enum.Parse<KeyCode>(arg(1), true));
                break;
            case "release":
                Input.ReleaseKey(Enum.Parse<KeyCode>(arg(1), true));
                break;
            case "axis": // a mouse move for one frame: axis Mouse X 5, axis Mouse ScrollWheel 0.1
                string axis = arg(1) + " " + arg(2);
                int cut = axis.LastIndexOf(' ');
                string axisName = axis.Substring(0, cut);
                Input.SetAxis(axisName, float.Parse(axis.Substring(cut + 1), CultureInfo.InvariantCulture));
                Frames(1);
                Input.SetAxis(axisName, 0f);
                break;
            case "action":
                var action = Action(arg(1));
                if (words.Length > 2 && words[2] == "up") action.Release();
                else if (words.Length > 2 && words[2] != "down") action.SetValue(ParseValue(words[2]));
                else action.Press();
                Frames(1);
                if (words.Length <= 2) action.Release();
                break;
            case "set":
                if (!UIEvents.SetValue(Find(arg(1)), float.Parse(arg(2), CultureInfo.InvariantCulture))) return arg(1) + " can't be set now";
                break;
            case "device":
                var input = Player.Instance.GetComponent<PlayerInput>();
                input.SetDevices(arg(1) == "Keyboard" ? new Keyboard() : (InputDevice)new Gamepad(arg(1)));
                Player.Instance.GetInputHandler().OnDeviceChanged(input); // the prefab's Controls Changed event
                break;
            case "event": // what an animation clip's event does: calls the named method on the object's components
                foreach (var mb in Find(arg(1)).GetComponents<MonoBehaviour>())
                    mb.GetType().GetMethod(arg(2), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(mb, null);
                break;
            case "target": // a box collider of 1 unit at x,y,z (with a tag if given), for a ray to hit
                var target = new GameObject("Target") { tag = words.Length > 2 ? words[2] : "Untagged" };
                target.transform.position = (Vector3)ParseValue(arg(1));
                target.AddComponent<BoxCollider>();
                break;
            case "frames":
                Frames(int.Parse(arg(1)), true);
                break;
            case "show":
                return Show(Find(arg(1)));
            case "help":
                return "type <field> <text> | click <name> | shiftclick <name> | hover <name> | unhover <name> | drag <from> <to|none> | " +
                       "key <KeyCode>[+KeyCode] | hold <KeyCode> | release <KeyCode> | action <Name> [value | x,y | down | up] | axis <Mouse X|Mouse Y|Mouse ScrollWheel> <value> | set <name> <value> | device <Keyboard|gamepad name> | event <name> <Method> | target <x,y,z> [tag] | frames <n> | show <name> | quit";
            default:
                return "unknown command: " + words[0] + " (help lists them)";
        }
        return "";
    }

    private static object ParseValue(string text)
    {
        var parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        return parts.Length == 3 ? new Vector3(parts[0], parts[1], parts[2]) : parts.Length == 2 ? (object)new Vector2(parts[0], parts[1]) : parts[0];
    }

    /// <summary>What a named object shows: its position, its tree with active flags, the selection, texts, images and their fill, toggles, sliders, sounds and renderers turned off.</summary>
    public static string Show(GameObject go)
    {
        var text = new StringBuilder();
        Show(go.transform, 0, text);
        return text.ToString();
    }

    private static void Show(Transform t, int depth, StringBuilder text)
    {
        var go = t.gameObject;
        var parts = new List<string> { new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)") + (EventSystem.current?.currentSelectedGameObject == go ? " (selected)" : "") + (depth == 0 ? " at " + t.position : "") };
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case TMP_InputField f: parts.Add($"input=\"{f.text}\""); break;
                case TMP_Text x: parts.Add($"text=\"{x.text}\""); break;
                case Text x: parts.Add($"text=\"{x.text}\""); break;
                case Image i:
                    if (i.sprite != null) parts.Add($"sprite={i.sprite.name}");
                    if (i.fillAmount < 1f) parts.Add($"fill={i.fillAmount:0.00}");
                    break;
                case Unity.VectorGraphics.SVGImage v when v.sprite != null: parts.Add($"sprite={v.sprite.name} {v.sprite.rect.width}x{v.sprite.rect.height}"); break;
                case Toggle x: parts.Add($"isOn={x.isOn}"); break;
                case Slider x: parts.Add($"value={x.value}"); break;
                case TMP_Dropdown x: parts.Add($"value={x.value}"); break;
                case AudioSource a when (a.lastPlayedClip ?? a.clip) != null: parts.Add($"clip={(a.lastPlayedClip ?? a.clip).name}{(a.isPlaying ? " playing" : "")}"); break;
                case Renderer r when !r.enabled: parts.Add("(not rendered)"); break;
            }
        }
        text.AppendLine(string.Join(" ", parts));
        foreach (Transform child in t) Show(child, depth + 1, text);
    }
}
