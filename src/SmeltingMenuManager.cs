using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using VRTK;

// SmeltingMenuManager is the main manager for the Smelting UI.
// The smelting UI is specifically for crafting up items using
// recipes.
public class SmeltingMenuManager : MenuManager {
	// Smithing UI features a catalogue, which shows the player
	// what items are available for crafting, an output, which shows
	// the player what items are in the pipeline to be committed,
	// an itemInspector, which shows the player what is needed
	// to make a SourceItem of a certain type, and an inventory of the player's
	// items, for ease of access.
	private SmeltingCatalogue catalogue;
	private SmeltingOutput output;
	private ItemInspectorSlotManager itemInspector;
	private UILabelEditor itemNameLabel;
	private InventorySlotManager inventory;
	private SmeltingConfirmationButton confirmButton;

	private bool _debug = true;

	protected override void OnAfterClientStart() {
		catalogue = uiGameObject.GetComponentInChildren<SmeltingCatalogue> ();
		output = uiGameObject.GetComponentInChildren<SmeltingOutput> ();
		// The queue is given the same inventory object the player attributes return.
		output.inventory = playerController.GetPlayerAttributesManager ().GetInventory ();

		confirmButton = uiGameObject.GetComponentInChildren<SmeltingConfirmationButton> ();
		if (confirmButton == null) {
			// Trigger handling compares against confirmButton on every press, so a missing button
			// is rejected at start.
			throw new System.Exception ("Why don't we have a confirmation button?");
		}

		inventory = uiGameObject.GetComponentInChildren<InventorySlotManager> ();
		inventory.SetInventory (playerController.GetPlayerAttributesManager ().GetInventory());

		// Right now we'll just repopulate the inventory every time it changes.
		playerController.GetPlayerAttributesManager().AddAttributeUpdateCallback(OnAttributesUpdates);

		// Get a reference to the item inspector and get a reference to the label for its
		// name.
		itemInspector = uiGameObject.GetComponentInChildren<ItemInspectorSlotManager> ();
		itemNameLabel = itemInspector.GetComponentInChildren<UILabelEditor> ();
		// The name label stays empty until the first catalogue hover.
		itemNameLabel.Clear ();
	}

	// OnTriggerPressDetected is uhh on trigger pressed detected I choose to fire these events
	// on trigger press not press and release because VR
	protected override void OnTriggerPressDetected(Interactable obj, PlayerInteractionManager player, UICollisionListener collision) {
		// Log all trigger presses in debug mode.
		if (_debug) {
			Debug.Log ("Smithing: Trigger press has been received.");
		}

		// Check for if we are interacting with the confirm button.
		// We must do this before we transform the collision into a UISlot.
		if (obj.gameObject == confirmButton.gameObject) {
			// We want to commit the object to the client's inventory.
			// First, see if it's even possible to craft the item.
			LinkedList<Item> ingredientList = output.GetItems();

			// An empty queue is rejected before any recipe check.
			if (ingredientList.Count == 0) {
				Debug.LogWarning ("The player tried to execute a recipe that has no items!");

				return;
			}

			// If the client thinks we can make the items, have them commit the items,
			// but first ask the server if it's ok.
			if (playerController.CheckRecipes (ingredientList)) {
				playerController.CommitRecipes (ingredientList);
				// The queue is cleared only on success, so after a failed check the player can
				// adjust it and retry.
				output.ClearItems ();

				if (_debug) {
					Debug.Log ("Smithing: Transaction has been committed.");
				}

				return;
			} else {
				if (_debug) {
					Debug.LogWarning ("Smithing: The player cannot make the item with their inventory!");
				}
			}
		}
		
		// Currently we only support UISlots.
		if (!(collision is UISlot)) {
			// A failed confirm also reaches this check. A null collision stops here too.
			return;
		}

		UISlot uiSlot = (UISlot)collision;

		// Check if we are pressing a slot in the catalogue or a slot in the items array.
		if (catalogue.OwnsSlot(uiSlot)) {
			// We need to clone the item found in the slot into an output slot and
			// make the output options available for crafting.
			Item item = uiSlot.GetItem().GetItem();

			if (item == null) {
				return;
			}

			// When every output slot is full, AddItem returns false and nothing is queued.
			output.AddOutputItem (item);

			// Debug.
			if (_debug) {
				Debug.Log ("Smithing: Clicked on catalogue slot.");
			}
		}

		// Pressing a queued item removes it from the queue.
		if (output.OwnsSlot(uiSlot)) {
			// Delete the item in the output slot.
			// Might be a bit difficult if this is a network object, so
			// local objects only.
			uiSlot.DestroyItem();

			// Debug.
			if (_debug) {
				Debug.Log ("Smithing: Output slot pressed.");
			}
		}
	}

	// Fired when the player hovers over the catalogue.
	protected override void OnOverlapStartDetected(Interactable obj, PlayerInteractionManager player) {
		// We care if the object is a SmeltingCatalogueSlot
		if (obj is SmeltingCatalogueSlot) {
			SmeltingCatalogueSlot slot = (SmeltingCatalogueSlot)obj;

			// An empty catalogue slot leaves the inspector showing the last recipe.
			if (!slot.HasItem ()) {
				return;
			}

			OdysseyDBM dbm = OdysseyDBM.odbm;

			Item item = slot.GetItem ().GetItem ();

			// The inspector is cleared before the lookup, so a missing recipe throws with the
			// inspector empty.
			itemInspector.ClearItems ();
			Recipe recipe = dbm.GetRecipeByName (item.item_name);

			if (recipe == null) {
				throw new System.Exception ("Why is there no recipe for the item in the catalogue?");
			}

			// Ingredients beyond the inspector's slot count are not shown, because AddItem returns
			// false once full.
			foreach (Item i in recipe.ingredients) {
				itemInspector.AddItem (i);
			}

			itemNameLabel.SetText (item.item_name);
		}
	}

	// Fired when the player lets go of the item in the catalogue.
	protected override void OnOverlapStopDetected(Interactable obj, PlayerInteractionManager player) {
	}

	// OnAttributesUpdates is called when we need to refresh the players inventory.
	internal void OnAttributesUpdates() {
		// Only call on local player.
		if (!isLocalPlayer) {
			return;
		}

		// Same refresh as the player menu, applied to this menu's inventory grid.
		inventory.Populate ();
	}

	protected override void OnBeforeMenuShown() {
		// Each opening starts with an empty queue. Closing alone does not clear it.
		output.ClearItems ();
	}

	// GetMenuName returns the smelting UI save path.
	protected override string GetMenuName() {
		return "SmeltingUI";
	}

	// The smithng menu is slightly larger than normal.
	protected override float ShowDistance() {
		// Opens 0.5 units in front of the player.
		return 0.5f;
	}
}
