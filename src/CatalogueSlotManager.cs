using UnityEngine;

/// <summary>
/// Slots filled with the items that GetItemNames names, read from the database.
/// </summary>
public abstract class CatalogueSlotManager : UISlotManager {
	protected abstract string[] GetItemNames();

	// UISlotManager's Awake builds the grid, so the slots are filled afterwards.
	void Start() {
		foreach (string name in GetItemNames ()) {
			Item item = OdysseyDBM.odbm.GetItemByName (name);
			if (item == null) {
				throw new System.Exception ("There is no item with this name in the database: " + name);
			}
			AddItem (item);
		}
	}
}
