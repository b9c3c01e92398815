/*
 * Checks the client parts outside the lobby and combat: mobile-number registration in the wallet
 * menu, the QR image fetched over the web, the presence activity, world objects and the interact
 * prompt, the instance portal, and several mesh and model components. The session tests log in
 * through the login screen and drive the client with run commands and frames. The component tests
 * build small object trees from a layout string inside a scene load, so fields are set before the
 * components wake. They then call a method or run a frame and inspect the result.
 */
extern alias server;
using System.Linq;
using System.Text.RegularExpressions;
using server::GameServerStandIn;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using Xunit;

/// <summary>The register-mobile-number menu, the QR screen, Discord presence and the world utilities, from the start.</summary>
[Collection("port 3194")]
public class OtherTests : SessionTest
{
    private void OpenWallet()
    {
        Login();
        // Pause opens the escape menu, whose wallet button shows the registration menu.
        Run("action Pause");
        Run("click ButtonWallet_EscapeMenu");
        // One more frame lets the click take effect before callers look up the menu's objects.
        GameHost.Frames(1);
    }

    /// <summary>Logs in and has the server send the player's health (message 45), as it does on entering the world.</summary>
    private void LoginAlive()
    {
        Login();
        Server.Send(MessageID.MainPlayerUpdate, 0f, 0f, (byte)0, 0, 100, "idle", 0, 0);
        // Waits until the player counts as alive, so world and weapon checks do not start before
        // the update is applied.
        FramesUntil(() => Player.Instance.IsAlive());
    }

    [Fact]
    public void RegisterSendsTheChosenCountryCodeWithTheNumberAndClosesAfterTwoSeconds()
    {
        OpenWallet();
        var dropdown = Find("RegisterMobile_CountryDropdown").GetComponent<TMP_Dropdown>();
        // Countries are listed in this order, so dropdown index 3 is the fourth, Ireland.
        Assert.Equal(new[] { "Afghanistan", "United Kingdom", "United States", "Ireland" }, dropdown.options.Select(o => o.text));
        // Player updates stay off while the menu is open and come back on once it closes, as
        // checked at the end.
        Assert.False(Player.Instance.updatePlayer);

        // The chosen country's dialling code is prefixed to the typed number: 871234567 is sent as
        // +353871234567.
        Run("set RegisterMobile_CountryDropdown 3");
        Run("type RegisterMobile_InputField 871234567");
        Run("click RegisterMobile_SubmitButton");

        Assert.Equal("/register +353871234567", Received("ChatMessage")["text"]);
        Assert.Equal("Message Sent.", Text("RegisterMobile_SubmitText"));
        Run("frames 100");
        Assert.True(Find("RegisterMobileNumberMenu").activeSelf);
        // The menu is still up after 100 frames and closes within the next 60. Each polled frame
        // takes real time, so this brackets the two-second close.
        FramesUntil(() => !Find("RegisterMobileNumberMenu").activeSelf, 60);
        Assert.True(Player.Instance.updatePlayer);
    }

