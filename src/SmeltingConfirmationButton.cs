using UnityEngine;

public class SmeltingConfirmationButton : UIButton {
	// The confirmation button only belongs to the smelting menu.
	public override bool IsCompatibleWithManager(Component component) {
		// Presses on it are recognized by comparing game objects in SmeltingMenuManager.
		if (component is SmeltingMenuManager) {
			return true;
		}

		return false;
	}
}
