/*
 * Marks an object as opening a menu of the chosen MenuType, accepted only for trigger actions and
 * only by a MenuPopupManager.
 */
using UnityEngine;
using VRTK;
using UnityEngine.Networking;

public class MenuPopupListener : Interactable
{
	public enum MenuType {NONE, SMITHING, SMELTING, ALCHEMY, BARTERING};

	[Tooltip("The type of menu that this popup listener should open")]
	public MenuType type;

	public override bool IsCompatibleWithAction(Interactable.Action action)
	{
		// Both TriggerPressed and TriggerReleased map to Trigger, so both are accepted.
		if (Interactable.ActionToType (action) == Type.Trigger)
		{
			return true;
		}
			
		return false;
	}

	public override bool IsCompatibleWithManager(Component component)
	{
		if (component is MenuPopupManager)
		{
			return true;
		}

		return false;
	}
}
