/*
 * Tests the local player's controls and weapons against the server. Most tests log in, equip an
 * item through the appearance message, aim with look or target commands, and fire or press keys.
 * They then check the messages the server recorded, the player's ammo and camera, and the HUD and
 * animators. Equip waits until the weapon data is loaded and a full reload time has passed, so a
 * test's first fire is not swallowed by a reload. The last test calls the hit-flag and damage
 * methods directly, without a session.
 */
extern alias server;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("port 3194")]
public class PlayerTests : SessionTest
{
    /// <summary>Logged in, alive with this ammo and as many rockets (message 45) and holding the item (42 for the local player).</summary>
    private void Equip(int itemId, int ammo = 5)
    {
        Login();
        Server.Send(MessageID.MainPlayerUpdate, 0f, 1f, (byte)ammo, ammo, 100, "", 0, 0);
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", itemId, -1, -1, -1, -1, -1);
        // lastReload is compared with the game clock, so the wait ends only once a whole reload
        // time has gone by since the last reload.
        FramesUntil(() => Player.Instance.GetWeaponData() != null && Time.time - Player.Instance.lastReload > Player.Instance.reloadTime);
    }

    /// <summary>
    /// Message fields arrive as text; the invariant culture keeps the dot as the decimal separator
    /// on any machine locale.
    /// </summary>
    private static float F(string field) => float.Parse(field, CultureInfo.InvariantCulture);

    /// <summary>
    /// True if any received message of that name has exactly that field text.
    /// </summary>
    private bool Sent(string name, string field, string value) => Server.Received.Any(m => m.Name == name && m[field] == value);

    [Fact]
    public void MoveAndLookGoOutInThePlayerUpdate()
    {
        Login();
        Run("action Move 0,1");
        Run("action Look 3,0");
        // Moving forward while turning must show up in an outgoing update as positive z and yaw;
        // the thresholds allow for acceleration.
        FramesUntil(() => Server.Received.Any(m => m.Name == "PlayerUpdate" && F(m["z"]) > 0.3f && F(m["rotationY"]) > 0.5f));
    }

    [Fact]
    public void JumpSendsTheJumpBitAndOnTheGroundTheWalkAndSprintSpeedsAreFull()
    {
        Login();
        Run("frames 20");
        Run("action Jump");
        // A jump shows as flag 2 in the PlayerUpdate.
        FramesUntil(() => Sent("PlayerUpdate", "flag", "2"));

        var controller = Player.Instance.playerController;
        Run("action Move 0,1");
        Run("frames 30");
        // The ground is above the water line, where nothing slows the player.
        Assert.Equal(4f, controller.CurrentMagnitude);
        Run("action Sprint down");
        Run("frames 5");
        // Sprinting raises the speed to 7, and releasing it returns to 4 within two frames.
        Assert.Equal(7f, controller.CurrentMagnitude);
        Run("action Sprint up");
        Run("frames 2");
        Assert.Equal(4f, controller.CurrentMagnitude);
    }

    [Fact]
    public void AShotAtAnNpcSendsTheHitShowsTheHitMarkerAndDamageAndSpendsAmmo()
    {
        Equip(10, ammo: 2);
        LookAtTheNpc();
        GameHost.Frames(60);
        // The camera is read after 60 frames of settling, so the recoil of the shot can be
        // measured against it.
        float yaw = Player.Instance.cameraController.m_desiredYaw, pitch = Player.Instance.cameraController.m_desiredPitch;

        Run("action Fire");
        var shot = Received("PlayerShot");
        // One hit on entity 7 with hit flag 50, which GetHitFlag gives for Body in the last test.
        Assert.Equal(("1", "7", "Entity_7", "50"), (shot["hits"], shot["entityId0"], shot["objectHit0"], shot["hitFlag0"]));
        Assert.InRange(F(shot["originY"]), 26f, 27f); // the rifle's muzzle, by the camera
        Assert.Equal("19", Object.FindObjectOfType<FloatingDamageText>().GetText().text);
        // One shot spends one round: 2 becomes 1.
        Assert.Equal(1, Player.Instance.ammo);
        Assert.True(Find("HitMarker").GetComponent<Image>().color.a > 0f);
        var npc = NPCManager.Instance.GetNPC(7).animator;
        Assert.True(npc.GetBool("BodyHit"));
        Run("event Entity_7 ResetTriggers"); // the animation's event
        Assert.False(npc.GetBool("BodyHit"));
        // The recoil turns the pitch only: the weapon's yaw recoil is 0.
        Assert.Equal(yaw, Player.Instance.cameraController.m_desiredYaw);
        Assert.NotEqual(pitch, Player.Instance.cameraController.m_desiredPitch);

        Look(0, 2, () => Player.Instance.cameraController.m_desiredPitch <= -2f); // at the head, 2 units over the NPC's feet
        Run("frames 60");
        Run("action Fire");
        FramesUntil(() => Server.Received.Count(m => m.Name == "PlayerShot") == 2);
        // A head hit sends flag 100, double the body's 50.
        Assert.Equal("100", Received("PlayerShot")["hitFlag0"]);
    }

