using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Choppable tree: clients detect axe hits and send them to the server, which applies damage, hands
/// out logs and experience, and shows a stump until respawn.
/// </summary>
public class Lumberable : NetworkBehaviour
{
	private static readonly float MAX_IMPACT = 4.0f;
	private static readonly float MIN_IMPACT = 1.0f;

	// We want our normal player to be able to gather wood with a rusty axe, giving it a 50% chance to destroy trees.
	// However, if you are a woodcutter, you should be able to expect better results with your tools.  As such, we
	// will properly set these values.
	private static readonly float[] AxeDamages = new float[] { 0f, 1.0f, 1.5f, 3.0f, 5.0f, 8.0f };
	private static readonly int[] WoodLogExperience = new int[] { 0, 10 };

	// We also will want this implementation to support multiple trees, each requiring different amounts of
	// hitpoints, different amounts of respawn time, that drop a different number of logs, and that yield a different
	// tier of wood log when chopped down.
	private static readonly int[] TreeHitpoints = new int[] { 0, 50 };
	private static readonly int[] TreeWoodLogs = new int[] { 0, 20 };
	private static readonly int[] TreeRespawnTimes = new int[] { 0, 15 };
	private static readonly int[] RequiredAxe = new int[] { 0, Item.MATERIAL_WOOD };

	// By default, sometimes the tree only drops the exact amount for the tree.  However, we want to
	// fluctuate this based on the lumberjacking level of the player, so we can adjust this value and adjust
	// the performance of all trees globally.  More logs that players can cut down, the better!
	private static readonly int[] AdditionalDrops = new int[] { 0, 1, 1, 2, 2, 3, 3, 3, 4 };

	[Tooltip("The prefab for the log that this tree generates")]
	public OdysseyWoodLog woodLogPrefab;

	[Tooltip("The stump of this tree ")]
	public GameObject stumpPrefab;

	[SyncVar]
	private bool isGatherable;

	private WoodLog woodLogDrop;
	private float respawnTime;
	private float damageTaken;
	private float timeRemaining;

	private float treeHitpoints;
	private int logsRemaining;

	private bool debug;

