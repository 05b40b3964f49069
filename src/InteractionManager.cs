/*
 * Base action handler; OnAction is virtual and returns false unless overridden.
 */
using UnityEngine;
using UnityEngine.Networking;

public class InteractionManager : NetworkBehaviour {
	public virtual bool OnAction(Interactable interactable, Interactable.Action action, PlayerInteractionManager player) {
		return false;
	}
}
