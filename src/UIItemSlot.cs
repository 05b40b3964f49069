using UnityEngine;

public class UIItemSlot : UISlot {
	// Item slots only belong to the smelting menu.
	public override bool IsCompatibleWithManager(Component component) {
		// Accepts only SmeltingMenuManager as its manager.
		if (component is SmeltingMenuManager) {
			return true;
		}

		return false;
	}
}
