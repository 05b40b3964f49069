/*
 * Drives whole features through the host's text commands on top of GameTest's logged-in Alice:
 * pressing, releasing and moving the controllers and the head, swinging a hand at a named object
 * and waiting in seconds. Each test then checks the player's data, inventory, held objects and UI
 * text. Inventory cells are read as Get(row, column), and the menu's slots are named by the same
 * two digits, so Slot31 is cell (3, 1). Several tests start from TakeRight, which leaves an item
 * in the right hand with its trigger still held.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job, each run through the example's scene and commands.
public class JobTests : GameTest
{
    [Fact]
    public void HostStartLogsThePlayerInAndSpawnsBothHandsOnTheControllers()
    {
        // The name, the title, the starting pickaxe in cell (0, 0) and the equipped helmet all
        // come from Alice's rows in the database.
        Assert.Equal("Alice", Player.GetUsername());
        Assert.Equal("Miner of the Hills", Player.GetTitle());
        Assert.Equal("PickaxeWood", Inventory.Get(0, 0).item_name);
        Assert.Equal(Armor.ARMOR_HELMET, Player.GetArmor().equipped[Armor.ARMOR_HELMET].armor_type);
        // Joining parents the player to the host's head object and each hand to its controller
        // object, and the controller's own model is then hidden.
        Assert.Same(host.head.transform, Player.transform.parent);
        Assert.Same(host.right.transform, Controller.GetRightHand().transform.parent);
        Assert.Same(host.left.transform, Controller.GetLeftHand().transform.parent);
        Assert.False(host.right.transform.Find("Model").gameObject.activeSelf);
    }

    [Fact]
    public void AnotherPlayerJoinsAndTheNameplatesShowNameAndTitle()
    {
        Run("join 2", "wait 0.1");

        // Bob is the newest manager, so he is the last entry in allManagers.
        PlayerAttributesManager bob = PlayerAttributesManager.allManagers.Last.Value;
        Assert.True(bob.IsReady());
        Assert.Equal("Bob", bob.GetUsername());
        // Single throws unless exactly one plate belongs to Bob and exactly one other plate
        // exists, so these lines also check that there are just two nameplates.
        PlayerInfoManager[] plates = Engine.Objects.Select(g => g.GetComponent<PlayerInfoManager>()).Where(p => p != null).ToArray();
        PlayerInfoManager bobPlate = plates.Single(p => p.GetComponentInParent<PlayerAttributesManager>() == bob);
        PlayerInfoManager ownPlate = plates.Single(p => p != bobPlate);
        // A plate shows the name and the title on two lines, and it is drawn only for the other
        // player, not for the local one.
        Assert.Equal("Bob\nWoodsman", bobPlate.GetComponent<Text>().text);
        Assert.True(bobPlate.GetComponent<MeshRenderer>().enabled);
        Assert.False(ownPlate.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void FeedbackLinesLeaveEachAfterFourSeconds()
    {
        Assert.Equal("Welcome to Sojourn!\nHope you enjoy your stay!\n", Feedback);
        // Each line leaves four seconds after it was added. The welcome lines from t = 0 are still
        // there at t = 3. The line added at t = 3 is still there at t = 4, when the welcome lines
        // are gone, and it is gone itself by t = 7.1.
        Run("wait 3");
        Assert.Contains("Welcome to Sojourn!", Feedback);
        Controller.DisplayClientMessage("OreTin added");
        Run("wait 1");
        Assert.Equal("OreTin added\n", Feedback);
        Run("wait 3.1");
        Assert.Equal("", Feedback);
    }

    [Fact]
    public void AHandPicksUpHoldsDropsAndTossesAnObject()
    {
        TakeRight("00");
        GameObject pickaxe = RightPickup.GetHoldingObject();
        // Releasing the trigger mid-swing lets go of the pickaxe with the hand's motion, so it
        // ends up unparented, with a speed checked loosely around 2.
        Run("swing right Smelter 2", "release right trigger");
        Assert.Null(RightPickup.GetHoldingObject());
        Assert.Null(pickaxe.transform.parent);
        Assert.InRange(pickaxe.GetComponent<Rigidbody>().velocity.magnitude, 1.5f, 2.5f);

        Run("wait 2");
        // After two seconds the pickaxe has fallen to the ground at y = 0, where the hand picks it
        // up again by its clone name.
        Assert.Equal(0, pickaxe.transform.position.y);
        Run("move right to PickaxeWood(Clone)", "wait 0.1", "press right trigger");
        Assert.Same(pickaxe, RightPickup.GetHoldingObject());
        Assert.Same(Controller.GetRightHand().transform, pickaxe.transform.parent);
    }

    [Fact]
    public void TheTooltipNamesTheTouchedItemForThreeSeconds()
    {
        Run("press right menu", "release right menu", "wait 0.1", "move right to PlayerUI(Clone)/Inventory/Slot01", "wait 0.1");
        Assert.Equal("PickaxeStone", RightTooltip);
        // At 2.4 s the tooltip still shows; by 3.0 s it has cleared.
        Run("wait 2.4");
        Assert.Equal("PickaxeStone", RightTooltip);
        Run("wait 0.6");
        Assert.Equal("", RightTooltip);
    }

    [Fact]
    public void TheInventoryMenuShowsTakesStoresAndCloses()
    {
        Run("press right menu", "release right menu", "wait 0.1");
        GameObject menu = Host.Find("PlayerUI(Clone)");
        Assert.True(menu.activeSelf);
        Assert.Equal("AxeWood", Slot("PlayerUI(Clone)/Inventory/Slot02").GetItem().itemName);

        // Taking from Slot02 empties cell (0, 2) and the slot, and the hand holds a spawned copy
        // of the axe.
        Run("move right to PlayerUI(Clone)/Inventory/Slot02", "wait 0.1", "press right trigger", "wait 0.1");
        Assert.Null(Inventory.Get(0, 2));
        Assert.Equal("AxeWood(Clone)", RightPickup.GetHoldingObject().name);
        Assert.False(Slot("PlayerUI(Clone)/Inventory/Slot02").HasItem());

        // Letting go over Slot31 stores the axe in cell (3, 1) and shows it in that slot.
        Run("move right to PlayerUI(Clone)/Inventory/Slot31", "wait 0.1", "release right trigger", "wait 0.1");
        Assert.Equal("AxeWood", Inventory.Get(3, 1).item_name);
        Assert.Null(RightPickup.GetHoldingObject());
        Assert.Equal("AxeWood", Slot("PlayerUI(Clone)/Inventory/Slot31").GetItem().itemName);

        Run("press right menu", "release right menu");
        Assert.False(menu.activeSelf);
        // This press and release reopens the menu, which then closes by itself once the head moves
        // to 0, 1.6, -1.1.
        Run("press right menu", "release right menu", "move head 0 1.6 -1.1", "wait 0.1");
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void MiningTinWithAWoodenPickaxeGivesOreAndExperienceAndTheRockRespawns()
    {
        TakeRight("00");
        // The tin is counted first because Alice already holds some. Five swings at the tin rock
        // give one ore and 3 mining experience.
        int tin = Count("OreTin");
        for (int i = 0; i < 5; i++) Run("swing right TinRock 5");
        Run("wait 0.1");

        Assert.Equal(tin + 1, Count("OreTin"));
        Assert.Equal(3, Player.GetExperience().exp_mining);
        Assert.Contains("OreTin added", Feedback);
        // The mined rock shows its Bare material and gets its own material back within ten
        // seconds.
        Assert.Equal("Bare", Material("TinRock"));
        Run("wait 10");
        Assert.Equal("TinRock", Material("TinRock"));
    }

    [Fact]
    public void ChoppingTheTreeGivesLogsExperienceAndALevel()
    {
        TakeRight("02");
        // Thirteen swings give 10 lumberjacking experience, which reaches level 2, and the assert
        // allows one or two logs.
        for (int i = 0; i < 13; i++) Run("swing right Tree 5");
        Run("wait 0.1");

        Assert.InRange(Count("WoodLog"), 1, 2);
        Assert.Equal(10, Player.GetExperience().exp_lumberjacking);
        Assert.Contains("Your lumberjacking skill is now level 2!", Feedback);
    }

    [Fact]
    public void FourHoeHitsHarvestThePlant()
    {
        // Taking the tool from Slot10 leaves cell (1, 0) as the first empty cell, which is where
        // the herb goes. The menu is closed before swinging, and its slot still shows the herb
        // afterwards.
        TakeRight("10");
        Run("press right menu", "release right menu");
        for (int i = 0; i < 3; i++) Run("swing right Plant 2");
        Assert.Equal(0, Count("Herb"));
        // The first three hits give nothing; the fourth harvests.
        Run("swing right Plant 2");
        Assert.Equal("Herb", Inventory.Get(1, 0).item_name);
        Assert.Equal("Herb", Slot("PlayerUI(Clone)/Inventory/Slot10").GetItem().itemName);
    }

    [Fact]
    public void SmeltingQueuesIngotsAndCommitsThemIntoTheInventory()
    {
        // Pressing and releasing on the smelter opens its menu. Its catalogue lists the five
        // ingots in this order, and its inventory view shows Alice's coal in Slot22.
        Run("move right to Smelter", "wait 0.1", "press right trigger", "release right trigger", "move right 0 1.2 0", "wait 0.1");
        Assert.Equal(new[] { "IngotTin", "IngotCopper", "IngotBronze", "IngotIron", "IngotSteel" },
            Host.Find("SmeltingUI(Clone)/Catalogue").GetComponent<UISlotManager>().GetItems().Select(i => i.item_name));
        Assert.Equal("Coal", Slot("SmeltingUI(Clone)/Inventory/Slot22").GetItem().itemName);

        Run("move right to SmeltingUI(Clone)/Catalogue/Slot02", "wait 0.1");
        // Hovering the third catalogue slot shows bronze's ingredients in the inspector, labelled
        // with the ingot's name.
        Assert.Equal(new[] { "OreTin", "OreCopper" }, Host.Find("SmeltingUI(Clone)/Inspector").GetComponent<UISlotManager>().GetItems().Select(i => i.item_name));
        Assert.Equal("IngotBronze", Host.Find("SmeltingUI(Clone)/Inspector/Label").GetComponent<Text>().text);

        // Two clicks queue two bronze ingots, and clicking Slot01 of the output then takes the
        // second one off.
        Run("press right trigger", "release right trigger", "press right trigger", "release right trigger");
        UISlotManager output = Host.Find("SmeltingUI(Clone)/Output").GetComponent<UISlotManager>();
        Assert.Equal(2, output.GetItems().Count);
        Run("move right to SmeltingUI(Clone)/Output/Slot01", "wait 0.1", "press right trigger", "release right trigger");
        Assert.Single(output.GetItems());

        // Confirming makes the one bronze ingot and spends one tin and one copper, leaving one of
        // the two starting tins and no copper; it also empties the queue.
        Run("move right to SmeltingUI(Clone)/Confirm", "wait 0.1", "press right trigger", "release right trigger");
        Assert.Equal(1, Count("IngotBronze"));
        Assert.Equal(1, Count("OreTin"));
        Assert.Equal(0, Count("OreCopper"));
        Assert.Empty(output.GetItems());
    }
}
