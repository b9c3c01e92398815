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
        Assert.Equal("alice", Received("LoginRequest")["username"]);
    }

    [Fact]
    public void WrongPasswordAndEmptyFieldsAreReported()
    {
        Run("click loginButton_LoginScreen");
        Assert.Equal("Enter a username and password.", Text("loginMessage"));

        Run("type usernameInputField alice");
        Run("type passwordInputField wrong");
        Run("key Return");
        FramesUntil(() => Text("loginMessage") == "Invalid Username or Password.");
        Assert.True(Find("LoginScreen").activeSelf);
    }

    [Fact]
    public void RememberMeFillsTheFieldsOnTheNextStartOnlyWhenOn()
    {
        Login();
        Server.Stop();
        Server.Start();
        StartHost();
        Assert.Equal("alice", Find("usernameInputField").GetComponent<TMPro.TMP_InputField>().text);
        Assert.Equal("secret", Find("passwordInputField").GetComponent<TMPro.TMP_InputField>().text);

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
        Run("action Chat");
        Run("type ChatBoxInputField hello there");
        Run("action Chat");

        Assert.Equal("hello there", Received("ChatMessage")["text"]);
        FramesUntil(() => Find("ChatBoxContentPanel").transform.childCount == 1);
        Assert.Contains("hello there", Find("ChatBoxContentPanel").transform.GetChild(0).GetComponent<TMPro.TMP_Text>().text);
    }
}
