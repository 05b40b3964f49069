using UnityEngine;

public class SmeltingCatalogueSlot : UISlot {
	// Catalogue slots only belong to the smelting menu.
	public override bool IsCompatibleWithManager(Component component) {
		// SmeltingMenuManager's hover handling tests for this type to show recipes.
		if (component is SmeltingMenuManager) {
			return true;
		}

		return false;
	}
}
