using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using VRTK;

// MenuManager is the main class for managing menu items in the UI network.
// A menu is a collection of UICollisionListeners that can be opened or closed,
// and is specialized for different behaviors for each menu.
public class MenuManager : InteractionManager {
	// The gameobject of this menu. This is the gameobject that is initially
	// rendered to the VR player camera.
	protected GameObject uiGameObject;

	// Whether or not the menu is toggled on or off.
	protected bool active;

	// A recurrent reference to the players VRPlayerController.
	protected VRPlayerController playerController;

	// Collision listeners for each hand. Used on calculating whether or not
	// a trigger or collision event should occur.
	protected LinkedList<UICollisionListener> leftHandCollisions;
	protected LinkedList<UICollisionListener> rightHandCollisions;

	private bool debug = true;

	// When the client starts, load the UI GameObject initially.
	public override void OnStartLocalPlayer() {
		// Load the gameobject and make sure that it's inactive.
		// Initially load everything that we might need.
		string name = GetMenuName ();

		// GetMenuName doubles as the Resources path of the menu prefab. The base returns null, so
		// every subclass must override it.
		if (name == null) {
			throw new System.Exception ("You must set a menu name in the parent class!");
		}

		UnityEngine.Object uiObject = Resources.Load (name, typeof(GameObject));
		// Runs only on the local player, so remote player copies never get a uiGameObject. This is
		// why the handlers below check isLocalPlayer.
		uiGameObject = (GameObject) Instantiate (uiObject, Vector3.zero, Quaternion.identity);
		// Starts hidden, and active mirrors SetActive from here on. The prefab root must carry a
		// MenuDistanceListener, or the next call throws a NullReferenceException.
		uiGameObject.SetActive (false);

		// Add a distance listener to the game object.
		uiGameObject.GetComponent<MenuDistanceListener>().SetMenuManager(this);

		active = false;

		// Get required references.
		playerController = GetComponent<VRPlayerController> ();

		// Add callback for our hands spawning so that we can set up callbacks.
		playerController.AddHandSpawnedCallback (OnHandSpawned);

		// Create the collision lists.
		leftHandCollisions = new LinkedList<UICollisionListener> ();
		// Both lists must exist before OnAfterClientStart and before any overlap event reaches
		// OnOverlapStart.
		rightHandCollisions = new LinkedList<UICollisionListener> ();

		// Have to call our parent class function after we set up our collision lists.
		OnAfterClientStart ();
	}

	// Close the UI, putting away all interactions.
	public void HideMenu() {
		uiGameObject.SetActive (false);
		active = false;

		if (debug) {
			Debug.Log ("Menu closed.");
		}
	}

	// Toggle whether or not the UI is open.
	public void ToggleMenu() {
		// active, not uiGameObject.activeSelf, decides the toggle, so every show or hide must go
		// through ShowMenu and HideMenu.
		if (active) {
			HideMenu ();
		}
		else {
			ShowMenu ();
		}
	}

	// Show the menu and have it follow the player's offset.
	public void ShowMenu() {
		// Make sure that the menu knows we are showing it so that we can
		// do certain actions, like refresh inventory data.
		OnBeforeMenuShown ();

		// Ensure the menu is facing the user.
		uiGameObject.transform.rotation = gameObject.transform.rotation * Quaternion.Inverse (Quaternion.Euler (gameObject.transform.rotation.eulerAngles.x, 0, gameObject.transform.rotation.eulerAngles.z));

		// Get player forward in Vector3 form.
		Vector3 toCamera = gameObject.transform.TransformVector (Vector3.forward);

		// Project toCamera back onto normal vector;
		toCamera.y = 0;
		// Zeroing y keeps the menu at the player's height. If the player faces straight up or
		// down, the flattened vector is near zero and Normalize makes it zero, so the menu opens
		// at the player's position.
		toCamera.Normalize ();

		// Recalculate based on show distance
		toCamera *= ShowDistance ();

		// With ShowDistance 0.5, the menu is placed half a unit ahead along the flattened forward.
		// With the base value 0, it sits on the player.
		uiGameObject.transform.position = gameObject.transform.position + toCamera;

		// OnBeforeMenuShown has already run, so refreshed content is in place before the menu
		// becomes visible.
		uiGameObject.SetActive (true);
		active = true;

		if (debug) {
			Debug.Log ("Menu opened.");
		}
	}

