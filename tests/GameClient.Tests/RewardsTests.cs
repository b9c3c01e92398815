extern alias server;
using System.Linq;
using server::GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Prize chest, fountain, game store, pet key, crypto drops and the crypto wallet, from the start.</summary>
[Collection("port 3194")]
public class RewardsTests : SessionTest
{
    /// <summary>
    /// Counts the chat messages the server got with exactly this text; callers compare counts from
    /// before and after, so older identical lines are not mistaken for the new one.
    /// </summary>
    private int Count(string text) => Server.Received.Count(m => m.Name == "ChatMessage" && m["text"] == text);

    /// <summary>Runs a command and waits for the server to get that chat line.</summary>
    private void SendsChat(string command, string text)
    {
        // Taking the count first lets a command whose text was already sent once still wait for a
        // fresh line instead of passing at once.
        int before = Count(text);
        Run(command);
        FramesUntil(() => Count(text) > before);
    }

    private void Open(string name)
    {
        Server.Send(MessageID.OpenInterface, new LongString(name), 1);
        // Waits until the named object is active, so that clicks and typing that follow can find
        // it.
        FramesUntil(() => Find(name).activeSelf);
    }

    /// <summary>Message 44 with the drop prefab at x (the player stands at the origin, on the ground at y 25); returns the drop.</summary>
    private GameObject SendDrop(float x)
    {
        // Waiting for the list to grow and then taking its last entry returns the drop this
        // message made, not an earlier one.
        var before = Client.Instance.DroppedCryptoInInstance.Count;
        Server.Send(MessageID.Graphics, new LongString("FractionalPriralix"), x, 25f, 0f, -1);
        FramesUntil(() => Client.Instance.DroppedCryptoInInstance.Count > before);
        return Client.Instance.DroppedCryptoInInstance.Last().gameObject;
    }

    [Fact]
    public void PrizeChestCyclesTheFortyItemsStopsOnTheLastAndCloses()
    {
        Login();
        // Sends forty item ids: thirty-nine cycling 0 to 9, then 7 last, so the chest is expected
        // to stop on item 7.
        Server.Send(MessageID.OpenPrizeChest, Enumerable.Range(0, 39).Select(i => (object)(i % 10)).Append(7).ToArray());
        FramesUntil(() => Find("PrizeChest_ItemSprite").activeSelf);
        GameHost.Frames(9 * 60); // 0.5 s lid, then 8.25 s of steps
        Assert.Equal(Vector3.one, Find("PrizeChest_GlowSpot").transform.localScale); // grown from 0
        Assert.True(Find("PrizeChest_Confetti").activeSelf);
        Assert.Equal("7", Find("PrizeChest_ItemSprite").GetComponent<Renderer>().material.mainTexture.name);
        Assert.NotNull(UIManager.Instance.RenderItem(7)); // the inventory can still show the item the chest showed

        // 302 more frames, by which time the chest has closed and hidden both its item and its
        // confetti.
        GameHost.Frames(5 * 60 + 2);
        Assert.False(Find("PrizeChest_ItemSprite").activeSelf);
        Assert.False(Find("PrizeChest_Confetti").activeSelf);
    }

    [Fact]
    public void FountainGameStoreAndPetKeySendTheirCommands()
    {
        Login();
        Open("PriralixFlipFountainCanvas");
        // The error count is noted so the test can check that the non-numeric entry raised
        // nothing.
        int errors = StandIn.Errors.Count;
        Run("type countInputField ten");
        Run("click flipButton_PriralixFlipFountainScreen"); // not a number: nothing is sent, and nothing fails
        Assert.Equal(errors, StandIn.Errors.Count);
        Run("type countInputField 25");
        SendsChat("click flipButton_PriralixFlipFountainScreen", "/fountain 25");
        Open("PriralixUI");
        SendsChat("click Game_Store", "/gamestore");
        SendsChat("key P", "/pickuppet");
    }

    [Fact]
    public void CryptoDropHomesInOnThePlayerAndReportsItsCollection()
    {
        Login();
        var drop = SendDrop(8f);
        var m = Received("FractionalCryptoCollection");
        Assert.Equal(new[] { "0", "0" }, m.Fields); // player 0, PRIRALIX
        // A destroyed Unity object tests as false, so this checks that the drop was removed once
        // it was collected.
        Assert.False(drop);
        Assert.Empty(Client.Instance.DroppedCryptoInInstance);
    }

    [Fact]
    public void WalletOpensOnPriralixAndSwitchesTheCoinShown()
    {
        Login();
        Run("action Pause");
        Run("click ButtonWallet_EscapeMenu");
        Assert.Equal("Priralix", Text("CryptoWallet_Heading"));

        Run("click CryptoWallet_Bitcoin_Button");
        GameHost.Frames(20);
        Assert.Equal("Bitcoin", Text("CryptoWallet_Heading"));
        Assert.Equal("Bitcoin", Find("CryptoWallet_CurrencyIcon").GetComponent<Image>().sprite.name);
        // The chosen coin's button is at full scale and alpha, while the other button is shrunk
        // and faded to half.
        Assert.Equal((1f, 1f), (Find("CryptoWallet_Bitcoin_Button").transform.localScale.x, Find("CryptoWallet_Bitcoin_Button").GetComponent<Image>().color.a));
        Assert.Equal((0.5f, 0.5f), (Find("CryptoWallet_Priralix_Button").transform.localScale.x, Find("CryptoWallet_Priralix_Button").GetComponent<Image>().color.a));

        Run("click CryptoWallet_Return_Button");
        Assert.False(Find("CryptoWallet").activeSelf);
    }

    // Rules the jobs rest on.

    [Fact]
    public void PetKeyIsIgnoredWhileAMenuIsOpen()
    {
        Login();
        Run("action Pause");
        Run("click ButtonWallet_EscapeMenu");
        Run("key P");
        GameHost.Frames(20, true);
        // The pet key is pressed while the wallet menu is open, so no /pickuppet line should reach
        // the server.
        Assert.Equal(0, Count("/pickuppet"));
    }

    [Fact]
    public void DropBeyondSixteenUnitsStaysAndEnteringALobbyClearsDrops()
    {
        Login();
        // At x 30 the drop is farther than sixteen units from the player at the origin, so it is
        // expected to stay where it is.
        var drop = SendDrop(30f);
        GameHost.Frames(30, true);
        Assert.Equal(30f, drop.transform.position.x);
        Server.Send(MessageID.EnterLobby);
        // Entering a lobby should destroy the drop and empty the client's list of drops.
        FramesUntil(() => !drop);
        Assert.Empty(Client.Instance.DroppedCryptoInInstance);
    }

    [Fact]
    public void CurrencyIconSitsAtTheLeftEdgeOfTheBalancePlusItsOffset()
    {
        Login();
        Run("action Pause");
        Run("click ButtonWallet_EscapeMenu");
        Server.Send(MessageID.SendFrame, new LongString("CryptoWallet_Balance"), new LongString("12.5"));
        FramesUntil(() => Text("CryptoWallet_Balance") == "12.5");
        GameHost.Frames(1);
        // 4 characters at 18 units (half of font size 36) = 72 wide, centred at 0: left edge -36, offset -20.
        Assert.Equal(-56f, ((RectTransform)Find("CryptoWallet_CurrencyIcon").transform).anchoredPosition.x);
    }
}