	/// <summary>
	/// Runs on both client and server; throws if either prefab is unset, so a misconfigured tree
	/// fails at start rather than on the first hit.
	/// </summary>
	internal void SetupProperties()
	{
		// Setup the ore prefab
		if (this.woodLogPrefab == null)
		{
			throw new Exception("You must set a wood log prefab!");
		}

		this.woodLogPrefab.LoadItemInfo();

		// Set the stump prefab
		if (this.stumpPrefab == null)
		{
			throw new Exception("You must set a stump asset!");
		}

		if (this.woodLogDrop == null)
		{
			this.woodLogDrop = woodLogPrefab.GetWoodLog();
		}

		// Clients receive isGatherable through the SyncVar, so this shows the stump or the tree to
		// match the current server state.
		if (this.isGatherable)
		{
			this.stumpPrefab.GetComponent<MeshRenderer>().enabled = false;
			this.gameObject.GetComponent<MeshRenderer>().enabled = true;
		}
		else
		{
			this.stumpPrefab.GetComponent<MeshRenderer>().enabled = true;
			this.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
	}


	public override void OnStartClient()
	{
		SetupProperties();
	}

	/// <summary>
	/// This function initializes the server attributes of the tree.
	/// </summary>
	[Server]
	public override void OnStartServer()
	{
		this.isGatherable = true;

		// Let's see if we can properly setup the properties for this tree, based on the prefab set by the
		// designers.  This verifies that they did with their job.
		SetupProperties();

		// Now that we've verified that they did their job, let's set some specific metrics based upon the type
		// of tree that is being created.
		this.respawnTime = TreeRespawnTimes[woodLogDrop.woodlog_type];
		this.treeHitpoints = TreeHitpoints[woodLogDrop.woodlog_type];
		this.logsRemaining = TreeWoodLogs[woodLogDrop.woodlog_type];
		this.damageTaken = 0;
		this.timeRemaining = 0;

		// Since we are using constants for indexing purposes, to avoid issues, we will double check that
		// our constants and our indexing arrays are in line.  Simply, we check if the constant value exists at the
		// same indexed value.  If they are not the same, or if the array length is not the same as the number of
		// materials, we will throw an exception.
		if (AxeDamages[Item.MATERIAL_NULL] != AxeDamages[0] ||
			AxeDamages[Item.MATERIAL_WOOD] != AxeDamages[1] ||
			AxeDamages[Item.MATERIAL_STONE] != AxeDamages[2] ||
			AxeDamages[Item.MATERIAL_BRONZE] != AxeDamages[3] ||
			AxeDamages[Item.MATERIAL_IRON] != AxeDamages[4] ||
			AxeDamages[Item.MATERIAL_STEEL] != AxeDamages[5] ||
			AxeDamages.Length != Item.MATERIAL_COUNT)
		{
			throw new Exception("The axe damage table is invalid!");
		}

		// Do the same for tree hitpoints.
		if (TreeHitpoints[WoodLog.WOODLOG_NULL] != TreeHitpoints[0] ||
			TreeHitpoints[WoodLog.WOODLOG_BASIC] != TreeHitpoints[1] ||
			TreeHitpoints.Length != WoodLog.WOODLOG_COUNT)
		{
			throw new Exception("The tree hitpoints table is invalid!");
		}
	}

	/// <summary>
	/// This function is run when a player gathers wood from this tree.  Note we will send the amount of impact
	/// that was applied, along with the controller to deliver the message and the axe that was used.
	/// </summary>
	/// <param name="impact_velocity"></param>
	/// <param name="source"></param>
	/// <param name="axe"></param>
	[Server]
	public void ChopTree(float impact_velocity, VRPlayerController source, Item axe)
	{
		// We need to find if this player has the correct axe to cut down this tree.  If the player's axe is not
		// able to swing hard enough, we will refuse to cut it down.
		int requiredMaterial = RequiredAxe[woodLogDrop.woodlog_type];
		// Example: a wood-required tree hit with a stone axe gives offset 1.
		int materialOffset = axe.item_material - requiredMaterial;
		if (materialOffset < 0)
		{
			Debug.LogError("This player cannot mine this ore with this pickaxe!");
			return;
		}

		// Let's make sure we can use the damage table by capping to a max damage!
		float dmgAmount = Mathf.Min(impact_velocity, MAX_IMPACT);

		// Let's add the material damage to our impact velocity.
		dmgAmount = dmgAmount * AxeDamages[axe.item_material];

		this.damageTaken += dmgAmount;

		if (this.debug)
		{
			Debug.Log("Damage Threshhold: " + this.treeHitpoints + " Damage Taken: " + this.damageTaken + " Damage dealt: " + dmgAmount);
		}

		// Each time hitpoints are reached, one batch of logs drops and damage resets; the tree
		// only falls when logsRemaining runs out.
		if (this.damageTaken >= this.treeHitpoints)
		{
			//Generate ore here
			Item response = this.woodLogDrop;

			PlayerInventory inv = source.GetPlayerAttributesManager().GetInventory();

			// Now we must determine how many logs the player gets from this tree.
			if (materialOffset >= AdditionalDrops.Length)
			{
				materialOffset = AdditionalDrops.Length - 1;
			}

			int maxAdditionalDrop = AdditionalDrops[materialOffset];
			// Rounding gives 0..max, with both ends at half the weight of the middle; e.g. max 1
			// gives 1 or 2 logs.
			int rand = (int) Mathf.Round(UnityEngine.Random.value * maxAdditionalDrop);
			int numLogs = rand + 1;

			// Logs are taken from logsRemaining even if the inventory accepts fewer; the rest are
			// dropped on the ground by the tree.
			if (numLogs > logsRemaining)
			{
				numLogs = logsRemaining;
			}

			logsRemaining -= numLogs;

			int added = inv.Add(response, numLogs);

			if (added > 0)
			{
				if (this.debug)
				{
					Debug.Log("Server: Player " + source.GetPlayerAttributesManager()
						.GetUsername() + " has received " + added + " wood logs: " + this.woodLogDrop);
				}

				if (added == 1)
				{
					source.DisplayClientMessage(response.item_name + " added");
				}
				else
				{
					source.DisplayClientMessage(added + " " + response.item_name + "s added");
				}

				// Experience is given once per successful drop regardless of how many logs were
				// added.
				int experienceDrop = WoodLogExperience[this.woodLogDrop.woodlog_type];
				int currentLumberjaking = source.GetPlayerAttributesManager().GetExperience().GetLumberjackingSkill();
				source.GetPlayerAttributesManager().GivePlayerLumberjackingExperience(experienceDrop);
				int postLumberjaclingLevel = source.GetPlayerAttributesManager().GetExperience()
					.GetLumberjackingSkill();
				// A positive difference means the grant crossed at least one level.
				int levelUpGain = postLumberjaclingLevel - currentLumberjaking;
				if (levelUpGain > 0)
				{
					source.DisplayClientMessage("Your lumberjacking skill is now level " +
					                            postLumberjaclingLevel + "!");
				}
			}
			else
			{
				if (this.debug)
				{
					Debug.Log("Server: Player's inventory is full! " + source.GetPlayerAttributesManager().GetUsername());
				}
				if (this.debug)
				{
					Debug.LogError(numLogs - added + " ore needs to be dropped on the ground.");
				}
			}

			for (int i = added; i < numLogs; i++)
			{
				NetworkServer.SpawnWithClientAuthority((GameObject) Instantiate(woodLogPrefab.gameObject, this.transform.position, Quaternion.identity), source.connectionToClient);
			}

			// When the last logs go, the tree switches to its stump and the respawn countdown
			// starts from respawnTime.
			if (this.logsRemaining <= 0)
			{
				this.damageTaken = 0;
				this.timeRemaining = this.respawnTime;
				this.isGatherable = false;
			}
			else
			{
				this.damageTaken = 0;
				this.isGatherable = true;
			}

			// Sent on every threshold hit, even when nothing was added.
			source.GetPlayerAttributesManager().UpdateClientInventory();
			source.GetPlayerAttributesManager().UpdateClientExperience();
		}
	}

	/// <summary>
	/// Only clients detect hits; damage is applied on the server through the chop command.
	/// </summary>
	[Client]
	void OnTriggerEnter(Collider collision)
	{
		if (!this.isGatherable)
		{
			return;
		}

		Pickupable p = collision.gameObject.GetComponent<Pickupable>();
		if (p == null)
		{
			return;
		}

		OdysseyItem item = p.GetComponent<OdysseyItem>();
		if (item == null)
		{
			return;
		}

		Item woodAxe = item.GetItem();

		if (woodAxe.item_type != Item.TYPE_WOODAXE)
		{
			return;
		}

		// An axe that no hand has held has no owner to chop for.
		if (p.GetOwner() == null)
		{
			return;
		}

		PlayerPickupManager man = p.GetOwner().GetComponent<PlayerPickupManager>();
		if (man == null)
		{
			return;
		}

		VRPlayerController controller = man.playerController;
		if (controller == null)
		{
			throw new Exception("Why is player controller null for this pickup manager?");
		}

		Tossable t = collision.gameObject.GetComponent<Tossable>();
		if (t == null)
		{
			throw new Exception("Why does this game object not have a tossable?");
		}

		float impact = t.EstimateImpact();

		// Light taps below MIN_IMPACT are ignored before any cooldown is used.
		if (impact < MIN_IMPACT)
		{
			Debug.LogWarning("Player didn't swing hard enough to cause damage.");
			return;
		}

		// Let's find the material offset.  If the player's axe is lower tier than tree, we throw an error.
		int treeMaterialNeeded = RequiredAxe[woodLogDrop.woodlog_type];

		int materialOffset = woodAxe.item_material - treeMaterialNeeded;

		// If the material offset is too low, the player needs to find a better tool.
		if (materialOffset < 0)
		{
			controller.DisplayClientMessage("You need a better axe to chop this tree!");
			Debug.LogWarning("This player cannot chop this tree with this axe!");
			return;
		}

		// Otherwise, we are going to want to take the same approach to pickaxes.  We will query the player to find if
		// they can dig, send a message to the server if they can, and then allow the server to determine how much damage
		// and such they did.
		PlayerGatherCooldown cd = controller.GetComponent<PlayerGatherCooldown>();

		// The cooldown is checked and started client-side before the command is sent.
		if (!cd.CanGather())
		{
			controller.DisplayMessage("You are swinging too quickly!");
			Debug.LogWarning("Player is swinging too quickly!");
			return;
		}

		// Now, we need to tell the server that we are capable of mining this rock.
		cd.StartCooldown();

		VRTK.VRTK_ControllerActions act = man.GetComponentInParent<VRTK.VRTK_ControllerActions>();

		if (act == null)
		{
			throw new Exception("Why is there no controller actions attached to the controller?");
		}

		// Give us some feedback when we hit the tree.
		act.TriggerHapticPulse(1);

		if (this.debug)
		{
			Debug.Log("We successfully hit the tree with impact: " + impact);
		}

		// Sends net ids rather than objects so the server can look up the tree and the axe.
		controller.CmdChop(impact, this.GetComponent<NetworkIdentity>().netId,
			item.GetComponent<NetworkIdentity>().netId);
	}

	/// <summary>
	/// Runs on server and clients, so every client shows the tree or the stump that isGatherable
	/// names; only the server counts down to the respawn.
	/// </summary>
	void Update()
	{
		if (this.isGatherable)
		{
			this.stumpPrefab.GetComponent<MeshRenderer>().enabled = false;
			this.gameObject.GetComponent<MeshRenderer>().enabled = true;
		}
		else
		{
			this.stumpPrefab.GetComponent<MeshRenderer>().enabled = true;
			this.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}

		if (!this.isGatherable && isServer)
		{
			this.timeRemaining -= Time.deltaTime;
			if (this.timeRemaining <= 0)
			{
				this.isGatherable = true;
				// Respawn refills logs from the table and clears damage.
				this.logsRemaining = TreeWoodLogs[this.woodLogDrop.woodlog_type];
				this.damageTaken = 0;
			}
		}
	}
}
