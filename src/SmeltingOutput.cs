using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of items queued for crafting, against the player inventory assigned by SmeltingMenuManager.
/// </summary>
public class SmeltingOutput : UISlotManager {
	// The actual player inventory.
	public PlayerInventory inventory;

	public void AddOutputItem(Item item) {
		// We just use basic UIManager functions for the other RPCs.
		AddItem (item);
	}

	// CmdCommit returns true if the commit to the server's player inventory
	// was successful, or false if the commit was unsuccessful.
	public bool CmdCommit() {
		OdysseyDBM dbm = OdysseyDBM.odbm;
		// Pull out all of the items from the items array.
		LinkedList<Item> items = GetItems ();

		// The first pass removes ingredients for every queued item before anything is added. Two
		// queued ingots of one kind need two sets of ingredients; if any set is missing, the
		// inventory gets back what earlier items took.
		PlayerInventory before = new PlayerInventory (inventory);
		foreach (Item item in items) {
			Recipe recipe = dbm.GetRecipeByName (item.item_name);

			// Is it possible to remove the items we need?
			if (!inventory.RemoveItems (recipe.ingredients)) {
				inventory.ApplyChanges (before);
				return false;
			}
		}
		// Remove works, so clear out the items if need be.
		foreach (Item item in items) {
			// Commit the items.
			inventory.Add (item);
		}

		// Reached only when every RemoveItems call succeeded.
		return true;
	}
}
