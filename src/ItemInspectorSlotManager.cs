/*
 * Slot grid, using only inherited slot behaviour, where the smelting menu lists recipe
 * ingredients.
 */
using UnityEngine;

public class ItemInspectorSlotManager : UISlotManager {
}
