using UnityEngine;

/// <summary>
/// One grid cell. slotRow and slotCol place it in its UISlotManager's grid.
/// </summary>
public class UISlot : UICollisionListener {
	[Tooltip("The row that this slot is in.")]
	public int slotRow;

	[Tooltip("The column that this slot is in.")]
	public int slotCol;

	// The item currently displayed in this slot.
	private OdysseyItem item;

	/// <summary>
	/// Replaces the reference without displaying the new item or destroying the current one.
	/// </summary>
	public void SetItem(OdysseyItem item) {
		this.item = item;
	}

	// DisplayItem loads the prefab from the Resources folder and places
	// a local, non-interactive copy of it inside this slot.
	public void DisplayItem(string prefab_path) {
		// Cleared first, so a slot never holds more than one displayed object.
		DestroyItem ();

		UnityEngine.Object prefab = Resources.Load (prefab_path, typeof(GameObject));

		if (prefab == null) {
			throw new System.Exception ("There is no prefab with the name: " + prefab_path);
		}

		GameObject itemObject = (GameObject) Instantiate (prefab, Vector3.zero, Quaternion.identity);
		// The parent must be set before PlacedInInventory, which centers the item on
		// transform.parent.
		itemObject.transform.parent = transform;

		// Fit the item into the slot.
		InventoryTransform inventoryTransform = itemObject.GetComponent<InventoryTransform> ();

		if (inventoryTransform == null) {
			throw new System.Exception ("Item in this slot doesn't have an InventoryTransform!");
		}

		inventoryTransform.PlacedInInventory ();

		// Items in slots are local and cannot be picked up.
		Pickupable pickupable = itemObject.GetComponent<Pickupable> ();

		if (pickupable != null) {
			// Marked local so DestroyItem can remove it. DestroyItem throws for non-local objects.
			pickupable.localObject = true;
			pickupable.SetCanBePickedUp (false);
		}

		// Disable all colliders so the item doesn't interfere with the slot.
		Collider[] colliders = itemObject.GetComponents<Collider> ();
		foreach (Collider collider in colliders) {
			// Only colliders on the item's root object are disabled. Colliders on its children
			// stay enabled.
			collider.enabled = false;
		}

		// The prefab must carry an OdysseyItem, or the next call throws a NullReferenceException.
		item = itemObject.GetComponent<OdysseyItem> ();
		item.LoadItemInfo ();
	}

	public OdysseyItem GetItem() {
		return item;
	}

	// DestroyItem removes the item in this slot. Returns false if the slot
	// was already empty.
	public bool DestroyItem() {
		if (item == null) {
			return false;
		}

		Pickupable pickupable = item.GetComponent<Pickupable> ();

		// The item must carry a Pickupable, as DisplayItem expects.
		if (pickupable.IsLocalObject ()) {
			Destroy (pickupable.gameObject);
		} else {
			throw new System.Exception ("Why is there a network object in the inventory?");
		}

		// Destroy takes effect at the end of the frame, but clearing the reference makes HasItem
		// false at once.
		item = null;
		return true;
	}

	// Slots respond to overlap and trigger events.
	public override bool IsCompatibleWithAction(Interactable.Action action) {
		// Overlap and trigger types are accepted; all others are refused.
		switch (Interactable.ActionToType (action)) {
		case Interactable.Type.Overlapping:
		case Interactable.Type.Trigger:
			return true;
		default:
			return false;
		}
	}

	public bool HasItem() {
		return item != null;
	}

	public int GetRow() {
		return slotRow;
	}

	public int GetCol() {
		return slotCol;
	}
}
