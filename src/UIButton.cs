using UnityEngine;

public class UIButton : UICollisionListener {
	// IsCompatibleWithAction checks to see if the action could be for us.
	// Buttons will go through OverlapStart, OverlapStop, and Trigger events.
	public override bool IsCompatibleWithAction(Interactable.Action action) {
		// Accepts trigger and overlapping action types. Overlap is needed so the hand's overlap
		// list holds the button when the trigger is pressed.
		if (Interactable.ActionToType (action) == Interactable.Type.Trigger) {
			return true;
		} else if (Interactable.ActionToType (action) == Interactable.Type.Overlapping) {
			return true;
		}

		return false;
	}
}
