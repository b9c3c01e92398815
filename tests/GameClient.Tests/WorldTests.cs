/*
 * Plays the world messages a logged-in client receives, one or several per frame, and checks their
 * effect on NPCs, other players, the local player, effects, sound, lighting and server-driven
 * interface. It also checks how a frame split over socket reads is joined, and what the client
 * sends back when an NPC attacks or its projectile hits. The helpers build single messages (M),
 * long strings (L) and multi-message frames. Most waits use FramesUntil, and fixed frame counts
 * assume 60 frames a second. Id -1 addresses the local player.
 */
extern alias server;
using System.Linq;
using server::GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The world messages (NPCs, other players, effects, server-driven UI) as the stand-in server sends them.</summary>
[Collection("port 3194")]
public class WorldTests : SessionTest
{
    private static byte[] M(int id, params object[] fields) => GameServer.Message(id, fields);

    private static LongString L(string text) => new LongString(text);

    /// <summary>
    /// All the given messages go out in one frame, so the client handles them together, in order.
    /// </summary>
    private void SendFrame(params byte[][] messages) => Server.SendFrame(messages);

    /// <summary>Message 48 for bob (or, with id -1, the local player) at x, z on the ground.</summary>
    private static byte[] RemotePlayer(int id, float x, float z) =>
        M(MessageID.UpdateRemotePlayer, id, x, 25f, z, 0f, 0f, 100, "bob", 100f, 80f, 1f, (byte)0, "", "null");

    [Fact]
    public void NpcIsSpawnedMovedHitFiresDiesAndIsRemoved()
    {
        Login();
        // NPC 5 is created by its first NPCUpdate and plays a zombie moan once spawned.
        Server.Send(MessageID.NPCUpdate, (short)5, 0, (byte)1, 10f, 20f, (byte)5, 90f, 1f);
        FramesUntil(() => NPCManager.Instance.GetNPC(5) != null);
        var npc = NPCManager.Instance.GetNPC(5);
        FramesUntil(() => npc.GetComponent<AudioSource>().lastPlayedClip != null);
        Assert.StartsWith("zombieMoan", npc.GetComponent<AudioSource>().lastPlayedClip.name);

        // This one frame sets NPC 5 up at scale 1.5, moves it toward x 14 with health 0.5,
        // launches a fireball at the local player and splats blood.
        SendFrame(M(MessageID.InitNPC, 5, 1, 3f, 1.5f, 0.5f, 1f, 1f),
            M(MessageID.NPCUpdate, (short)5, 0, (byte)1, 14f, 20f, (byte)5, 90f, 0.5f),
            M(MessageID.EnemyProjectile, 5, Client.Instance.playerId, "Fireball"),
            M(MessageID.BloodSplat, 1f, 5, 1, 20, 0));
        FramesUntil(() => npc.transform.position.x > 12f); // type 1 is 2 wide: the target is x 15
        Assert.Equal(1.5f, npc.transform.localScale.x, 3);
        Assert.Equal("NPCWeapon_1", npc.transform.Find("Weapon").GetComponent<MeshFilter>().sharedMesh.name); // message 32's weapon
        // The health bar fill follows NPCUpdate's last field: 1 at spawn, 0.5 here.
        Assert.Equal(0.5f, npc.transform.Find("HealthBar(Clone)/HealthBarContainer/HealthBarFill").GetComponent<Image>().fillAmount, 3);
        Assert.NotNull(Find("Fireball"));
        Assert.Single(NetworkPooler.Instance.poolDictionary["vfx_Blood"]); // one of the two taken

        Server.Send(MessageID.NPCAnimation, (short)5, "death");
        FramesUntil(() => npc.isDead);
        var soul = npc.transform.Find("SoulEffect").gameObject;
        FramesUntil(() => soul.activeSelf); // it dissolves
        var firstSoulMesh = soul.GetComponent<UnityEngine.VFX.VisualEffect>().GetMesh("Mesh");
        FramesUntil(() => firstSoulMesh == null); // released once the next bake replaces it
        Assert.False(npc.transform.Find("Body").GetComponent<Collider>().enabled);
        // The removal id is the NPC's id plus 3194, so 3199 removes NPC 5, while player 7 below is
        // removed with 7 itself.
        Server.Send(MessageID.ForceRemoveEntity, (short)(3194 + 5));
        FramesUntil(() => NPCManager.Instance.GetNPC(5) == null);
    }

