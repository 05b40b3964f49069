using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started from the example's scene with Alice (user 1) logged in and both hands spawned.
public abstract class GameTest
{
    protected readonly Host host = new Host();

    protected GameTest()
    {
        Run("join 1", "wait 0.5");
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines) host.Run(line);
    }

    protected static PlayerAttributesManager Player => PlayerAttributesManager.attributeAuthority;
    protected static PlayerInventory Inventory => Player.GetInventory();
    protected static VRPlayerController Controller => Player.GetComponent<VRPlayerController>();
    protected static PlayerPickupManager RightPickup => Controller.GetRightHand().GetComponent<PlayerPickupManager>();
    protected static string Feedback => Player.GetComponentInChildren<Text>().text;
    protected static string RightTooltip => Controller.GetRightHand().GetComponentInChildren<Text>().text;
    protected static string Material(string name) => Host.Find(name).GetComponent<Renderer>().material.name;

    protected static int Count(string itemName) =>
        Enumerable.Range(0, 12).Count(i => Inventory.Get(i / 3, i % 3)?.item_name == itemName);

    protected static UISlot Slot(string path) => Host.Find(path).GetComponent<UISlot>();

    // Opens the inventory, takes the item of slot RC into the right hand (the trigger stays held),
    // closes the menu and brings the hand back to its start.
    protected void TakeRight(string slot)
    {
        Run("press right menu", "release right menu", "wait 0.1", "move right to PlayerUI(Clone)/Inventory/Slot" + slot, "wait 0.1",
            "press right trigger", "wait 0.1", "press right menu", "release right menu", "move right 0.25 1.2 0.3", "wait 0.1");
    }
}
