/*
 * Supplies the ingot item names for the smelting menu's catalogue.
 */
using UnityEngine;

public class SmeltingCatalogue : CatalogueSlotManager {
	protected override string[] GetItemNames() {
		return new string[] {
			"IngotTin",
			"IngotCopper",
			"IngotBronze",
			"IngotIron",
			"IngotSteel"
		};
	}
}
