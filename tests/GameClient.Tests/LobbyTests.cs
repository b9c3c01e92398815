/*
 * Drives the logged-in client through lobby flows: the server sends interface, room-list,
 * character-stat and match-end messages, the test polls frames until the UI shows them, then
 * clicks or runs input and checks the UI and the messages the server recorded. The Open and
 * UpdateText helpers each send one message and wait for its visible effect, so the assertions
 * after them do not race the client. All tests but the last two log in first, because the server
 * messages need a session; those two read static maps or call the select-screen setters directly.
 */
extern alias server;
using System.Linq;
using server::GameServerStandIn;
using UnityEngine;
using Xunit;

[Collection("port 3194")]
public class LobbyTests : SessionTest
{
    /// <summary>
    /// Takes the button field of every ButtonClick the server has received, in arrival order, so
    /// one assertion can check the whole click sequence.
    /// </summary>
    private string[] Clicks() => Server.Received.Where(m => m.Name == "ButtonClick").Select(m => m["button"]).ToArray();

    private void Open(string canvas)
    {
        // The trailing 1 opens the canvas; the portal test sends 0 with the same message and waits
        // for the canvas to close.
        Server.Send(MessageID.OpenInterface, new LongString(canvas), 1);
        // Waits on the canvas itself rather than a fixed frame count, because the message is
        // handled some frames after it is sent.
        FramesUntil(() => Find(canvas).activeSelf);
    }

    private void UpdateText(string name, string value)
    {
        Server.Send(MessageID.SendFrame, new LongString(name), new LongString(value));
        // Waits until the label shows exactly the value, so effects that follow the text change
        // can be asserted right after.
        FramesUntil(() => Text(name) == value);
    }

    [Fact]
    public void RoomButtonsSetTheInstanceTypeAndTheListedRoomsAreJoined()
    {
        Login();
        Open("InstanceFinderCanvas");
        Run("click Join_Room_Solo_Button_3");
        // Solo button 3 selects the Waves type and the squad create button selects Squad, read
        // back from the UI manager singleton.
        Assert.Equal(GameInstanceType.Waves, UIManager.Instance.GameInstanceType);
        Run("click CreateRoom_Squad");
        Assert.Equal(GameInstanceType.Squad, UIManager.Instance.GameInstanceType);

        // From the assertions, the payload is a room count of 2 followed by a type, player count
        // and owner for each room. Type 0 lists in Duo and type 1 in Squad, and 3 players in a
        // squad room reads 3/4.
        Server.Send(MessageID.CreateGameRoom, 2, 0, 1, "bob", 1, 3, "carol");
        // The Squad list then holds its own create button plus the one squad room, hence 2.
        FramesUntil(() => Find("Squad_Instance_Contents").transform.childCount == 2);
        // Index 1 because the Duo list keeps its create button as child 0.
        Assert.Equal("Join_Room_bob", Find("Duo_Instance_Contents").transform.GetChild(1).name);
        Assert.Contains("text=\"carol's Room\"", Run("show Join_Room_carol"));
        Assert.Contains("text=\"3/4\"", Run("show Join_Room_carol"));
        Run("click Join_Room_bob");
        // Leaving the lobby goes out as the /lobby chat command, not as a separate message.
        Run("click joinlobby_exit_button");
        Assert.Equal("/lobby", Received("ChatMessage")["text"]);
        // Joining a listed room and exiting still send ButtonClick like the fixed buttons, so all
        // four clicks appear in order.
        Assert.Equal(new[] { "Join_Room_Solo_Button_3", "CreateRoom_Squad", "Join_Room_bob", "joinlobby_exit_button" }, Clicks());
    }

