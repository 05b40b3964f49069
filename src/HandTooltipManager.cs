/*
 * Shows the name of an item the hand touches on a tooltip canvas and keeps that canvas between the
 * hand and the player. Awake finds the Text and registers pickup and drop callbacks with the
 * PlayerPickupManager on the same object, and both callbacks clear the tooltip. Entering a trigger
 * sets the text, records the touched object and starts a timer. Leaving that same object, or the
 * timer passing MAX_TIME, clears it again. Update does nothing until SetPlayerController has
 * supplied a player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HandTooltipManager : MonoBehaviour {

	[Tooltip("The tooltip we should manage.")]
	public GameObject canvasObject;

	VRPlayerController player;

	Text tooltipText;

	PlayerPickupManager pickupManager;

	GameObject colliding;

	static readonly float DIST_FROM_HAND = 0.1f;
	static readonly float MAX_TIME = 3f;

	float timer;
	bool timer_running;

	public void Awake() {
		timer = 0f;
		timer_running = false;
		tooltipText = canvasObject.GetComponentInChildren<Text> ();
		if (tooltipText == null) {
			throw new System.Exception ("Please assign a tooltip for us to manage!");
		}
		colliding = null;
		pickupManager = GetComponent<PlayerPickupManager> ();
		pickupManager.AddAfterPickedUpCallback (OnPickedUp);
		pickupManager.AddAfterDroppedCallback (OnDropped);
	}

	public void HideTooltip() {
		tooltipText.text = string.Empty;
	}

	public void ShowTooltip(string text) {
		tooltipText.text = text;
	}

	public void SetPlayerController(VRPlayerController player) {
		this.player = player;
	}

	internal void OnPickedUp(GameObject obj, PlayerPickupManager manager) {
		HideTooltip ();
		timer_running = false;
	}

	internal void OnDropped(GameObject obj, PlayerPickupManager manager) {
		HideTooltip ();
		timer_running = false;
	}

	public void OnTriggerEnter(Collider other) {
		// While the hand holds something, touching items shows no tooltip.
		if (pickupManager.GetHoldingObject () != null) {
			return;
		}

		UISlot slot = other.GetComponent<UISlot> ();
		if (slot != null) {

			// A slot with an item takes priority; an empty slot falls through to checking the
			// collider for an OdysseyItem itself.
			OdysseyItem item = slot.GetItem ();

			if (item != null) {
				ShowTooltip (item.GetItem ().item_name);
				colliding = other.gameObject;
				timer = 0f;
				timer_running = true;
				return;
			}
		}
		OdysseyItem otherItem = other.GetComponent<OdysseyItem> ();
		if (otherItem != null) {
			ShowTooltip (otherItem.GetItem ().item_name);
			colliding = otherItem.gameObject;
			timer = 0f;
			timer_running = true;
		}
	}

	public void OnTriggerExit(Collider other) {
		// Leaving any other collider keeps the current tooltip.
		if (other.gameObject == colliding) {
			HideTooltip ();
			colliding = null;
			timer_running = false;
		}
	}

	void Update () {
		if (player == null) {
			return;
		}

		Vector3 dir_to_player = player.transform.position - this.gameObject.transform.position;
		dir_to_player.Normalize ();
		Quaternion quat = Quaternion.identity;
		quat.SetLookRotation (-dir_to_player);

		canvasObject.transform.rotation = quat;
		// Places the canvas DIST_FROM_HAND (0.1) units from the hand toward the player, facing
		// away from them.
		Vector3 pos = dir_to_player * DIST_FROM_HAND;

		canvasObject.transform.position = pos + this.transform.position;

		if (timer_running) {
			timer += Time.deltaTime;
			if (timer > MAX_TIME) {
				HideTooltip ();
				timer_running = false;
			}
		}
	}
}
