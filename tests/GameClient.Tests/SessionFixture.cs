extern alias server;
using System;
using System.IO;
using System.Linq;
using server::GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The start as a player runs it: the stand-in server on the game port and the host's scene with the real Client.</summary>
public abstract class SessionTest : IDisposable
{
    protected readonly GameServer Server = new GameServer { Log = TextWriter.Null };

    protected SessionTest()
    {
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        Server.Start();
        StartHost();
    }

    protected static void StartHost()
    {
        GameHost.Start();
        GameHost.Frames(2);
    }

    protected static string Run(string command) => GameHost.Run(command);

    protected static GameObject Find(string name) => GameHost.Find(name);

    /// <summary>Runs frames, each taking real time, until the condition holds (or fails the test).</summary>
    protected static void FramesUntil(Func<bool> condition, int maxFrames = 200)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) GameHost.Frames(1, true);
        Assert.True(condition());
    }

    /// <summary>Runs frames until the server has received a message of that name, and returns the last one.</summary>
    protected ReceivedMessage Received(string name)
    {
        FramesUntil(() => Server.Received.Any(m => m.Name == name));
        return Server.Received.Last(m => m.Name == name);
    }

    protected static string Text(string name) => Find(name).GetComponent<TMPro.TMP_Text>().text;

    protected void Login(string user = "alice", string password = "secret")
    {
        Run("type usernameInputField " + user);
        Run("type passwordInputField " + password);
        Run("click loginButton_LoginScreen");
        FramesUntil(() => !Find("LoginScreen").activeSelf);
    }

    public void Dispose()
    {
        if (GISocket.Instance != null && !GISocket.Instance.closed) GISocket.Instance.close();
        Server.Stop();
    }
}