	// OnAction is called when a LOCAL UI action occurs on another game object.
	// We fire the relevant events from this method.
	public override bool OnAction(Interactable interactable, Interactable.Action action, 
		PlayerInteractionManager player) {
		// Ensure that we are not receiving false events.
		if (!isLocalPlayer) {
			// Remote player copies hold no menu or collision lists, so they decline the event.
			return false;
		}

		// Fire off relevant methods.
		switch (action) {
		// The return value reports whether this manager took the event. Unknown actions are
		// declined.
		case Interactable.Action.StartOverlapping:
			return OnOverlapStart (interactable, player);
		case Interactable.Action.StopOverlapping:
			return OnOverlapStop (interactable, player);
		case Interactable.Action.TriggerPressed:
			return OnTriggerPress (interactable, player);
		default:
			// Shrug.
			return false;
		}
	}

	// OnOverlapStart is fired when we know an overlap has started.
	internal bool OnOverlapStart(Interactable obj, PlayerInteractionManager player) {
		// Get the required components.
		UICollisionListener listener = obj.GetComponent<UICollisionListener> ();

		if (listener == null) {
			return false;
		}

		LinkedList<UICollisionListener> collisions = player.hand.isRight ? rightHandCollisions : leftHandCollisions;
		// A listener that starts overlapping twice is added twice, and needs two stop events to
		// leave the list.
		collisions.AddLast (listener);

		if (debug) {
			Debug.Log ("MenuManager: Hand is now overlapping with a new collisionListener");
		}

		// Fire off our child class detection methods.
		OnOverlapStartDetected (obj, player);

		// Claims the event only when the object is a UICollisionListener.
		return true;
	}

	// OnOverlapStop is fired when we know an overlap has finished.
	internal bool OnOverlapStop(Interactable obj, PlayerInteractionManager player) {
		// Get the required components.
		UICollisionListener listener = obj.GetComponent<UICollisionListener> ();

		if (listener == null) {
			return false;
		}

		LinkedList<UICollisionListener> collisions = player.hand.isRight ? rightHandCollisions : leftHandCollisions;
		// LinkedList.Remove drops only the first matching entry, and does nothing if the listener
		// is absent.
		collisions.Remove (listener);

		if (debug) {
			Debug.Log ("MenuManager: Hand has stopped colliding with a collisionListener");
		}

		// Send out child callbacks on the detection of the overlap stop.
		OnOverlapStopDetected (obj, player);

		return true;
	}

	// OnTriggerPress is fired when we know a trigger press has occurred.
	// We assume that object being called is really testing just for trigger presses.
	// If they are using UIButton, this is the default.
	internal bool OnTriggerPress(Interactable obj, PlayerInteractionManager player) {
		// Get the object we are actually targeting.
		UICollisionListener collision = GetCollisionForHand (player.hand.isRight);

		// Do the callbacks.
		OnTriggerPressDetected (obj, player, collision);

		// Claims the press even when the hand overlaps nothing. Subclasses then receive a null
		// collision.
		return true;
	}

	// GetCollisionForHand returns a collision for a given hand, or null if unavailable.
	protected UICollisionListener GetCollisionForHand(bool right) {
		// The first entry is the earliest overlap still active, so it wins over later ones.
		if (right && rightHandCollisions.Count > 0) {
			return rightHandCollisions.First.Value;
		}
		else if (!right && leftHandCollisions.Count > 0) {
			return leftHandCollisions.First.Value;
		}

		return null;
	}