    [Fact]
    public void OtherPlayerIsCreatedMovedDressedFiresIsSpectatedAndRemoved()
    {
        Login();
        byte[] Update(int id, float x) => RemotePlayer(id, x, 20f);
        Server.SendFrame(new[] { Update(7, 10f) });
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7) != null);
        var bob = PlayerManager.Instance.GetPlayer(7);

        SendFrame(Update(7, 12f), M(MessageID.AppearanceUpdate, 7, "Character_Angus", 0, -1, -1, -1, -1, -1),
            M(MessageID.PlayerProjectile, 7, 0f, 0f, 1f, "Bullet"), Update(-1, 30f));
        // The wait covers both bob's move toward x 12 and the Bullet pool count reaching one.
        FramesUntil(() => bob.transform.position.x > 11.5f && NetworkPooler.Instance.poolDictionary["Bullet"].Count == 1);
        Assert.Equal("0", bob.currentWeapon.name);
        Assert.Equal("Character_Ash", bob.CurrentlyEquippedSkin.name); // the server's Angus is the client's Ash
        Assert.Equal((30f, 20f), (Player.Instance.transform.position.x, Player.Instance.transform.position.z)); // the local player (id -1)

        Server.Send(MessageID.SpectatePlayer, 7);
        FramesUntil(() => bob.thirdPersonCameraObject.activeSelf);
        // Spectating id -1 turns bob's camera back off.
        Server.Send(MessageID.SpectatePlayer, -1);
        FramesUntil(() => !bob.thirdPersonCameraObject.activeSelf);
        // DeathCamera 1 hides the player's camera and the respawn countdown starts at 9. Then 600
        // frames, ten seconds, run it out, and DeathCamera 0 brings the camera back and closes the
        // wait canvas.
        SendFrame(M(MessageID.DeathCamera, (byte)1), M(MessageID.OpenInterface, L("RespawnWaitCanvas"), 1));
        var playerCam = Player.Instance.cameraController.playerCam.gameObject;
        FramesUntil(() => !playerCam.activeSelf && Text("RespawnTimerText") == "9");
        GameHost.Frames(10 * 60);
        Assert.True(Find("SpectatorUI").activeInHierarchy && !Find("RespawnTimer").activeSelf); // the countdown ended
        Server.Send(MessageID.DeathCamera, (byte)0);
        FramesUntil(() => playerCam.activeSelf && !Find("RespawnWaitCanvas").activeSelf);

        Server.Send(MessageID.ForceRemoveEntity, (short)7);
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7) == null);
    }

    [Fact]
    public void AnotherPlayersGrenadeTakenAgainFromThePoolLivesItsFullTime()
    {
        Login();
        SendFrame(RemotePlayer(7, 10f, 20f));
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7) != null);
        Server.Send(MessageID.AppearanceUpdate, 7, "Character_Angus", 0, -1, -1, -1, -1, -1); // the rifle's muzzle throws it
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7).currentWeapon != null);
        var grenades = NetworkPooler.Instance.poolDictionary["Grenade"];
        // Each throw empties the pool. The grenade is still out after 60 frames and back after 180
        // more, 4 s in all; the second pass checks that a reused grenade gets its full time again.
        for (int throws = 0; throws < 2; throws++)
        {
            Server.Send(MessageID.PlayerProjectile, 7, 0f, 0f, 1f, "Grenade");
            FramesUntil(() => grenades.Count == 0);
            GameHost.Frames(60);
            Assert.Empty(grenades); // the second time too: the pool's one grenade gets its 3 s anew
            GameHost.Frames(3 * 60);
            Assert.Single(grenades);
        }
    }

    [Fact]
    public void AnotherPlayersNameShowsOnlyWithinTenUnits()
    {
        Login();
        // Bob at z 5 is near enough for his name to show, and once moved to z 30 it is hidden.
        Server.SendFrame(new[] { RemotePlayer(7, 0f, 5f) });
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7) != null);
        var name = PlayerManager.Instance.GetPlayer(7).transform.Find("Canvas/CanvasContainer/Name").GetComponent<TMPro.TextMeshProUGUI>();
        FramesUntil(() => name.enabled);
        Server.SendFrame(new[] { RemotePlayer(7, 0f, 30f) });
        FramesUntil(() => !name.enabled);
    }

    [Fact]
    public void AppearanceUpdateOfTheLocalPlayerEquipsAndActivatesTheNamedSkin()
    {
        Login();
        var me = Player.Instance.PlayerEntity;
        // The server's Butch equips the client's Bonnie, and only the third of the three skin
        // renderers stays enabled.
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Butch", -1, -1, -1, -1, -1, -1);
        FramesUntil(() => me.CurrentlyEquippedSkin != null);
        Assert.Equal("Character_Bonnie", me.CurrentlyEquippedSkin.name);
        Assert.Equal(new[] { false, false, true }, me.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.enabled));
        Assert.Equal(1.63f, me.FirstPersonCameraPivot.localPosition.y, 3); // the skin's camera height
    }

    [Fact]
    public void EffectsAndTheMainPlayerUpdateReachTheWorldAndTheHud()
    {
        Login();
        // All six messages come in one frame, and the test waits for the score from the last one,
        // MainPlayerUpdate, before checking the others.
        SendFrame(M(MessageID.Graphics, L("Explosion"), 1f, 2f, 3f, -1),
            M(MessageID.PlayerPing, 4f, 5f, 6f, "nothing"),
            M(MessageID.Knockback, 45f, 2f),
            M(MessageID.CameraShake, 1f, 1f, 0.1f, 5f),
            M(MessageID.FanFair, "bob eliminated carl"),
            M(MessageID.MainPlayerUpdate, 1f, 1f, (byte)3, 10, 80, "", 50, 7));
        FramesUntil(() => Player.Instance.score == 50);

        Assert.Equal(new Vector3(1, 2, 3), Find("Explosion(Clone)").transform.position);
        Assert.Equal(new Vector3(4, 5, 6), Find("marker(Clone)").transform.position);
        Assert.Equal(2f, Player.Instance.knockbackForceMultiplier);
        Assert.NotEmpty(EZCameraShake.CameraShaker.Instance.ShakeInstances);
        // MainPlayerUpdate's fields, in order, give rocket ammo 3, ammo 10, health 80, score 50
        // and damage 7, and the score also pops up as "+50".
        Assert.Equal((10, 3, 7), (Player.Instance.ammo, Player.Instance.rocketAmmo, Player.Instance.damage));
        Assert.Equal("80HP", Text("HealthText"));
        Assert.Contains(Pooler.Instance.pooledObjects, t => t.text == "+50");
        FramesUntil(() => Text("PlayerScoreText") == "50" && Text("kill_message") == "bob eliminated carl");
        // After five seconds the marker and the explosion are gone, and Find throws
        // ArgumentException for an object it cannot find.
        GameHost.Frames(5 * 60);
        Assert.Throws<System.ArgumentException>(() => Find("marker(Clone)")); // after their time
        Assert.Throws<System.ArgumentException>(() => Find("Explosion(Clone)"));
    }

    [Fact]
    public void ServerDrivenInterfaceLightSoundAndModeMessagesDoTheirWork()
    {
        Login();
        // VoiceChat and LoadScene carry "ignored" text, and everything after them in the frame is
        // still asserted. NoClip comes near the end, so waiting for NoClipped means the earlier
        // messages have run.
        SendFrame(M(MessageID.VoiceChat, 1, "ignored"), M(MessageID.LoadScene, "ignored"),
            M(MessageID.OpenInterface, L("EscapeMenu"), 1),
            M(MessageID.SendFrame, L("Collected_Priralix_Amount"), L("hello")),
            M(MessageID.SendFrame, L("LocalPlayerMicrophoneIcon"), L("Muted")),
            M(MessageID.SendFrame, L("spade_text"), L("x3")),
            M(MessageID.SetButtonEnabled, "LocalPlayerMicrophoneIcon", 0),
            M(MessageID.Sound, L("Click"), (byte)1, 1f, 2f, 3f),
            M(MessageID.WeaponReloadSound, L("Reload"), 0.5f),
            M(MessageID.RenderSettings, 0f, 0.1f, 0.2f, 0.3f, 2f, 1f, 0.5f, 0.25f, 0.02f, 0.4f, 0.5f, 0.6f),
            M(MessageID.UnderWaterTimer, 30),
            M(MessageID.InGameInstance, 1),
            M(MessageID.NoClip, 1),
            M(MessageID.SendFrame, L("url"), L("ftp://example.org/file")));
        FramesUntil(() => Client.NoClipped);

        Assert.True(Find("EscapeMenu").activeSelf);
        Assert.Equal("hello", Text("Collected_Priralix_Amount"));
        Assert.Equal("Muted", Find("LocalPlayerMicrophoneIcon").GetComponent<Image>().sprite.name);
        Assert.Equal("x3", InventoryManager.Instance.point_ui_element_values[3]);
        // SetButtonEnabled with 0 gives the microphone icon this tint.
        Assert.Equal(new Color(0.5f, 0.0707f, 0.0707f), Find("LocalPlayerMicrophoneIcon").GetComponent<Image>().color);
        var clips = Object.FindObjectsOfType<AudioSource>().Where(a => a.clip != null).ToList();
        Assert.Contains(clips, a => a.clip.name == "Click" && a.transform.position == new Vector3(1, 2, 3));
        Assert.Contains(clips, a => a.clip.name == "Reload");
        // RenderSettings' later fields set the light to intensity 2 and colour (1, 0.5, 0.25), the
        // fog density to 0.02 and the background to (0.4, 0.5, 0.6); its first four fields are not
        // asserted.
        Assert.Equal((2f, new Color(1f, 0.5f, 0.25f)), (GameHost.Find("Light").GetComponent<Light>().intensity, GameHost.Find("Light").GetComponent<Light>().color));
        Assert.Equal((0.02f, new Color(0.4f, 0.5f, 0.6f)), (RenderSettings.fogDensity, Camera.main.backgroundColor));
        Assert.Equal(30f, UIManager.Instance.UnderWaterSystem.MaxDuration);
        Assert.True(UIManager.Instance.IsInGameInstance);
        var noClip = Find("NoClipCamera(Clone)").transform;
        var from = noClip.position;
        // Holding UpArrow for 30 frames, half a second, moves the no-clip camera 15 units.
        Run("hold UpArrow");
        GameHost.Frames(30);
        Run("release UpArrow");
        Assert.Equal(15f, Vector3.Distance(from, noClip.position), 0); // 30 units a second
        Assert.False(Find("PlayerCanvas").activeSelf);
        // The ftp link is not opened, while the https link in the next frame is.
        Assert.DoesNotContain("ftp://example.org/file", Application.OpenedURLs);

        SendFrame(M(MessageID.NoClip, 0), M(MessageID.OpenInterface, L("inventory"), 1), M(MessageID.SendFrame, L("url"), L("https://example.org/page")),
            M(MessageID.SendFrame, L("Collected_Priralix_Amount"), L("after"))); // the messages after "inventory" and "url" run too
        FramesUntil(() => Application.OpenedURLs.Contains("https://example.org/page"));
        Assert.False(Client.NoClipped);
        Assert.True(Find("Inventory").activeSelf);
        Assert.Equal("after", Text("Collected_Priralix_Amount"));
    }

    [Fact]
    public void EachSoundGoesBackToThePoolOfEightWhenItEnds()
    {
        Login();
        // Twenty sounds, more than the pool's eight sources, can each find a playing source only
        // if every ended sound gives its source back to the pool.
        for (int i = 0; i < 20; i++)
        {
            Server.Send(MessageID.Sound, L("Click"), (byte)0);
            FramesUntil(() => Object.FindObjectsOfType<AudioSource>().Any(a => a.clip != null && a.clip.name == "Click" && a.isPlaying));
            GameHost.Frames(61); // the placeholder clip lasts one second
        }
    }

    [Fact]
    public void AFrameSplitOverTwoReadsIsJoinedAndItsMessagesAllRun()
    {
        Login();
        var frame = GameServer.Frame(new[] { M(MessageID.SendFrame, L("Collected_Priralix_Amount"), L("joined")), M(MessageID.FanFair, "second") });
        // The first read carries only the two-byte header and the second only ten more bytes. With
        // the frame incomplete nothing runs, and the last part lets both messages run.
        Server.SendBytes(frame.Take(2).ToArray());
        GameHost.Frames(5, true);
        Server.SendBytes(frame.Skip(2).Take(10).ToArray());
        GameHost.Frames(5, true);
        Assert.NotEqual("joined", Text("Collected_Priralix_Amount"));

        Server.SendBytes(frame.Skip(12).ToArray());
        FramesUntil(() => Text("kill_message") == "second");
        Assert.Equal("joined", Text("Collected_Priralix_Amount"));
    }

    [Fact]
    public void AChasingNpcReachesThePlayerAndAttacksWithNpcAttackAndItsBite()
    {
        Login();
        SendFrame(M(MessageID.MainPlayerUpdate, 0f, 1f, (byte)0, 0, 100, "", 0, 0), // alive: 100 hit points
            M(MessageID.NPCUpdate, (short)6, 1, (byte)1, 3f, 0f, (byte)5, 0f, 1f)); // flag bit 0: it paths to the player itself
        FramesUntil(() => NPCManager.Instance.GetNPC(6) != null);
        // After one second the NPC, spawned at x 3, has closed in to between 1.5 and 2.
        GameHost.Frames(60);
        Assert.InRange(NPCManager.Instance.GetNPC(6).transform.position.x, 1.5f, 2f); // it stops within 2 units
        // 60 + 270 frames is 5.5 s, past the first bite at 4 + 1.2 = 5.2 s, and FramesUntil
        // absorbs any slack.
        GameHost.Frames(270); // its first bite comes 4 s after it was made, and lands after a 1.2 s windup
        FramesUntil(() => Server.Received.Any(m => m.Name == "NPCAttack" && m["type"] == "1")); // the bite sends the NPC's type

        // The first NPCAttack sent is the in-range hit with type 14, and the bite's own NPCAttack
        // carries type 1.
        Assert.Equal("14", Server.Received.First(m => m.Name == "NPCAttack")["type"]); // NPCAttack's hit within 2 units, each second
        Assert.True(Find("ScreenFlash").activeSelf);
    }

    [Fact]
    public void AnNpcProjectileEnteringTheLocalPlayerSendsProjectileHit()
    {
        Login();
        // NPC 8 is type 3, placed at (0, -1).
        Server.Send(MessageID.NPCUpdate, (short)8, 0, (byte)3, 0f, -1f, (byte)5, 0f, 1f); // right beside the player
        FramesUntil(() => NPCManager.Instance.GetNPC(8) != null);
        Server.Send(MessageID.EnemyProjectile, 8, Client.Instance.playerId, "Fireball");

        Assert.Equal("Fireball", Received("ProjectileHit")["projectile"]);
    }
}
