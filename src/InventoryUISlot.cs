using UnityEngine;

public class InventoryUISlot : UISlot {
	// Inventory slots only belong to the player menu.
	public override bool IsCompatibleWithManager(Component component) {
		// Accepts only PlayerMenuManager as its manager.
		if (component is PlayerMenuManager) {
			return true;
		}

		return false;
	}
}