    [Fact]
    public void CharacterButtonsAreRenamedAndTheStatsFillTheSelectScreenAndThePlayer()
    {
        Login();
        Open("PreGameCanvas");
        Run("click Character_5");
        // The select buttons report a name one higher than the one clicked: Character_5 sends
        // Character_6.
        Assert.Equal("Character_6", Received("ButtonClick")["button"]);

        // Health is shown as its change from a base of 1000: 1200 gives +20% here, and 800 gives
        // -20% in the last test.
        Server.Send(MessageID.CharacterSelectionStats, "Character_Flamma", 1200f, 1f, 0.9f, 4f, 7f, 1.15f, 1.5f);
        FramesUntil(() => Text("CharacterName") == "Character_Flamma");
        Assert.Equal("<size=17><color=green>+20%</color></size> 1200", Text("HealthValue"));
        Assert.Equal("<size=17><color=green>+10%</color></size> 1.1x", Text("DamageReductionValue"));
        Assert.Equal("<size=17><color=green>+15%</color></size> 7", Text("MoveSpeedValue"));
        Assert.Equal("1x", Text("ReloadSpeedValue"));
        // The same message sets the controller's speeds: walk 4, and both run and max run 7.
        Assert.Equal((4f, 7f, 7f), (Player.Instance.playerController.WalkSpeed, Player.Instance.playerController.RunSpeed, Player.Instance.playerController.MaxRunSpeed));
        Assert.Equal(1200, Player.Instance.MaxHitPoints);
    }

    [Fact]
    public void OpeningCharacterSelectSendsTheEquippedSkinsCharacter()
    {
        Login();
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Butch", -1, -1, -1, -1, -1, -1);
        // Opening the select screen reports the equipped skin's character, so the test waits until
        // the skin has been applied before opening it.
        FramesUntil(() => Player.Instance.PlayerEntity.CurrentlyEquippedSkin != null);
        Open("PreGameCanvas");
        Assert.Equal("Character_3", Received("ButtonClick")["button"]); // skin 2 is select entry Character_2, the client's 3
    }

    [Fact]
    public void MatchEndFillsTheStatsPanelAndShowsDefeatWithItsColourAndSound()
    {
        Login();
        UpdateText("WaveTextLabel", "Wave 3");
        GameHost.Frames(1);
        // Setting the wave label turns the separator on, which is checked one frame later.
        Assert.True(Find("WaveSeperator").activeSelf);
        UpdateText("ScoreText", "250");

        // The payload is a player count, the wave and the lives, then a name and three figures for
        // each player. Count 2, wave 5 and lives 3 fill the headers, and each name gets a row
        // named after it with _InGameStats.
        Server.Send(MessageID.GameInstanceStats, 2, 5, 3, "alice", 1250, 2, 7, "bob", 40, 0, 1);
        FramesUntil(() => Find("PlayerStatsRows").transform.childCount == 2);
        Assert.Equal("Lives Remaining: 3", Text("LivesRemainingText"));
        Assert.Equal("Current Wave: 5", Text("CurrentWaveText"));
        Assert.Contains("text=\"1250\"", Run("show alice_InGameStats"));

        // Colour index 0 turns the result text red; the defeat sound is then awaited among the
        // pooled audio sources.
        Server.Send(MessageID.VictoryScreenTextColour, 0);
        Open("VictoryOrDefeatCanvas");
        Assert.Equal(Color.red, UIManager.Instance.VictoryText.color);
        FramesUntil(() => AudioManager.Instance.pooledSources.Any(s => s.isPlaying && s.clip.name == "SW_Defeat"));
        GameHost.Frames(150);
        // After 150 more frames the wave label has been cleared for the next match.
        Assert.Equal("", Text("WaveTextLabel"));
    }

    [Fact]
    public void EachTutorialStepSendsRunOnceThePlayerDoesIt()
    {
        Login();
        // Counts the /run chat commands sent so far; each tutorial step adds one when the player
        // completes it.
        int Runs() => Server.Received.Count(m => m.Name == "ChatMessage" && m["text"] == "/run");
        Run("action Move 0,1");
        Run("frames 70");
        Assert.Equal(0, Runs()); // walking is not running
        Run("action Sprint down");
        FramesUntil(() => Runs() == 1);
        Run("action Sprint up");
        // Before the aiming step, the player is made alive with ammo and given item 10 to hold.
        Server.Send(MessageID.MainPlayerUpdate, 0f, 1f, (byte)5, 5, 100, "", 0, 0);
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", 10, -1, -1, -1, -1, -1);
        Run("action HoldAim down");
        FramesUntil(() => Runs() == 2);
        Run("action HoldAim up");
        Run("action Inventory");
        FramesUntil(() => Runs() == 3);
        // The second Inventory action closes the inventory again, so the next step starts from the
        // normal view.
        Run("action Inventory");
        // A reserve ammo change on the HUD completes the following step.
        UpdateText("ReserveAmmo_HUD", "30");
        FramesUntil(() => Runs() == 4);
        // Switching the held item to 13 completes the last step, making five runs in all.
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", 13, -1, -1, -1, -1, -1);
        FramesUntil(() => Runs() == 5);
    }