	// OnBeforeDropped is called before a local hand is trying to drop an object.
	// This allows us to handle drops for certain game objects, like in the UI.
	// Note that this function doesn't know about remote hands and will only fire
	// locally.
	internal bool OnBeforeDropped(GameObject obj, PlayerPickupManager manager, Interactable.Action action) {
		// Ensure that our game object is in fact the event maker.
		if (!isLocalPlayer) {
			return false;
		}

		// Check collisions and parent classes for responses.
		UICollisionListener collision = GetCollisionForHand (manager.hand.isRight);

		// While the hand overlaps any menu listener, the drop is absorbed. Otherwise false lets
		// the normal drop go ahead.
		if (collision != null) {
			// Reciprocate the event.
			OnBeforeObjectDrop (manager, collision, action);

			if (debug) {
				Debug.Log (GetMenuName () + " has absorbed a dropped event");
			}

			// Prevent us from dropping this item.
			return true;
		}

		return false;
	}

	// OnHandSpawned is called when we spawn our hands.
	internal void OnHandSpawned(GameObject hand, bool right) {
		// Only the local player sets up menu callbacks.
		if (!isLocalPlayer) {
			return;
		}

		// Add callbacks for the things we care about as they occur.
		PlayerPickupManager pickupManager = hand.GetComponent<PlayerPickupManager> ();
		// Registered per hand, so each hand's drops are checked against that hand's own overlap
		// list.
		pickupManager.AddBeforeDroppedCallback (OnBeforeDropped);

		PlayerInteractionManager interactionManager = hand.GetComponent<PlayerInteractionManager> ();
		// Every MenuManager on the player registers here and subscribes to the menu button. One
		// press therefore reaches all of them, and each OnAfterMenuPressed decides what happens.
		interactionManager.AddInteractionManager (this);

		// Listen for a button press to open the menu.
		hand.GetComponentInParent<VRTK_ControllerEvents> ().ButtonOnePressed += OnMenuPressed;

		// Call parent class if they need to know.
		OnAfterHandSpawned (hand, right);
	}

	// OnMenuPressed is called when a GENERAL menu button is pressed.
	internal void OnMenuPressed(object sender, VRTK.ControllerInteractionEventArgs e) {
		// Only fire on local player.
		if (!isLocalPlayer)
			return;
		
		// Fire off callback.
		OnAfterMenuPressed();
	}

	// Function stubs for child classes. This allows us to do unique behaviors
	// for each menu we want to create on a child menu.
	protected virtual string GetMenuName() {
		// Null marks a subclass without a prefab path, which OnStartLocalPlayer rejects.
		return null;
	}

	protected virtual float ShowDistance() {
		// Distance in front of the player at which the menu opens. Zero opens it at the player's
		// position.
		return 0.0f;
	}

	protected virtual void OnBeforeMenuShown() {
	}

	protected virtual void OnAfterClientStart() {
	}

	protected virtual void OnAfterHandSpawned(GameObject obj, bool right) {
	}

	/// <summary>
	/// By default the menu button only closes a menu. A subclass that should also open from the
	/// button overrides this.
	/// </summary>
	protected virtual void OnAfterMenuPressed() {
		// Do basic functions.
		HideMenu();
	}

	protected virtual void OnOverlapStartDetected(Interactable obj, PlayerInteractionManager player) {
	}

	protected virtual void OnOverlapStopDetected(Interactable obj, PlayerInteractionManager player) {
	}

	/// <summary>
	/// collision is the hand's first overlapped listener and may be null.
	/// </summary>
	protected virtual void OnTriggerPressDetected(Interactable obj, PlayerInteractionManager player, UICollisionListener collision) {
	}

	protected virtual void OnBeforeObjectDrop(PlayerPickupManager pickup, UICollisionListener collision, Interactable.Action action) {
	}
}