    [Fact]
    public void TheRecoilKicksAsFarAtAHigherFrameRate()
    {
        Equip(10);
        // The target command aims at a fixed point; shots and pings there report an impact z of
        // 19.50.
        Run("target 0,26.6,20");
        float pitch = Player.Instance.cameraController.m_desiredPitch;
        Random.InitState(1); // a kick near the pistol's full pitch recoil of 1
        Run("action Fire");
        // 40 frames of 1/240 s each, about 0.17 s of game time at a high frame rate.
        StandIn.Frames(40, 1f / 240f);
        Assert.InRange(Player.Instance.cameraController.m_desiredPitch - pitch, -4f, 0f); // 65 times the kick a second, for 0.05 s
    }

    [Fact]
    public void WithoutAmmoNothingIsFiredAndReloadIsAsked()
    {
        Equip(10, ammo: 0);
        Run("action Fire");
        Run("action Reload");
        Assert.Equal("/reload", Received("ChatMessage")["text"]);
        // With no ammo, the fire press sends no shot; reloading goes out as the /reload chat
        // command.
        Assert.DoesNotContain(Server.Received, m => m.Name == "PlayerShot");
    }

    [Fact]
    public void AShotWithinTheCooldownIsNotFired()
    {
        Equip(10, ammo: 5);
        Run("target 0,26.6,20");
        Run("action Fire");
        Run("frames 1");
        // This press, one frame after the first, falls within the cooldown and is dropped.
        Run("action Fire");
        Run("frames 20");
        Run("action Fire");
        FramesUntil(() => Server.Received.Count(m => m.Name == "PlayerShot") == 2);
        // Only the first and third presses fire, so 5 rounds become 3.
        Assert.Equal(3, Player.Instance.ammo);
        Assert.Equal("19.50", Server.Received.First(m => m.Name == "PlayerShot")["impactZ0"]);
    }

    [Fact]
    public void AimingHoldsOrTogglesAsTheSettingSaysAndHidesTheReticle()
    {
        Equip(10);
        var dot = Find("CenterDot").GetComponent<Image>();
        Run("frames 30");
        Assert.True(dot.color.a > 0.4f);
        Run("action HoldAim down");
        Run("frames 30");
        Assert.True(Player.Instance.IsAiming);
        // Aiming fades the centre dot below 0.05 alpha, and releasing the hold ends aiming at
        // once.
        Assert.True(dot.color.a < 0.05f);
        Run("action HoldAim up");
        Assert.False(Player.Instance.IsAiming);

        // With ToggleADS on, each press flips aiming instead of holding it.
        SettingsMenu.Instance.ToggleADS = true;
        Run("action PressAim");
        Run("frames 2");
        Assert.True(Player.Instance.IsAiming);
        Run("action PressAim");
        Run("frames 2");
        Assert.False(Player.Instance.IsAiming);
    }

    [Fact]
    public void EveryWeaponItemEquips()
    {
        Login();
        // The error count before and after is compared, so any error logged while equipping these
        // items fails the test.
        int errors = StandIn.Errors.Count;
        foreach (int id in new[] { 1, 2, 6, 13 })
        {
            Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", id, -1, -1, -1, -1, -1);
            // Each item must end up with the weapon asset loaded from config/ plus its id, for
            // example config/6.
            FramesUntil(() => Player.Instance.GetWeaponData() == OnDemandLoader.Load<Weapon>("config/" + id));
        }
        Assert.Equal(errors, StandIn.Errors.Count);
    }

    [Fact]
    public void MeleeSwingIsSentAfterTheSwingCooldown()
    {
        Equip(5);
        Run("action Fire down");
        // Item 5 swings in melee, and the swing goes out as the /meleeSwing chat command.
        Assert.Equal("/meleeSwing", Received("ChatMessage")["text"]);
        Run("action Fire up");
    }

