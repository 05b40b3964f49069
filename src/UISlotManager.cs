using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed grid of slotRows × slotCols UISlots, found among its children.
/// </summary>
public class UISlotManager : MonoBehaviour {

	[Tooltip("The amount of rows in this slot manager")]
	public int slotRows;

	[Tooltip("The amount of columns in this slot manager")]
	public int slotCols;

	// References to all of the slots we have in our array.
	protected UISlot[][] slots;

	protected bool debug = false;

	/// <summary>
	/// Built in Awake so the grid exists before any AddItem, GetItems or OwnsSlot call.
	/// </summary>
	private void Awake() {
		// Since this is a static array for now, let's initialize
		// it based on user input.
		slots = new UISlot[slotRows][];
		for (int i = 0; i < slots.Length; i++) {
			slots [i] = new UISlot[slotCols];
		}

		// Find our components and put them into our structure based on input.
		UISlot[] components = GetComponentsInChildren<UISlot> ();
		foreach (UISlot component in components) {
			int row = component.slotRow;
			int col = component.slotCol;

			// slotRow and slotCol must lie inside the grid, or this throws
			// IndexOutOfRangeException. Two slots with the same coordinates leave a hole, which
			// the check below reports.
			slots [row] [col] = component;
		}

		// Verify that our array is complete.
		for (int row = 0; row < slotRows; row++) {
			for (int col = 0; col < slotCols; col++) {
				// Every cell must hold a slot. A 2×3 grid needs six slots with distinct
				// coordinates.
				if (slots [row] [col] == null) {
					throw new System.Exception ("Slot is null at Row: " + row + " Column: " + col);
				}
			}
		}
	}

	// Add a item to the network to appear on the client's screen.
	// Returns true if the item was successfully added to the slot.
	// False if there are not enough slots.
	// Item: The item from the Item class to draw on the screen.
	public bool AddItem(Item i) {
		// Only the prefab path is used; the slot reloads item data from the prefab.
		return AddItem (i.item_prefab);
	}

	// Add a prefab based on the name of the prefab, given it is
	// in the Resources folder. Higher references will involve
	// creating a new Item class or something.
	public bool AddItem(string prefab_name) {
		// Find an empty spot to add the item.
		for (int row = 0; row < slotRows; row++) {
			// Fills the first empty cell in row-major order. In a 2×3 grid with (0,0) and (0,1)
			// filled, the item goes to (0,2).
			for (int col = 0; col < slotCols; col++) {
				if (slots[row][col].HasItem()) {
					continue;
				}

				slots [row] [col].DisplayItem (prefab_name);
				return true;
			}
		}

		// Every cell is occupied.
		return false;
	}

	// GetUISlot returns the game object at the row,col spot, if there even
	// is any.
	public UISlot GetUISlot(int row, int col) {
		// Out-of-range indices throw IndexOutOfRangeException.
		return slots [row] [col];
	}

	// GetItems returns a linked list of the current items this
	// manager is holding, locally or on the network. Items
	// are gathered in order of rows, then columns.
	public LinkedList<Item> GetItems() {
		LinkedList<Item> items = new LinkedList<Item>();

		// Find all indices with valid items.
		for (int row = 0; row < slotRows; row++) {
			for (int col = 0; col < slotCols; col++) {
				if (!slots[row][col].HasItem()) {
					continue;
				}

				// Row-major order, so the list order matches the order items were placed by
				// AddItem.
				items.AddLast(slots[row][col].GetItem().GetItem());
			}
		}

		return items;
	}

	public void ClearItems() {
		// Find all indices with valid items.
		for (int row = 0; row < slotRows; row++) {
			for (int col = 0; col < slotCols; col++) {
				if (!slots[row][col].HasItem()) {
					continue;
				}

				slots[row][col].DestroyItem();
			}
		}
	}

	// OwnsSlot returns true if this UISlotManager owns the given slot.
	// It performs as such by checking reference equality. This is useful
	// if we have a bunch of slot managers, each with an unknown number of slots.
	public bool OwnsSlot(UISlot slot) {
		for (int row = 0; row < slotRows; row++) {
			for (int col = 0; col < slotCols; col++) {
				if (slots [row] [col] == slot) {
					return true;
				}
			}
		}

		// The grid has no null cells after Awake, so a null argument is never matched.
		return false;

	}

	// Populate is an empty function for child classes.
	public virtual void Populate() {
	}
}
