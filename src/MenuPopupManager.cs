using UnityEngine;

/// <summary>
/// Owns no UI itself. It turns trigger presses on MenuPopupListener objects into toggles of the
/// menu they name.
/// </summary>
public class MenuPopupManager : InteractionManager {
	// Popup menus need to know about themselves.
	private SmeltingMenuManager smelting;

	// We need to know about the button event handler, which is the player
	// controller.
	private VRPlayerController player;

	public override void OnStartLocalPlayer() {
		// Get callbacks.
		if (smelting == null) {
			// The null checks make a repeated start neither look up again nor register the hand
			// callback twice.
			smelting = GetComponent <SmeltingMenuManager> ();
		}

		if (player == null) {
			player = GetComponent<VRPlayerController> ();
			player.AddHandSpawnedCallback (OnHandSpawned);
		}
	}

	// OnAction is called when we know an action has occured.
	// Each popup should be attached as an InteractionManager to a
	// collision listener, where the listener can determine if the
	// popup should open or not, based on the situation.
	// The actual player controller should be listening for these events.
	public override bool OnAction(Interactable interactable, 
		Interactable.Action action, PlayerInteractionManager player) {

		// We are only concerned about triggers.
		if (action != Interactable.Action.TriggerPressed) {
			// Every path returns false, so the event is never claimed and other managers on the
			// hand still receive it.
			return false;
		}

		// Find the menu that we need to listen for.
		MenuPopupListener listener = interactable.GetComponent<MenuPopupListener>();

		if (listener != null) {
			// Check the enumerations.
			MenuPopupListener.MenuType type = listener.type;

			// Only SMELTING is handled. Other popup types are ignored.
			if (type == MenuPopupListener.MenuType.SMELTING) {
				smelting.ToggleMenu ();
			}
		}

		// We don't care what happens after this.
		return false;
	}

	// OnHandSpawned is called on the initial spawn of a PlayerHandObject.
	internal void OnHandSpawned(GameObject hand, bool right) {
		// Just add interaction manager to the game object.
		PlayerInteractionManager pim = hand.GetComponent<PlayerInteractionManager> ();
		// Registers on each spawned hand so presses from either hand arrive here.
		pim.AddInteractionManager (this);
	}
}