    [Fact]
    public void RegisterOpensWithTheNumberShownAndTheToggleHidesItAndAnEmptyNumberSendsTheDefaultCode()
    {
        OpenWallet();
        var field = Find("RegisterMobile_InputField").GetComponent<TMP_InputField>();
        Assert.Equal(TMP_InputField.ContentType.Standard, field.contentType);
        Run("click RegisterMobile_ToggleVisibility");
        // The toggle switches the field from plain to password entry and swaps the icon sprite to
        // match.
        Assert.Equal(TMP_InputField.ContentType.Password, field.contentType);
        Assert.Equal("numberHidden", Find("RegisterMobile_ToggleVisibility").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Run("click RegisterMobile_SubmitButton");
        // An empty number sends only the code of the first country in the list, the default
        // selection.
        Assert.Equal("/register +93", Received("ChatMessage")["text"]);
    }

    [Fact]
    public void QrScreenShowsTheSvgServedForTheLoggedInPlayerAndTheStartUpRequestLeavesNone()
    {
        var image = Find("QRCode").GetComponent<SVGImage>();
        // Before login, exactly one QR request has been answered, and its path carries no player
        // name.
        FramesUntil(() => Server.WebAnswers.Count == 1);
        Assert.Equal("/qr/gameshare/telegram/", Server.WebAnswers[0].Path);
        GameHost.Frames(5, true);
        // The answer to the nameless request leaves the image without a sprite, even after a few
        // real-time frames.
        Assert.Null(image.sprite);

        OpenWallet();
        FramesUntil(() => image.sprite != null);
        // The latest answer is the one requested after login; its path ends with the user name.
        var (path, page) = Server.WebAnswers.Last();
        Assert.Equal("/qr/gameshare/telegram/alice", path);
        // The served page's viewBox width and height are parsed, and the sprite's rect must be
        // that size.
        var viewBox = Regex.Match(page, "<svg[^>]* viewBox=\"0 0 (\\d+) (\\d+)\"");
        Assert.Equal(new Vector2(int.Parse(viewBox.Groups[1].Value), int.Parse(viewBox.Groups[2].Value)), image.sprite.rect.size);
    }

    [Fact]
    public void DiscordPresenceShowsTheGameDetails()
    {
        var activity = Discord.ActivityManager.LastActivity.Value;
        Assert.Equal("Collecting $PRIRALIX", activity.Details);
        Assert.Equal("siege", activity.Assets.LargeImage);
        // A start timestamp above 0 shows that the activity was given an elapsed-time start.
        Assert.True(activity.Timestamps.Start > 0);
    }

    [Fact]
    public void WorldHidesFarObjectsAndTheInteractPromptSendsObjectClick()
    {
        LoginAlive();
        // The interact prompt appearing shows that the world's start-up checks have run, so the
        // object states below are settled.
        FramesUntil(() => Text("ObjectInteractMessage").Contains("re-stock ammo"));
        Assert.False(Find("FarRock").activeSelf);
        Assert.True(Find("FarTower").activeSelf);
        Assert.True(Find("NearTree").activeSelf);
        Assert.False(Find("CellTree").activeSelf);
        Assert.False(Find("WorldBoundryBlocker").GetComponent<MeshRenderer>().enabled);
        // The tree's state is compared against the local clock, so the assertion holds on any day.
        Assert.Equal(System.DateTime.Now.Month == 12 && System.DateTime.Now.Day == 25, Find("ChristmasTree").activeSelf);

        Run("action Interact");
        var click = Received("ObjectClick");
        // Interact sends an ObjectClick whose first field names the object in front of the player.
        Assert.Equal("AmmoBox", click.Fields[0]);
    }

    [Fact]
    public void PortalTeleportsOnlyForItsInstanceTypes()
    {
        LoginAlive();
        Server.Send(MessageID.OpenInterface, new LongString("InstanceFinderCanvas"), 1);
        FramesUntil(() => Find("InstanceFinderCanvas").activeSelf);
        // Solo button 3 selects a type the portal does not serve, so the portal stays hidden;
        // button 2 selects one it does.
        Run("click Join_Room_Solo_Button_3");
        Assert.False(Find("PortalInstance").activeSelf);
        Run("click Join_Room_Solo_Button_2");
        Assert.True(Find("PortalInstance").activeSelf);
        Server.Send(MessageID.OpenInterface, new LongString("InstanceFinderCanvas"), 0);
        FramesUntil(() => !Find("InstanceFinderCanvas").activeSelf);
        Run("action Pause"); // the escape menu opened and closed gives the controls back
        Run("action Pause");

        Run("action Move 0,1");
        // Walking forward carries the player into the portal, which moves it to about (50, 25,
        // 50). The wait ends once x passes 40, within 300 frames.
        FramesUntil(() => Player.Instance.transform.position.x > 40, 300);
        Assert.True(Vector3.Distance(new Vector3(50, 25, 50), Player.Instance.transform.position) < 1);
    }

    /// <summary>Builds a small layout as a scene (fields set, then Awake), the way the utilities would sit in one.</summary>
    private static GameObject Build(string layout)
    {
        GameObject root = null;
        StandIn.LoadScene(() =>
        {
            // The layout can yield several top-level objects; only the first is returned.
            root = SceneText.Build(layout)[0];
            SceneText.ApplyFields();
        });
        return root;
    }

    /// <summary>
    /// A single triangle: three vertices and one index triple, enough to count vertices after
    /// combining.
    /// </summary>
    private static Mesh Triangle() => new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };

