/*
 * Checks the refusals and edge cases behind the features: inventory filling and all-or-nothing
 * removal, server commands given bad cells, full hands or an object that is not a hand, and pickup
 * locks. It also covers swing speed and cooldown, full inventories, regrowth timers, smelting that
 * can't be paid for, and loading a player without a usable id. Several tests call the command
 * methods, the inventory or the smelting output directly instead of going through controller
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : GameTest
{
    /// <summary>
    /// Looks the item up by name in the game database; an unknown name gives null.
    /// </summary>
    static Item ItemNamed(string name) => OdysseyDBM.odbm.GetItemByName(name);

    [Fact]
    public void TheInventoryFillsRowByRowAndRemovesIngredientsAllOrNothing()
    {
        // A new inventory has 12 cells, in 4 rows of 3, filled row by row, and Add returns how
        // many items it placed. The 11 tins fill (0, 0) through (3, 1), so only 1 of the 3 coppers
        // fits, in (3, 2), and a further copper gets 0.
        PlayerInventory inventory = new PlayerInventory();
        Item tin = ItemNamed("OreTin"), copper = ItemNamed("OreCopper");
        Assert.Equal(11, inventory.Add(tin, 11));
        Assert.Equal("OreTin", inventory.Get(3, 1).item_name);
        Assert.Null(inventory.Get(3, 2));
        Assert.Equal(1, inventory.Add(copper, 3));
        Assert.Equal(0, inventory.Add(copper, 1));

        // The list asks for two coppers but only one is held, so removal fails and none of the 11
        // tins is taken.
        Assert.False(inventory.RemoveItems(new LinkedList<Item>(new[] { tin, copper, copper })));
        Assert.Equal(11, Enumerable.Range(0, 12).Count(i => tin.Equals(inventory.Get(i / 3, i % 3))));
        // This pair can be paid, so the tin in the first cell, (0, 0), and the copper in (3, 2)
        // both go.
        Assert.True(inventory.RemoveItems(new LinkedList<Item>(new[] { copper, tin })));
        Assert.Null(inventory.Get(0, 0));
        Assert.Null(inventory.Get(3, 2));
    }

    [Fact]
    public void TheServerRefusesBadSlotsAndFullHands()
    {
        NetworkInstanceId hand = Controller.GetRightHand().GetComponent<NetworkIdentity>().netId;
        // Row 4 is outside the four rows, and Alice holds nothing in cell (3, 0), so neither
        // command gives the hand anything.
        Player.CmdTakeItemFromInventory(hand, 4, 0);
        Player.CmdTakeItemFromInventory(hand, 3, 0);
        Assert.Null(RightPickup.GetHoldingObject());

        // The first take puts the wooden pickaxe in the hand. The second is refused because the
        // hand is full, so the stone pickaxe stays in (0, 1).
        Player.CmdTakeItemFromInventory(hand, 0, 0);
        Player.CmdTakeItemFromInventory(hand, 0, 1);
        Assert.Equal("PickaxeWood(Clone)", RightPickup.GetHoldingObject().name);
        Assert.Equal("PickaxeStone", Inventory.Get(0, 1).item_name);

        // Placing into the occupied cell (0, 1) is refused, and so is placing with the
        // controller's id, which is not a hand. The pickaxe therefore stays held and (0, 0) stays
        // empty.
        Player.CmdPlaceItemInInventory(hand, 0, 1);
        Player.CmdPlaceItemInInventory(Controller.GetComponent<NetworkIdentity>().netId, 0, 0);
        Assert.Null(Inventory.Get(0, 0));
        Assert.NotNull(RightPickup.GetHoldingObject());
    }

    [Fact]
    public void AnObjectThatCannotBePickedUpStaysAndAHeldOneIsNotTakenByTheOtherHand()
    {
        TakeRight("00");
        Run("release right trigger", "wait 2", "move right to PickaxeWood(Clone)", "wait 0.1");
        // With pickup switched off, the trigger takes nothing. Once pickup is switched back on,
        // the right hand takes the pickaxe, and the left hand, moved to the same spot, can't take
        // it away from the right.
        Host.Find("PickaxeWood(Clone)").GetComponent<Pickupable>().SetCanBePickedUp(false);
        Run("press right trigger");
        Assert.Null(RightPickup.GetHoldingObject());
        Run("release right trigger");

        Host.Find("PickaxeWood(Clone)").GetComponent<Pickupable>().SetCanBePickedUp(true);
        Run("press right trigger");
        host.left.transform.position = host.right.transform.position;
        Run("wait 0.1", "press left trigger");
        Assert.Null(Controller.GetLeftHand().GetComponent<PlayerPickupManager>().GetHoldingObject());
    }

    [Fact]
    public void TheTooltipHidesOnLeavingAndOnPickup()
    {
        Run("press right menu", "release right menu", "wait 0.1", "move right to PlayerUI(Clone)/Inventory/Slot01", "wait 0.1");
        // Moving away clears the tooltip, hovering again brings it back, and picking the item up
        // clears it.
        Run("move right 0.25 1.2 0.3", "wait 0.1");
        Assert.Equal("", RightTooltip);
        Run("move right to PlayerUI(Clone)/Inventory/Slot01", "wait 0.1");
        Assert.Equal("PickaxeStone", RightTooltip);
        Run("press right trigger");
        Assert.Equal("", RightTooltip);
    }

    [Fact]
    public void MiningRefusesWeakPickaxesSlowAndQuickSwingsAndAnnouncesLevels()
    {
        TakeRight("00");
        // The wooden pickaxe is refused on the copper rock.
        Run("swing right CopperRock 5", "wait 0.1");
        Assert.Contains("You need a better pickaxe to mine this ore!", Feedback);

        // A slow swing doesn't hit, so the gather cooldown hasn't started.
        Run("move right 0.25 1.2 0.3", "swing right TinRock 0.5", "wait 0.1");
        Assert.True(Controller.GetComponent<PlayerGatherCooldown>().CanGather());
        // After one good hit on the tin, a second contact 0.02 s later falls inside the cooldown
        // and is refused.
        Run("move right 0.25 1.2 0.3", "swing right TinRock 5", "move right 0.6 1.2 0.6", "wait 0.02", "move right to TinRock", "wait 0.1");
        Assert.Contains("You are swinging too quickly!", Feedback);

        // Starting from 8 experience, one tin ore adds 3, and 8 + 3 = 11 reaches mining level 2.
        Player.GetExperience().exp_mining = 8;
        Run("move right 0.25 1.2 0.3");
        for (int i = 0; i < 4; i++) Run("swing right TinRock 5");
        Run("wait 0.1");
        Assert.Equal(11, Player.GetExperience().exp_mining);
        Assert.Contains("Your mining skill is now level 2!", Feedback);
    }

    [Fact]
    public void AFullInventoryDropsTheOreAndGivesNoExperience()
    {
        TakeRight("00");
        // Adding 12 coal fills every free cell around Alice's two tins, so the mined ore can't be
        // stored. It lands in the world as one unparented OreTin, no experience is given, and the
        // rock is still used up.
        Inventory.Add(ItemNamed("Coal"), 12);
        for (int i = 0; i < 5; i++) Run("swing right TinRock 5");
        Run("wait 0.1");
        Assert.Equal(2, Count("OreTin"));
        Assert.Single(Engine.Objects, g => g.name == "OreTin(Clone)" && g.transform.parent == null);
        Assert.Equal(0, Player.GetExperience().exp_mining);
        Assert.Equal("Bare", Material("TinRock"));
    }

    [Fact]
    public void TheTreeTurnsToAStumpWhenItsLogsRunOutAndGrowsBack()
    {
        TakeRight("02");
        // Calls the chop command directly with the tree's and the axe's ids every 0.02 s until the
        // tree's renderer hides. The cap of 1000 ends the loop if the tree never falls, and the
        // hit count is only checked within a range.
        NetworkInstanceId tree = Host.Find("Tree").GetComponent<NetworkIdentity>().netId;
        NetworkInstanceId axe = RightPickup.GetHoldingObject().GetComponent<NetworkIdentity>().netId;
        int hits = 0;
        while (Host.Find("Tree").GetComponent<MeshRenderer>().enabled && hits++ < 1000)
        {
            Controller.CmdChop(4, tree, axe);
            Run("wait 0.02");
        }
        Assert.InRange(hits, 130, 260);
        // The stump shows in the tree's place, and after 15 s the tree is back and the stump is
        // hidden.
        Assert.True(Host.Find("Tree/Stump").GetComponent<MeshRenderer>().enabled);
        Run("wait 15.1");
        Assert.True(Host.Find("Tree").GetComponent<MeshRenderer>().enabled);
        Assert.False(Host.Find("Tree/Stump").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void AHarvestedPlantGivesNothingUntilItRegrows()
    {
        TakeRight("10");
        // The first four hits harvest one herb, and the next four fall on the harvested plant and
        // give nothing. After 10 s the plant has regrown, and four more hits give a second herb.
        for (int i = 0; i < 8; i++) Run("swing right Plant 2");
        Assert.Equal(1, Count("Herb"));
        Run("wait 10");
        for (int i = 0; i < 4; i++) Run("swing right Plant 2");
        Assert.Equal(2, Count("Herb"));
    }

    [Fact]
    public void SmeltingRefusesWhatTheInventoryCannotPayFor()
    {
        Run("move right to Smelter", "wait 0.1", "press right trigger", "release right trigger", "move right 0 1.2 0", "wait 0.1");
        Run("move right to SmeltingUI(Clone)/Catalogue/Slot00", "wait 0.1");
        // Three tin ingots are queued from the first catalogue slot. With only two tin ores, the
        // confirm takes nothing, makes no ingot and keeps all three in the queue.
        for (int i = 0; i < 3; i++) Run("press right trigger", "release right trigger");
        Run("move right to SmeltingUI(Clone)/Confirm", "wait 0.1", "press right trigger");
        Assert.Equal(2, Count("OreTin"));
        Assert.Equal(0, Count("IngotTin"));
        Assert.Equal(3, Host.Find("SmeltingUI(Clone)/Output").GetComponent<UISlotManager>().GetItems().Count);
        // CheckRecipes throws a plain Exception for a list of one tin ore; Assert.Throws wants
        // exactly that type.
        Assert.Throws<Exception>(() => Controller.CheckRecipes(new LinkedList<Item>(new[] { ItemNamed("OreTin") })));
    }

    [Fact]
    public void TheSmeltingOutputCommitsAgainstTheInventoryItIsGiven()
    {
        Run("move right to Smelter", "wait 0.1", "press right trigger", "wait 0.1");
        // The output's inventory is swapped for a fresh one, so the commit is checked against that
        // inventory alone.
        SmeltingOutput output = Host.Find("SmeltingUI(Clone)/Output").GetComponent<SmeltingOutput>();
        output.AddOutputItem(ItemNamed("IngotSteel"));
        output.AddOutputItem(ItemNamed("IngotTin"));
        output.inventory = new PlayerInventory();
        output.inventory.Add(ItemNamed("OreIron"));
        // The commit is all or nothing: iron alone, then iron with coal, fail and keep every ore.
        // With tin added it succeeds, all three ores go, and the two ingots fill cells (0, 0) and
        // (0, 1) in queue order.
        Assert.False(output.CmdCommit());
        Assert.Equal("OreIron", output.inventory.Get(0, 0).item_name);

        output.inventory.Add(ItemNamed("Coal"));
        Assert.False(output.CmdCommit());
        Assert.Equal("OreIron", output.inventory.Get(0, 0).item_name);
        Assert.Equal("Coal", output.inventory.Get(0, 1).item_name);

        output.inventory.Add(ItemNamed("OreTin"));
        Assert.True(output.CmdCommit());
        Assert.Equal("IngotSteel", output.inventory.Get(0, 0).item_name);
        Assert.Equal("IngotTin", output.inventory.Get(0, 1).item_name);
        Assert.Null(output.inventory.Get(0, 2));
    }

    [Fact]
    public void LoggingInNeedsAUserId()
    {
        // A player spawned from the prefab has no user id yet, so loading throws, and setting the
        // text "null" as the id makes it throw as well.
        PlayerAttributesManager stranger = UnityEngine.Object.Instantiate(host.network.playerPrefab).GetComponent<PlayerAttributesManager>();
        Assert.Throws<Exception>(() => stranger.LoadFromDB());
        stranger.SetUserId("null");
        Assert.Throws<Exception>(() => stranger.LoadFromDB());
    }
}
