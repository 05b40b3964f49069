/*
 * Counts hits from held items that enter this object's trigger. Once the summed damage reaches
 * damageThreshhold, it gives the plant item to the holder's inventory or spawns it here, then
 * stays ungatherable until a timer expires. OnTriggerEnter picks qualifying items, stores the
 * holder's controller in playerController, and calls CmdTakeHit, which uses that stored field to
 * spawn the item and refresh the inventory. Update runs the respawn countdown.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Harvestable : NetworkBehaviour {

	[Tooltip("The prefab for the ore that this rock generates ")]
	public GameObject plantPrefab;

	[Tooltip("The amount of damage needed to generate an ore")]
	public int damageThreshhold;

	[Tooltip("Whether or not this ore also generates stone.")]
	public bool generatesPlant;

	[Tooltip("The amount of ore that this rock should start with.")]
	public int startingPlant;

	[SyncVar]
	[Tooltip("The amount of seconds it takes for this ore to respawn.")]
	public float respawnTime;

	[SyncVar]
	public int plantRemaining;

	[SyncVar]
	public int damageTaken;

	[SyncVar]
	public float timeRemaining;

	private bool isGatherable;

	private VRPlayerController playerController;

	public override void OnStartServer() {
		isGatherable = true;
	}

	private void CmdTakeHit(float impact_velocity, PlayerInventory inv) {
		// Each hit adds its velocity truncated to an int. With the fixed 5 from OnTriggerEnter and
		// a threshold of 12, the third hit reaches 15 and yields the plant, and the reset below
		// discards the surplus.
		damageTaken += ((int)impact_velocity);
		Debug.Log("Damage Threshhold: " + damageThreshhold + " Damage Taken: " + damageTaken);
		if (damageTaken >= damageThreshhold) {
			//Generate ore here
			// A full inventory leaves the item on the ground by the plant.
			if (!inv.Add(plantPrefab.GetComponent<OdysseyItem>().GetItem())) {
				NetworkServer.SpawnWithClientAuthority((GameObject) Instantiate(plantPrefab, transform.position, Quaternion.identity), playerController.connectionToClient);
			}
			playerController.GetPlayerAttributesManager().UpdateClientInventory();
			damageTaken = 0;
			isGatherable = false;
		}
	}

	void OnTriggerEnter( Collider collision) {
		Debug.Log (collision.gameObject.name);
		OdysseyItem item = collision.gameObject.GetComponent<OdysseyItem> ();
		if (item != null && isGatherable && collision.gameObject.GetComponent<Pickupable> ().GetOwner () != null && collision.gameObject.GetComponent<OdysseyItem> ().GetItem ().item_type == 6) {
			playerController = collision.gameObject.GetComponent<Pickupable> ().GetOwner ().GetComponent<PlayerPickupManager> ().playerController;
			PlayerInventory inv = playerController.GetPlayerAttributesManager ().GetInventory ();
			Debug.Log ("Calculating Damage");

			CmdTakeHit (5f, inv);
		}
	}

	// Update is called once per frame
	void Update () {
		if (!isGatherable) {
			timeRemaining = timeRemaining - Time.deltaTime;
			Debug.Log("Time Remaining: " + timeRemaining);
		}
		// timeRemaining starts at 0, so the first frame loads respawnTime and marks the object
		// gatherable; after a harvest it counts down from respawnTime again.
		if (timeRemaining <= 0) {
			timeRemaining = respawnTime;
			isGatherable = true;
		}
	}
}
