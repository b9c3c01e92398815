/*
 * Drives the client end to end through the login screen, logout, chat and the gamepad's on-screen
 * keyboard. The shared base class supplies Login, Run, Find, Text, FramesUntil and StartHost, plus
 * a Server that both records what the client sends (read back through Received) and pushes
 * messages to it (Send). A test that needs a logged-in session calls Login first. The collection
 * attribute puts every class using the game port into one xUnit collection, so their tests never
 * run at the same time.
 */
extern alias server;
using UnityEngine;
using Xunit;

[Collection("port 3194")]
public class SessionTests : SessionTest
{
    [Fact]
    public void RightPasswordClosesTheLoginScreenAndPlaysTheAmbientSong()
    {
        Login();

        var music = AudioManager.Instance.GetComponent<AudioSource>();
        Assert.Equal("BackgroundSound_Ambient", music.clip.name);
        Assert.True(music.isPlaying);
        // Received looks up a message the client sent by its name, and its fields are read back by
        // field name.
        Assert.Equal("alice", Received("LoginRequest")["username"]);
        Assert.Contains(" v" + Application.version + " ", Text("Footer"));
    }

    [Fact]
    public void WrongPasswordAndEmptyFieldsAreReported()
    {
        Run("click loginButton_LoginScreen");
        // The empty-field message is asserted straight after the click, while the wrong-password
        // reply below has to be waited for over frames.
        Assert.Equal("Enter a username and password.", Text("loginMessage"));

        Run("type usernameInputField alice");
        Run("type passwordInputField wrong");
        Run("key Return");
        FramesUntil(() => Text("loginMessage") == "Invalid Username or Password.");
        // A rejected password leaves the login screen up.
        Assert.True(Find("LoginScreen").activeSelf);
    }

    [Fact]
    public void RememberMeFillsTheFieldsOnTheNextStartOnlyWhenOn()
    {
        Login();
        // Restarting the server and then the client with StartHost makes the new start read
        // whatever the previous login saved.
        Server.Stop();
        Server.Start();
        StartHost();
        Assert.Equal("alice", Find("usernameInputField").GetComponent<TMPro.TMP_InputField>().text);
        Assert.Equal("secret", Find("passwordInputField").GetComponent<TMPro.TMP_InputField>().text);

        // The start before this one had remembered the fields, so this click turns the toggle off
        // before the next login, and the start after that leaves the username empty.
        Run("click ToggleRememberUsername_LoginScreen");
        Run("click loginButton_LoginScreen");
        FramesUntil(() => !Find("LoginScreen").activeSelf);
        StartHost();
        Assert.Equal("", Find("usernameInputField").GetComponent<TMPro.TMP_InputField>().text);
    }

    [Fact]
    public void LogoutFromTheEscapeMenuReachesTheServerAndShowsTheLoginScreen()
    {
        Login();
        Run("action Pause");
        Run("click ButtonLogout_EscapeMenu");
        FramesUntil(() => Find("LoginScreen").activeSelf);

        Assert.NotNull(Received("Logout"));
        Assert.Equal("You have logged out.", Text("loginMessage"));
    }

    [Fact]
    public void LogoutMessageWithTheKeyClosesTheSession()
    {
        Login();
        // A Logout carrying any key other than Config.LOGOUT_KEY is ignored, so the socket is
        // still open after ten frames.
        Server.Send(MessageID.Logout, 12345);
        GameHost.Frames(10, true);
        Assert.False(GISocket.Instance.closed);

        Server.Send(MessageID.Logout, Config.LOGOUT_KEY);
        FramesUntil(() => Find("LoginScreen").activeSelf);
        Assert.True(GISocket.Instance.closed);
    }

    [Fact]
    public void ChatKeyFocusesThenSendsAndTheEchoAppearsInTheChatBox()
    {
        Login();
        // The first Chat action focuses the input field, and the second one sends the typed text.
        Run("action Chat");
        Run("type ChatBoxInputField hello there");
        Run("action Chat");

        Assert.Equal("hello there", Received("ChatMessage")["text"]);
        // The line shows in the chat box only when the echo comes back, so the test waits for the
        // child count.
        FramesUntil(() => Find("ChatBoxContentPanel").transform.childCount == 1);
        Assert.Contains("hello there", Find("ChatBoxContentPanel").transform.GetChild(0).GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void ChatMessagePopsASpeechBubbleOverAnotherPlayerButNotOverTheLocalPlayersHiddenCanvas()
    {
        Login();
        // Creates remote player 7, named bob, so that chat from id 7 has a bubble to appear in.
        Server.Send(MessageID.UpdateRemotePlayer, 7, 1f, 1f, 2f, 0f, 0f, 100, "bob", 100f, 80f, 1f, (byte)0, "", "null");
        FramesUntil(() => PlayerManager.Instance.GetPlayer(7) != null);
        Server.Send(MessageID.ChatMessage, 7, 0, "bob", "hello alice");
        // Id -1 is the local player: its line still reaches the chat box, making two lines, but
        // its own bubble text stays empty.
        Server.Send(MessageID.ChatMessage, -1, 0, "alice", "hi all");

        var bob = PlayerManager.Instance.GetPlayer(7).ChatBubble;
        FramesUntil(() => bob.GetComponentInChildren<TMPro.TMP_Text>().text == "hello alice" && bob.GetComponentInParent<CanvasGroup>().alpha == 1f);
        FramesUntil(() => Find("ChatBoxContentPanel").transform.childCount == 2);
        Assert.Equal("", Player.Instance.ChatBubble.transform.Find("SpeechText").GetComponent<TMPro.TMP_Text>().text); // its own canvas is hidden
    }

    [Fact]
    public void WithAGamepadTheChatKeyOpensTheOnScreenKeyboardWhoseKeysTypeTheMessageSentOnClosing()
    {
        Login();
        Run("device XboxController");
        Run("action Chat");
        FramesUntil(() => Find("OnScreenKeyboard").activeSelf);
        FramesUntil(() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == Find("Key_H")); // the pad's first key
        foreach (var key in new[] { "Key_H", "Key_Shift", "Key_I", "Key_Symbols", "Key_I", "Key_Delete", "Key_Space", "Key_I" }) Run("click " + key);
        Assert.Equal("hI 2", Find("ChatBoxInputField").GetComponent<TMPro.TMP_InputField>().text);

        Run("action Chat");
        Assert.Equal("hI 2", Received("ChatMessage")["text"]);
        FramesUntil(() => !Find("OnScreenKeyboard").activeSelf);
        // LongString comes through the server assembly's alias, the form OpenInterface takes its
        // name in.
        Server.Send(MessageID.OpenInterface, new server::GameServerStandIn.LongString("ForgeCanvas"), 1); // no first selection of its own
        FramesUntil(() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == Find("Forge_Exit_Button")); // the pad is given one
    }
}