    [Fact]
    public void RoomListsReplaceTheOldRoomsButKeepEachParentsFirstButton()
    {
        Login();
        Open("InstanceFinderCanvas");
        Server.Send(MessageID.CreateGameRoom, 2, 0, 1, "bob", 0, 2, "carol");
        // Two rooms of type 0 plus the Duo create button make three children.
        FramesUntil(() => Find("Duo_Instance_Contents").transform.childCount == 3);
        Server.Send(MessageID.CreateGameRoom, 1, 1, 1, "dave");
        // The second list drops every earlier room, including those in lists it does not mention,
        // but keeps each list's first child, its create button.
        FramesUntil(() => Find("Duo_Instance_Contents").transform.childCount == 1);
        Assert.Equal("CreateRoom_Duo", Find("Duo_Instance_Contents").transform.GetChild(0).name);
        // Enumerating a Transform yields its children in order.
        Assert.Equal(new[] { "CreateRoom_Squad", "Join_Room_dave" }, Find("Squad_Instance_Contents").transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void StatsRowsOfAnEarlierMessageAreReplaced()
    {
        Login();
        Server.Send(MessageID.GameInstanceStats, 2, 1, 1, "alice", 1, 2, 3, "bob", 4, 5, 6);
        FramesUntil(() => Find("PlayerStatsRows").transform.childCount == 2);
        Server.Send(MessageID.GameInstanceStats, 1, 2, 0, "carol", 9, 8, 7);
        // The second message replaces the earlier rows instead of adding to them, and its lives
        // value 0 replaces 1.
        FramesUntil(() => Find("PlayerStatsRows").transform.childCount == 1);
        Assert.Equal("carol_InGameStats", Find("PlayerStatsRows").transform.GetChild(0).name);
        Assert.Equal("Lives Remaining: 0", Text("LivesRemainingText"));
    }

    [Fact]
    public void CharacterPoolMapsServerNamesAndIndicesToTheClients()
    {
        Assert.Equal("Character_ToshiroMiyamoto", CharacterPool.ServerToClientNameMap["Character_Nakano"]);
        Assert.Equal("Character_Roadworker", CharacterPool.ServerToClientNameMap["Character_Thorn"]);
        // Two server indices can map to the same client index, and an index past the table has no
        // entry.
        Assert.Equal(40, CharacterPool.ServerToClientIndex["Character_20"]);
        Assert.Equal(40, CharacterPool.ServerToClientIndex["Character_38"]);
        Assert.Equal(0, CharacterPool.ServerToClientIndex["Character_39"]);
        Assert.False(CharacterPool.ServerToClientIndex.ContainsKey("Character_41"));
    }

    [Fact]
    public void StatTextsShowTheChangeFromTheBaseAndPlainValuesAtTheBase()
    {
        // No login is needed, because these setters only write the select-screen texts.
        var pre = PreGameManager.Instance;
        pre.SetMaxHealthStat(800);
        pre.SetDamageStat(1);
        pre.SetSpecialStat("Character_Unknown");
        Assert.Equal("<size=17><color=red>-20%</color></size> 800", Text("HealthValue"));
        // At the base value the text is plain: damage 1 shows 1x with no percent. An unknown
        // character leaves the special header empty and the description None.
        Assert.Equal("1x", Text("DamageValue"));
        Assert.Equal(("", "None."), (Text("SpecialHeader"), Text("SpecialDescription")));
    }
}
