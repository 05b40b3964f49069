using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The inventory menu, loaded from the "PlayerUI" prefab.
/// </summary>
public class PlayerMenuManager : MenuManager {
	// The inventory slot in the UI is responsible for controlling the various
	// slots in the inventory, the equipment, the license, etc.
	private InventorySlotManager inventoryManager;

	// OnAfterClientStart gets a reference to our inventory manager so that we can populate it with items.
	protected override void OnAfterClientStart() {
		inventoryManager = uiGameObject.GetComponentInChildren<InventorySlotManager> ();
		// Runs from the base OnStartLocalPlayer after uiGameObject is created, so the prefab must
		// contain an InventorySlotManager.
		inventoryManager.SetInventory (playerController.GetPlayerAttributesManager ().GetInventory());

		// Right now we'll just repopulate the inventory every time it changes.
		playerController.GetPlayerAttributesManager().AddAttributeUpdateCallback(OnAttributesUpdates);
	}

	// OnTriggerPressDetected is uhh on trigger pressed detected I choose to fire these events
	// on trigger press not press and release because VR
	protected override void OnTriggerPressDetected(Interactable obj, PlayerInteractionManager player, UICollisionListener collision) {
		// Currently we only support UISlots.
		if (!(collision is UISlot)) {
			// `is` is false for null, so a press while the hand overlaps nothing also ends here.
			return;
		}

		UISlot inventorySlot = (UISlot)collision;

		int row = inventorySlot.GetRow ();
		int col = inventorySlot.GetCol ();

		// The NetworkIdentity on the pressing hand's interaction manager is sent along with the
		// slot's row and column.
		NetworkIdentity id = player.GetComponent<NetworkIdentity> ();

		// We always start out take operations here.
		// Server calls do the approriate checking to prevent bypasses and then
		// updates the UI for everyone.
		playerController.GetPlayerAttributesManager ().CmdTakeItemFromInventory (id.netId, row, col);
	}

	// OnBeforeObjectDrop is called when we have an object that is being dropped
	// for something in the menu to handle.
	protected override void OnBeforeObjectDrop(PlayerPickupManager pickup, UICollisionListener collision, Interactable.Action action)  {
		// Currently we only support UISlots.
		if (!(collision is UISlot)) {
			return;
		}

		// Get our row and column, plus our network id and forward the call.
		UISlot inventorySlot = (UISlot)collision;

		int row = inventorySlot.GetRow ();
		int col = inventorySlot.GetCol ();

		// Uses the NetworkIdentity on the pickup manager's object, not on the item.
		NetworkIdentity id = pickup.GetComponent<NetworkIdentity> ();

		// Server calls do the approriate checking to prevent bypasses and then
		// updates the UI for everyone.
		playerController.GetPlayerAttributesManager ().CmdPlaceItemInInventory (id.netId, row, col);
	}

	// OnBeforeMenuShown allows us to refresh data before the menu is
	// actually drawn for the user.
	protected override void OnBeforeMenuShown() {
		// Repopulates on every open, so the slots match the inventory even if an update arrived
		// while hidden.
		OnAttributesUpdates ();
	}

	// GetMenuName returns the player UI save path.
	protected override string GetMenuName() {
		// Resources path of the prefab.
		return "PlayerUI";
	}

	// OnAfterMenuPressed is called after the player presses
	// the menu button. We open the UI here.
	protected override void OnAfterMenuPressed() {
		// Do not call base.OnAfterMenuPressed() since we provide multiple ways
		// of getting into this menu.

		// Only open if we are local player.
		if (!isLocalPlayer)
			return;

		// Toggles rather than calling the base, so the same button both opens and closes this
		// menu.
		ToggleMenu ();
	}

	// OnAttributesUpdates is called when we need to refresh the players inventory.
	internal void OnAttributesUpdates() {
		// Only call on local player.
		if (!isLocalPlayer) {
			return;
		}

		// Rebuilds the slots from the inventory set in OnAfterClientStart.
		inventoryManager.Populate ();
	}
}
