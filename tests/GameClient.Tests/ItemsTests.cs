extern alias server;
using System;
using System.Linq;
using server::GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these session tests never overlap.
/// </summary>
[Collection("port 3194")]
public class ItemsTests : SessionTest
{
    // Slots 0-11 hold ids 0-9, 0, 0 (three rifles); quick slots 18 and 19 a grenade and a healing heart.
    private static readonly int[] Ids = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, -1, -1, -1, -1, -1, -1, 2, 8, -1, -1, -1, -1 };

    /// <summary>Logged in and alive (message 45), so the player's keys are read.</summary>
    private void LoginAlive()
    {
        // Logging in alone is not enough: the player's keys are read only once the
        // MainPlayerUpdate below has made IsAlive true.
        Login();
        Server.Send(MessageID.MainPlayerUpdate, 0f, 0f, (byte)0, 0, 100, "", 0, 0);
        FramesUntil(() => Player.Instance.IsAlive());
    }

    private void FillInventory(bool open = true)
    {
        // The message is the 24 ids followed by 24 counts, where each filled slot counts 1 and
        // each -1 slot counts 0, giving 48 fields.
        Server.Send(MessageID.UpdateInventory, Ids.Concat(Ids.Select(id => id == -1 ? 0 : 1)).Cast<object>().ToArray());
        FramesUntil(() => InventoryManager.Instance.inventoryItems[0] == 0);
        if (open) Open("inventory");
    }

    private void Open(string name)
    {
        // The trailing 1 shows the screen; sending 0 instead hides it, as the heading test does.
        Server.Send(MessageID.OpenInterface, new LongString(name), 1);
        // Only the inventory's object name differs from the interface name sent, so every other
        // screen is found by that name.
        FramesUntil(() => Find(name == "inventory" ? "Inventory" : name).activeSelf);
        GameHost.Frames(1); // Start runs on the frame after the screen shows
    }

    /// <summary>Runs a command and returns the next message of that name the server gets.</summary>
    private ReceivedMessage Next(string name, string command)
    {
        // Counting first keeps an earlier message of the same name from being taken as this
        // command's answer; the wait ends as soon as the count grows.
        int before = Server.Received.Count(m => m.Name == name);
        Run(command);
        FramesUntil(() => Server.Received.Count(m => m.Name == name) > before);
        return Server.Received.Last(m => m.Name == name);
    }

    private string Chat(string command) => Next("ChatMessage", command)["text"];

    private static string Fields(ReceivedMessage m) => string.Join(" ", m.Fields);

    [Fact]
    public void InventoryHoverShowsStatsAndClickDragShiftClickAndKeysSendTheirMessages()
    {
        LoginAlive();
        FillInventory();

        // Slot 0 holds id 0 (a rifle), so hovering it asks for the trackers of item 0.
        Assert.Equal("0", Next("ForgWeaponTrackers", "hover inventory_item_0")["itemId"]);
        Assert.Contains("RIFLE</B>: <COLOR=#FFFFFF>AN AUTOMATIC RIFLE.", Text("Inventory_inspect"));
        Assert.Contains("Rifle Stats", Text("WeaponStats_Name"));
        Assert.Equal("40.0", Text("Stat_Damage_Value"));
        GameHost.Frames(15); // the bars fill over 0.2 s
        float Fill(string name) => Find(name).GetComponent<Image>().fillAmount;
        // 40 damage and 30 rounds now, 60 and 40 at the next level
        Assert.Equal((0.08f, 0.12f, 0.3f, 0.4f), (Fill("Stat_Damage_Base"), Fill("Stat_Damage_Upgraded"), Fill("Stat_MagSize_Base"), Fill("Stat_MagSize_Upgraded")));
        Run("unhover inventory_item_0");

        // Slot 2 holds id 2, so both fields read 2.
        Assert.Equal("2 2", Fields(Next("ClickItem", "click inventory_item_2")));
        Assert.Equal("0 5 0", Fields(Next("MoveItem", "drag inventory_item_0 slot5")));
        Assert.Equal("1 1", Fields(Next("DropItem", "drag inventory_item_1 none")));
        // Shift-click drops the item just as dragging onto nothing does; slot 3 holds id 3.
        Assert.Equal("3 3", Fields(Next("DropItem", "shiftclick inventory_item_3")));

        Run("action Inventory");
        // Once the inventory action has run, Alpha2 uses the second quick slot, 19, which holds id
        // 8.
        Assert.Equal("8 19", Fields(Next("ClickItem", "key Alpha2")));
    }

    [Fact]
    public void EquipmentOfTheLocalPlayerFillsTheSlotsAndAClickUnequips()
    {
        Login();
        Open("inventory");
        // The 3 lands in equipment slot 1, which matches getItemSlot(3) returning 1 in
        // ItemDefTests.
        Server.Send(MessageID.AppearanceUpdate, -1, "Character_Angus", 0, 3, -1, -1, -1, -1);
        FramesUntil(() => InventoryManager.Instance.equipmentItems[1] == 3);

        Assert.Equal(Color.white, Find("equipment_item_1").GetComponent<Image>().color);
        Assert.Equal("1", Next("UnequipItem", "click equipment_item_1")["slot"]);
    }

    [Fact]
    public void GroundItemNextToThePlayerIsPickedUpWithInteract()
    {
        LoginAlive();
        // The interact prompt naming the Rifle shows the client has placed the ground item before
        // Interact is run.
        Server.Send(MessageID.UpdateGroundItems, 2, 0, 0, 0, 8, 30, 30);
        FramesUntil(() => Text("ItemInteractMessage").Contains("Rifle"));

        Assert.Equal("0 0 0", Fields(Next("PickupItem", "action Interact")));
        Assert.NotNull(GameObject.Find("8").GetComponentInChildren<ParticleSystem>());
    }

    [Fact]
    public void TheInventoryShowsItsHeadingAndBackgroundExceptOverTheVault()
    {
        LoginAlive();
        Open("inventory");
        Assert.True(Find("InventoryBanner").activeSelf);
        // The alpha is compared to three decimal places; over the vault it drops to exactly 0.
        Assert.Equal(0.957f, Find("InventoryBackground").GetComponent<Image>().color.a, 3);
        Server.Send(MessageID.OpenInterface, new LongString("inventory"), 0);
        FramesUntil(() => !Find("Inventory").activeSelf);
        Open("BankVaultCanvas");
        Open("inventory");
        Assert.False(Find("InventoryBanner").activeSelf);
        Assert.Equal(0f, Find("InventoryBackground").GetComponent<Image>().color.a);
    }

    [Fact]
    public void BankVaultShowsItemsAndDragMovesClickWithdrawsExitCloses()
    {
        Login();
        Open("BankVaultCanvas");
        // The message holds 25 ids (4, 8, then 23 empty) followed by 25 counts (20, 3, then 23
        // zeros).
        Server.Send(MessageID.UpdateBankVault, new[] { 4, 8 }.Concat(Enumerable.Repeat(-1, 23)).Concat(new[] { 20, 3 }).Concat(new int[23]).Cast<object>().ToArray());
        FramesUntil(() => Text("Vault_item_0_count") == "20");

        Run("hover Vault_item_0");
        Assert.Equal(" <B>WOOD</B>", Text("Inventory_inspect"));
        Run("unhover Vault_item_0");
        Assert.Equal("1 0", Fields(Next("WithdrawBankItem", "click Vault_item_1")));
        // This is the same MoveItem as an inventory drag, but its last field is 1 rather than 0.
        Assert.Equal("0 3 1", Fields(Next("MoveItem", "drag Vault_item_0 bg_slot_3")));
        Assert.Equal("/closeVault", Chat("click BankVault_ExitVault_Button"));
        Assert.False(Find("BankVaultCanvas").activeSelf);
    }

    [Fact]
    public void ForgeListsItemsWithFourCountsPreviewsTheNextLevelAndSendsForgeAndClose()
    {
        Login();
        FillInventory(open: false);
        // The seven values after the first fill oreCounts 0 to 6, so waiting for index 6 to equal
        // 7 sees the whole message applied.
        Server.Send(MessageID.ForgingData, 4, 100, 0, 0, 0, 0, 0, 7);
        FramesUntil(() => ForgeController.oreCounts[6] == 7);
        Open("ForgeCanvas");

        Assert.Equal("100", Text("ore_count_0"));
        // Only the rifle is listed, even though the inventory also holds items 1 to 9.
        Assert.Equal(new[] { "ForgableItem_0" }, Find("ForgableItems").GetComponentsInChildren<ForgableItem>().Select(f => f.name));
        Assert.Equal("0", Next("ForgWeaponTrackers", "hover ForgableItem_0")["itemId"]);
        Run("click ForgableItem_0");
        Assert.Equal("1", Find("ForgeBigItem").GetComponent<Image>().sprite.texture.name);
        Assert.Equal("/forge 0", Chat("click Forge_Button"));
        Assert.Equal("/closeForge", Chat("click Forge_Exit_Button"));
    }

    [Fact]
    public void ExchangeBuysWithTheSliderSellsThroughThePopupDelistsSearchesAndCloses()
    {
        Login();
        FillInventory();
        Open("WeaponExchangeCanvas");
        Server.Send(MessageID.SellListingExchange, 1, 5, 1, 250);
        Server.Send(MessageID.BuyListingExchange, 1, 7, 3, 100, "bob");
        FramesUntil(() => Find("BuyList").transform.childCount == 1 && Find("SellList").transform.childCount == 1);

        Run("click BuyList/ExchangeElement(Clone)");
        // The listing offers 3 at 100 each; the slider picks 2, and the buy command carries
        // seller, 7, quantity and price.
        Run("set BuyListing_Slider 2");
        Assert.Equal("/buy bob 7 2 100", Chat("click BuyListing_Buy_Button"));

        Run("click inventory_item_4");
        Run("click Exchange_Sell_Button");
        // A price that is not a number keeps the popup open and sends no /sell, which the last
        // assertion checks.
        Run("type ListItem_CostInput ten");
        GameHost.Frames(1);
        Run("click ListItem_List_Button");
        Assert.True(Find("ListItemPopup").activeSelf);
        Run("type ListItem_CostInput 25");
        // Slot 4 holds id 4, so the command reads item 4, 1, price 25.
        Assert.Equal("/sell 4 1 25", Chat("click ListItem_List_Button"));

        Run("click SellList/ExchangeElement(Clone)");
        Assert.Equal("/delist 5 1 250", Chat("click Exchange_Delist_Button"));
        // The trailing space is trimmed from the search text that is sent.
        Run("type Exchange_SearchInput rifle ");
        Assert.Equal("/search rifle", Chat("click Exchange_Search_Button"));
        Assert.Equal("/closeExchange", Chat("click Exchange_Exit_Button"));
        Assert.DoesNotContain(Server.Received, m => m.Name == "ChatMessage" && m["text"].StartsWith("/sell 4 1 ten"));
    }

    [Fact]
    public void ForgeCountAddsOreOfTheTierThePassAndForgeableCopies()
    {
        var inventory = InventoryManager.Instance;
        inventory.updateInventory(Ids, new int[24]);
        ForgeController.siegePassTier = 3;
        ForgeController.oreCounts[1] = 99;
        // Item 0 counts its three rifle copies in slots 0, 10 and 11.
        Assert.Equal(3, inventory.GetForgableItemCount(0));
        Assert.Equal(1, inventory.GetForgableItemCount(1));
        ForgeController.siegePassTier = 4;
        ForgeController.oreCounts[1] = 100;
        // Raising the tier and ore from 3 and 99 to 4 and 100 lifts item 1's count from 1 to 3.
        Assert.Equal(3, inventory.GetForgableItemCount(1));
        Assert.Equal(1, inventory.GetForgableItemCount(8)); // not forgeable: its copies don't count
        Assert.Equal(0, inventory.GetForgableItemCount(-1)); // an empty slot's id has no config
    }

    [Fact]
    public void TheVaultOpenedBeforeItsContentsArriveIsEmpty()
    {
        Login();
        Open("BankVaultCanvas");
        // With no UpdateBankVault received, slot 5 has no item, so hover shows nothing and a click
        // withdraws nothing.
        Run("hover Vault_item_5");
        Assert.Equal("", Text("Inventory_inspect"));
        Run("click Vault_item_5");
        GameHost.Frames(10, true);
        Assert.DoesNotContain(Server.Received, m => m.Name == "WithdrawBankItem");
    }

    [Fact]
    public void ReleaseOnTheSameSlotOrOffASlotSendsNoMoveAndTheVaultBlocksDrops()
    {
        Login();
        FillInventory();
        // Releasing on the start slot, on a non-slot object, and over nothing while the vault is
        // open must each send neither MoveItem nor DropItem.
        Run("drag inventory_item_0 slot0");
        Run("drag inventory_item_0 InventoryBanner");
        Open("BankVaultCanvas");
        Run("drag inventory_item_0 none");
        GameHost.Frames(20, true);
        Assert.DoesNotContain(Server.Received, m => m.Name == "MoveItem" || m.Name == "DropItem");
    }
}

public class ItemDefTests
{
    /// <summary>
    /// ItemDef is read straight from its instance, with no game session.
    /// </summary>
    private readonly ItemDef items = ItemDef.GetInstance();

    [Fact]
    public void MaxStackOfMinusOneIsNotStackableAndNoItemIsNeither()
    {
        Assert.False(items.isStackable(0));
        Assert.True(items.isStackable(4));
        Assert.False(items.isStackable(-1));
    }

    [Fact]
    public void WearSlotOfMinusOneIsNotWearable()
    {
        Assert.True(items.isWearable(3));
        Assert.Equal(1, items.getItemSlot(3));
        Assert.False(items.isWearable(8));
        Assert.Equal(-1, items.getItemSlot(-1));
    }

    [Fact]
    public void OnlyForgeableItemsShowALevelCountedFromOne()
    {
        // Forgeable item 1 shows a formatted Level 2 label, while item 8, not forgeable, gives an
        // empty string.
        Assert.Equal("[<color=#FFFFFF><b>Level 2</b></color>]", items.getItemLevel(1));
        Assert.Equal("", items.getItemLevel(8));
        Assert.True(items.isThrowable(2));
    }
}
