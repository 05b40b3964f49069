using UnityEngine;

/// <summary>
/// Shows a player inventory: each item in the slot of the same row and column.
/// </summary>
public class InventorySlotManager : UISlotManager {
	private PlayerInventory inventory;

	public void SetInventory(PlayerInventory inventory) {
		this.inventory = inventory;
	}

	public override void Populate() {
		for (int row = 0; row < slotRows; row++) {
			for (int col = 0; col < slotCols; col++) {
				Item item = inventory.Get (row, col);
				if (item == null) {
					slots [row] [col].DestroyItem ();
				} else {
					slots [row] [col].DisplayItem (item.item_prefab);
				}
			}
		}
	}
}
