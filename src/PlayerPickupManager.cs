using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The hand's first interaction manager: picks up a touched Pickupable on the press of its action and
/// drops it on the release, unless a before-dropped callback absorbs the drop.
/// </summary>
public class PlayerPickupManager : InteractionManager {
	[HideInInspector] public VRPlayerController playerController;
	[HideInInspector] public HandManager hand;

	public delegate void OnAfterPickedUp(GameObject obj, PlayerPickupManager manager);
	public delegate void OnAfterDropped(GameObject obj, PlayerPickupManager manager);
	public delegate bool OnBeforeDropped(GameObject obj, PlayerPickupManager manager, Interactable.Action action);

	// Created with the component, since other components of the hand register in their own Awake.
	private LinkedList<OnAfterPickedUp> afterPickedUpCallbacks = new LinkedList<OnAfterPickedUp>();
	private LinkedList<OnAfterDropped> afterDroppedCallbacks = new LinkedList<OnAfterDropped>();
	private LinkedList<OnBeforeDropped> beforeDroppedCallbacks = new LinkedList<OnBeforeDropped>();

	private GameObject holding;
	private bool tracking;

	public void Awake() {
		hand = GetComponent<HandManager> ();
	}

	public override bool OnAction(Interactable interactable, Interactable.Action action, PlayerInteractionManager player) {
		Pickupable pickupable = interactable as Pickupable;
		if (pickupable == null) {
			return false;
		}

		switch (action) {
		case Interactable.Action.TriggerPressed:
		case Interactable.Action.GripPressed:
		case Interactable.Action.MenuPressed:
			if (holding != null || !pickupable.CanBePickedUp ()) {
				return false;
			}
			PickUp (pickupable.gameObject);
			return true;
		case Interactable.Action.TriggerReleased:
		case Interactable.Action.GripReleased:
		case Interactable.Action.MenuReleased:
			if (holding == null || holding != pickupable.gameObject) {
				return false;
			}
			Drop (action);
			return true;
		default:
			return false;
		}
	}

	private void PickUp(GameObject obj) {
		obj.GetComponent<Pickupable> ().PickedUp (gameObject);
		// Not pickable while held, so the other hand can't take it too.
		obj.GetComponent<Pickupable> ().SetCanBePickedUp (false);
		holding = obj;
		tracking = false;

		foreach (OnAfterPickedUp callback in afterPickedUpCallbacks) {
			callback (obj, this);
		}
	}

	private void Drop(Interactable.Action action) {
		// A callback that answers true has taken the drop over, as a menu slot does.
		foreach (OnBeforeDropped callback in beforeDroppedCallbacks) {
			if (callback (holding, this, action)) {
				return;
			}
		}

		GameObject obj = holding;
		holding = null;
		obj.GetComponent<Pickupable> ().Dropped ();
		obj.GetComponent<Pickupable> ().SetCanBePickedUp (true);

		Tossable tossable = obj.GetComponent<Tossable> ();
		if (tossable != null) {
			tossable.TossObject ();
		}

		DoAfterDroppedCallbacks (obj);
	}

	private void DoAfterDroppedCallbacks(GameObject obj) {
		foreach (OnAfterDropped callback in afterDroppedCallbacks) {
			callback (obj, this);
		}
	}

	// Tracking starts on the first frame the object is held, once the object itself has started.
	void Update() {
		if (holding != null && !tracking) {
			Tossable tossable = holding.GetComponent<Tossable> ();
			if (tossable != null) {
				tossable.StartTracking ();
			}
			tracking = true;
		}
	}

	/// <summary>
	/// The server has put the object with this id in this hand.
	/// </summary>
	[ClientRpc]
	public void RpcPickedUpObject(NetworkInstanceId netId) {
		PickUp (ClientScene.FindLocalObject (netId));
	}

	/// <summary>
	/// The server has taken the held object out of this hand.
	/// </summary>
	[ClientRpc]
	public void RpcRemoveItemFromHand() {
		GameObject obj = holding;
		holding = null;
		DoAfterDroppedCallbacks (obj);
	}

	public GameObject GetHoldingObject() {
		return holding;
	}

	public void AddAfterPickedUpCallback(OnAfterPickedUp callback) {
		afterPickedUpCallbacks.AddLast (callback);
	}

	public void AddAfterDroppedCallback(OnAfterDropped callback) {
		afterDroppedCallbacks.AddLast (callback);
	}

	public void AddBeforeDroppedCallback(OnBeforeDropped callback) {
		beforeDroppedCallbacks.AddLast (callback);
	}
}