    [Fact]
    public void MeshCombinerStartJoinsTheChildMeshesOnStart()
    {
        // Each line is an object, and indentation makes children. The words after a name add
        // components, braces set fields, and @ refers to another object in the same layout.
        var root = Build("Combined MeshFilter MeshCombiner MeshCombinerStart{meshCombiner=@Combined}\n  PartA MeshFilter MeshRenderer Transform{position=5,0,0}\n  PartB MeshFilter MeshRenderer");
        foreach (var part in root.GetComponentsInChildren<MeshRenderer>()) part.GetComponent<MeshFilter>().sharedMesh = Triangle();
        // One frame runs Start, which does the combining.
        StandIn.Frame();

        var combined = root.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(6, combined.vertexCount);
        // Two triangles give 6 vertices. PartA's vertex (1,0,0) is moved by its position (5,0,0)
        // to (6,0,0), so the parts keep their placement in the combined mesh.
        Assert.Contains(new Vector3(6, 0, 0), combined.vertices);
        // The source renderers are disabled, so only the combined mesh draws.
        Assert.False(root.transform.Find("PartA").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void RemovingABoneHandsItsChildrenAndWeightsToItsParent()
    {
        var root = Build("Body SkinnedMeshRenderer RenameBones{boneToRemove=@Arm}\n  Hips\n    Arm\n      Hand");
        var skin = root.GetComponent<SkinnedMeshRenderer>();
        Transform hips = root.transform.Find("Hips"), arm = hips.Find("Arm"), hand = arm.Find("Hand");
        skin.bones = new[] { hips, arm, hand };
        skin.sharedMesh = new Mesh { boneWeights = new[] { new BoneWeight { boneIndex0 = 1, boneIndex1 = 2, weight0 = 1 } } };

        // RemoveBone is a private instance method, so it is invoked through reflection.
        typeof(RenameBones).GetMethod("RemoveBone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(root.GetComponent<RenameBones>(), null);

        // The removed bone's slot now points to its parent, so bone indices elsewhere keep their
        // meaning.
        Assert.Equal(new[] { hips, hips, hand }, skin.bones);
        Assert.Equal(hips, hand.parent);
        Assert.Equal(0, skin.sharedMesh.boneWeights[0].boneIndex0);
        // Weights on Arm (index 1) move to Hips (index 0), while those on Hand (index 2) are
        // unchanged.
        Assert.Equal(2, skin.sharedMesh.boneWeights[0].boneIndex1);
        Assert.Null(hips.Find("Arm"));
    }

    [Fact]
    public void ModelLoadGroupsRenderersByTheirMaterialsAndMeshClonerCopiesThePreset()
    {
        var root = Build("Model ModelLoad\n  Wall MeshRenderer\n  Roof MeshRenderer\n  Door MeshRenderer");
        Material brick = new Material { name = "brick" }, tile = new Material { name = "tile" };
        root.GetComponent<Util.Mesh.ModelLoad>().indexation = new System.Collections.Generic.List<Material> { brick, tile };
        root.transform.Find("Wall").GetComponent<MeshRenderer>().sharedMaterials = new[] { brick };
        root.transform.Find("Roof").GetComponent<MeshRenderer>().sharedMaterials = new[] { tile, brick };
        root.transform.Find("Door").GetComponent<MeshRenderer>().sharedMaterials = new[] { brick };
        root.GetComponent<Util.Mesh.ModelLoad>().SortInsideObjectsByMaterials();
        // Children are grouped under objects named Mat: plus the indices of their materials in
        // indexation. Wall and Door, both brick (0), share Mat: 0, and Roof's tile and brick give
        // Mat: 0 1 in ascending order, not 1 0.
        Assert.Equal(new[] { "Mat: 0", "Mat: 0 1" }, Enumerable.Range(0, root.transform.childCount).Select(i => root.transform.GetChild(i).name));
        Assert.Equal(2, root.transform.Find("Mat: 0").childCount);

        var cloner = Build("Cloner MeshCloner{preset=@Tree;GameObjects=[@Spot]}\n  Tree\n  Spot Transform{position=3,0,4}").GetComponent<MeshCloner>();
        // Clone places a copy of the preset at each listed object's position; Spot at (3,0,4)
        // yields a root Tree(Clone) there.
        cloner.Clone();
        Assert.Contains(StandIn.Roots(), g => g.name == "Tree(Clone)" && g.transform.position == new Vector3(3, 0, 4));
    }

    [Fact]
    public void NpcDeadCallKillsTheNpcsInTurnAndUpdateMeshDissolvesThem()
    {
        // The $ entry names a Resources path for the dissolve material preset.
        var npc = Build("Zombie NPC NpcDeadCall\n  Body SkinnedMeshRenderer Animator BoxCollider UpdateMesh{Npc=@Zombie;skinnedMesh=@Body;skinnedMeshAnimator=@Body;effect=@Soul;colliders=[@Body];instancePreset=$Materials/Dissolve}\n  Soul - VisualEffect");
        Transform body = npc.transform.Find("Body"), soul = npc.transform.Find("Soul");
        body.GetComponent<SkinnedMeshRenderer>().sharedMesh = Triangle();
        // One frame runs the components' Start before the death call.
        StandIn.Frame();
        npc.GetComponent<NpcDeadCall>().Call();

        // After 100 frames the collider is off and the animator is in state D. The effect holds
        // the body's 3-vertex mesh, and the renderer uses its own material instance rather than
        // the preset.
        StandIn.Frames(100);
        Assert.False(body.GetComponent<BoxCollider>().enabled);
        Assert.True(body.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("D"));
        Assert.Equal(3, soul.GetComponent<UnityEngine.VFX.VisualEffect>().GetMesh("Mesh").vertexCount);
        Assert.NotSame(Resources.Load<Material>("Materials/Dissolve"), body.GetComponent<SkinnedMeshRenderer>().material);
    }

    [Fact]
    public void RSDatLoaderReadsAModelInThousandths()
    {
        int[] ints = { 9, 3, 0, 0, 3, 0, 0, 0, 1000, 0, 0, 0, 1500, 0, 0, 1, 2, 1000, 500, 0 };
        // Each int is written as four bytes, most significant first; for example, 1000 becomes 0,
        // 0, 3, 232.
        var bytes = ints.SelectMany(i => new[] { (byte)(i >> 24), (byte)(i >> 16), (byte)(i >> 8), (byte)i }).ToArray();
        var loader = typeof(Client).Assembly.GetType("RSDatLoader"); // internal: nothing in the game calls it yet
        var mesh = (Mesh)loader.GetMethod("loadModel").Invoke(System.Activator.CreateInstance(loader), new object[] { new Packet(bytes) });
        // Coordinates and colours are stored in thousandths: 1000 reads as 1, 1500 as 1.5, and 500
        // as 0.5.
        Assert.Equal(new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1.5f, 0) }, mesh.vertices);
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        Assert.Equal(new Color(1, 0.5f, 0), mesh.colors[0]);
    }
}