    [Fact]
    public void MiningTheRockSendsItsTypeAndPlaysItsHitSound()
    {
        Equip(12);
        Look(-50, 0, () => Player.Instance.cameraController.m_desiredYaw <= -85f); // the rock lies to the left
        Run("action Fire");
        Assert.True(Find("12").GetComponent<Animator>().GetBool("Swing"));
        // The swing only sets the animator flag; mining happens on the animation event, which the
        // test raises by hand.
        Run("event 12 OnMinerWeaponMineCall");
        Assert.Equal("1", Received("MineRock")["rockId"]); // Copper
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.lastPlayedClip != null && a.lastPlayedClip.name.StartsWith("rockHit"));
    }

    [Fact]
    public void AShotAtTheTrainingDummysHeadGivesAHitMarkerItsSoundAndAnimation()
    {
        Equip(10);
        var dummy = Find("TrainingDummy").transform;
        dummy.position = Player.Instance.transform.position + new Vector3(0, 0, 10); // walking by in front of the player
        Run("action Fire");
        var sound = dummy.GetComponent<AudioSource>();
        // The dummy's AudioSource records the last clip it played, which identifies the headshot
        // sound.
        FramesUntil(() => sound.lastPlayedClip != null);
        Assert.Equal("dummyHeadHit", sound.lastPlayedClip.name);
        Assert.True(dummy.Find("DummyModel").GetComponent<Animator>().GetBool("headShot"));
        Assert.True(Find("HitMarker").GetComponent<Image>().color.a > 0f);
    }

    [Fact]
    public void AThrownGrenadeSendsThrowItemAndLaterItsExplosion()
    {
        Equip(11);
        Run("action Fire down");
        Assert.True(Find("11").GetComponent<Animator>().GetBool("ThrowGrenade"));
        // The Throw animation event is what sends ThrowItem; the press alone only starts the
        // animation.
        Run("event 11 Throw");
        Assert.Equal("1.00", Received("ThrowItem")["dz"]);
        // The explosion is reported later, once the grenade goes off, within 300 frames.
        FramesUntil(() => Server.Received.Any(m => m.Name == "ThrowableExplosion"), 300);
        Assert.Equal("25.00", Received("ThrowableExplosion")["y"]); // where the grenade lies on the ground
    }

    [Fact]
    public void BuildModePlacesTheItemOfTheKeysSlot()
    {
        Login();
        Server.Send(MessageID.MainPlayerUpdate, 0f, 1f, (byte)0, 0, 100, "", 0, 0);
        // The first 24 values are item slots with -1 for empty, followed by 24 zeros; slot 18 is
        // set to item 4.
        var inventory = Enumerable.Repeat((object)(-1), 24).Concat(Enumerable.Repeat((object)0, 24)).ToArray();
        inventory[18] = 4;
        Server.Send(MessageID.UpdateInventory, inventory);
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", 150, -1, -1, -1, -1, -1);
        // Waits until both the equipment and inventory updates are applied before entering build
        // mode.
        FramesUntil(() => InventoryManager.Instance.equipmentItems[0] == 150 && InventoryManager.Instance.inventoryItems[18] == 4);
        // Tilting down points the screen centre at the ground close ahead.
        Look(0, -2, () => Player.Instance.cameraController.m_desiredPitch >= 10f);
        Run("key Alpha1");
        Run("key Alpha1"); // a second preview replaces the first
        for (int i = 0; i < 3; i++) Run("axis Mouse ScrollWheel 0.1"); // 10° a step
        Run("key Mouse0");
        // The locked cursor is at the centre of the screen: its ray meets the ground (y 25) about 9.2 ahead, in cell z 9.
        var place = Received("ItemPlace");
        // x 0.5 and z 9.5 are the centre of cell (0, 9), and three scroll steps give a rotY of 30.
        Assert.Equal(("4", "0.50", "25.00", "9.50", "30.00"), (place["itemId"], place["x"], place["y"], place["z"], place["rotY"]));
        GameHost.Frames(1);
        // Find throws an ArgumentException when no object has that name.
        Assert.Throws<System.ArgumentException>(() => Find("4(Clone)")); // no preview is left
    }

    [Fact]
    public void ThePingKeySendsWhereTheCrosshairPoints()
    {
        Equip(10);
        Run("target 0,26.6,20");
        Run("action Ping");
        Assert.Equal("19.50", Received("Ping")["z"]);
    }

    private void LookAtTheNpc()
    {
        // Places NPC 7 in front of the player, then tilts the camera down until the pitch reaches
        // 6.
        Server.Send(MessageID.NPCUpdate, (short)7, 0, (byte)1, 0f, 10f, (byte)1, 0f, 1f);
        Look(0, -2, () => Player.Instance.cameraController.m_desiredPitch >= 6f);
    }

    private static void Look(int x, int y, System.Func<bool> until)
    {
        Run($"action Look {x},{y}");
        FramesUntil(until);
        // The look input keeps turning the camera until it is cleared, so it is reset once the
        // condition holds.
        Run("action Look 0,0");
    }

    [Fact]
    public void AShotgunSendsItsPelletsInOneShotAndShowsItsReticle()
    {
        Equip(7);
        Run("target 0,26.6,20");
        Run("action Fire");
        // All 8 pellets go out in one PlayerShot with 8 hits, and only one round is spent: 5
        // becomes 4.
        Assert.Equal("8", Received("PlayerShot")["hits"]);
        Assert.Equal(4, Player.Instance.ammo);
        Assert.Equal("ShotgunReticleSprite", Find("LeftReticleLine").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ABurstRifleFiresItsBurstFromOnePress()
    {
        Equip(15, ammo: 10);
        Run("target 0,26.6,20");
        Run("action Fire");
        FramesUntil(() => Server.Received.Count(m => m.Name == "PlayerShot") == 3);
        Run("frames 20");
        // One press fires three shots; 20 more frames bring no fourth, and ammo goes from 10 to 7.
        Assert.Equal((3, 7), (Server.Received.Count(m => m.Name == "PlayerShot"), Player.Instance.ammo));
    }

    [Fact]
    public void ARocketHitsTheNpcWithoutAHitMarkerAndFlies()
    {
        Equip(9, ammo: 1);
        LookAtTheNpc();
        Run("action Fire");
        Assert.Equal("7", Received("PlayerShot")["entityId0"]);
        // A rocket spends rocketAmmo, not ammo: both start at 1, and only rocketAmmo drops to 0.
        Assert.Equal((0, 1), (Player.Instance.rocketAmmo, Player.Instance.ammo));
        Assert.Equal(0f, Find("HitMarker").GetComponent<Image>().color.a);
        Run("frames 10");
        // The shell object moves forward along z after firing.
        Assert.True(Object.FindObjectOfType<RocketShell>().transform.position.z > 2f);
    }

    [Fact]
    public void AimingASniperShowsTheScopeAndHidesTheModel()
    {
        Equip(14);
        Run("action HoldAim down");
        // Aiming a sniper brings the crosshair to full alpha and hides the scope model; releasing
        // reverses both.
        FramesUntil(() => Find("SniperCrosshair").GetComponent<Image>().color.a == 1f);
        Assert.False(Find("Scope").activeSelf);
        Run("action HoldAim up");
        Run("frames 2");
        Assert.Equal(0f, Find("SniperCrosshair").GetComponent<Image>().color.a);
        Assert.True(Find("Scope").activeSelf);
    }

    [Fact]
    public void DamageFallsOffWithDistanceAndScalesWithTheHitFlag()
    {
        var player = Player.Instance;
        Assert.Equal((200, 100, 50, 30, 30, 20, 0), (player.GetHitFlag("Bullseye"), player.GetHitFlag("Head"), player.GetHitFlag("Body"),
            player.GetHitFlag("Arm"), player.GetHitFlag("Leg"), player.GetHitFlag("Foot"), player.GetHitFlag("Untagged")));
        // At a distance of 50.9 with damage 40, range 100 and hit flag 100, the result is 40 ×
        // log10 5. Flag 50 halves it, and at a distance of 95 the result drops below 0.
        Assert.Equal(40f * Mathf.Log10(5f), player.CalculateWeaponDamage(Vector3.zero, new Vector3(0, 0, 50.9f), 40, 100, 100), 3);
        Assert.Equal(20f * Mathf.Log10(5f), player.CalculateWeaponDamage(Vector3.zero, new Vector3(0, 0, 50), 40, 100, 50), 3);
        Assert.True(player.CalculateWeaponDamage(Vector3.zero, new Vector3(0, 0, 95), 40, 100, 100) < 0f);
    }
}
