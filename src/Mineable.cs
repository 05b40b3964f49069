/*
 * Runs a mineable rock in a networked VR scene. Clients detect a pickaxe swinging into the rock
 * and send a mine request. The server applies the damage, hands out ore, stone and mining
 * experience, and then locks the rock until its respawn timer runs out. The rock's ore type, read
 * from the ore prefab, indexes the per-ore tables, while the pickaxe's material indexes the damage
 * multipliers. The synced isGatherable flag is the shared state: the server flips it, and every
 * instance picks the original or the bare material from it each frame.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using VRTK;

public class Mineable : NetworkBehaviour
{
    [Tooltip("The prefab for the ore that this rock generates ")]
    public OdysseyOre orePrefab;
    [SyncVar]
    bool isGatherable;
    Renderer oreRenderer;
    Material originalMateral;
    public Material bareMaterial;

    Ore dropOre;
    Ore dropStone;
    int oreHitpoints;
    int respawnTime;

    float timeRemaining;

    float damageTaken;

    bool debug;
    static readonly float MAX_IMPACT = 4.0f;
    static readonly float MIN_IMPACT = 1.0f;
    // array contains a list of multipliers per pickaxe
    static readonly float[] PickaxeDamages = {0.0f, 1.0f, 1.5f, 3.0f, 5.0f, 8.0f};
    /// <summary>
    /// This table and the four below it are indexed by the rock's ore_type; for ore type 2 a broken
    /// rock has a 0.4 stone chance, needs 30 damage, gives 4 experience and respawns after 15
    /// seconds.
    /// </summary>
    static readonly float[] StoneDropProbabilities = {0.0f, 0.15f, 0.4f, 0.0f, 0.0f, 0.0f};
    static readonly int[] OreExperience = { 0, 3, 4, 0, 10, 15 };
    static readonly int[] OreHitpoints = { 0, 20, 30, 0, 100, 400 };
    static readonly int[] OreRespawnTimes = { 0, 10, 15, 0, 30, 60 };
    static readonly int[] RequiredPickaxe = { 0, Item.MATERIAL_WOOD, Item.MATERIAL_STONE, 0, Item.MATERIAL_BRONZE, Item.MATERIAL_IRON };
    /// <summary>
    /// Indexed by how many material levels the pickaxe is above the required one, capped at the
    /// last entry; the value is the largest extra amount added on top of the one guaranteed ore.
    /// </summary>
    static readonly int[] AdditionalDrops = { 0, 1, 1, 2, 2, 3, 3, 3, 4 };

    internal void SetupProperties()
    {
        // Each field is filled only while still null, so calling this from both client start and
        // server start on a host does no double work.
        if(dropOre == null)
        {
            OdysseyOre temp = orePrefab.GetComponent<OdysseyOre>();
            
            if(temp == null)
            {
                throw new Exception("You must give us an item to drop!!");
            }

            dropOre = temp.GetOre();
        
            if(dropOre == null)
            {
                throw new Exception("You must give us a valid ore to drop.");
            }
        }

        if(dropStone == null)
        {
            dropStone = OdysseyDBM.odbm.GetOreByName("Stone");

            if(dropStone == null)
            {
                throw new Exception("Why is there no stone in the database?");
            }
        }

        if(originalMateral == null)
        {
            originalMateral = this.GetComponent<Renderer>().material;
        }

        if(oreRenderer == null)
        {
            oreRenderer = this.GetComponent<Renderer>();
        }
    }

    public override void OnStartClient()
    {
        this.SetupProperties();
    }

    [Server]
    public override void OnStartServer()
    {
        this.SetupProperties();

        // Setup the items that needs to be dropped when you attack this object.
        int ore_type = dropOre.ore_type;

        this.oreHitpoints = OreHitpoints[ore_type];
        this.respawnTime = OreRespawnTimes[ore_type];

        damageTaken = 0.0f;
        timeRemaining = 0.0f;
        this.isGatherable = true;

        if (bareMaterial == null)
        {
            throw new Exception("You must set the bare material texture for this mineable!");
        }

        // Each check looks up the multiplier through an Item material constant and compares it
        // with the entry at the position expected for that material, and the length must equal
        // Item.MATERIAL_COUNT. A change to the constants that breaks this indexing stops the
        // server from starting.
        if(PickaxeDamages[Item.MATERIAL_NULL] != PickaxeDamages[0] ||
            PickaxeDamages[Item.MATERIAL_WOOD] != PickaxeDamages[1] ||
            PickaxeDamages[Item.MATERIAL_STONE] != PickaxeDamages[2] ||
            PickaxeDamages[Item.MATERIAL_BRONZE] != PickaxeDamages[3] ||
            PickaxeDamages[Item.MATERIAL_IRON] != PickaxeDamages[4] ||
            PickaxeDamages[Item.MATERIAL_STEEL] != PickaxeDamages[5] ||
            PickaxeDamages.Length != Item.MATERIAL_COUNT)
        {
            throw new Exception("The pickaxe damage tables are invalid!");
        }
    }

    [Server]
    public void MineMaterial(float impact_velocity, VRPlayerController source, Item pickaxe)
    {
        // The server checks the synced flag itself, so a request that arrives after the rock has
        // broken is ignored.
        if (this.isGatherable == false)
        {
            return;
        }

        // NaN fails every comparison, so it is tested on its own; without it a NaN impact would
        // pass the minimum check and spoil damageTaken.
        if (float.IsNaN(impact_velocity) || impact_velocity < MIN_IMPACT)
        {
            return;
        }

        int ore_type = dropOre.ore_type;
        int required_pick = RequiredPickaxe[ore_type];
        // Negative means the pickaxe material is below the one this ore needs; zero or more is how
        // many levels above it.
        int pick_diff = pickaxe.item_material - required_pick;

        if(pick_diff < 0)
        {
            Debug.LogWarning("This player cannot mine this ore with this pickaxe!");
            return;
        }

        // Clamped to MAX_IMPACT before scaling, e.g. an impact of 6 with a material 2 pickaxe
        // deals min(6, 4) * 1.5 = 6 damage, so a 30 hitpoint rock breaks on the fifth such hit.
        float final_impact = Mathf.Min(impact_velocity, MAX_IMPACT);
        final_impact *= PickaxeDamages[pickaxe.item_material];
        damageTaken += final_impact;

        if (debug)
        {
            Debug.Log("Damage Threshhold: " + oreHitpoints + " Damage Taken: " + damageTaken + " Damage dealt: " + final_impact);
        }

        if (damageTaken >= oreHitpoints)
        {
            // We have broken the rock
            PlayerInventory pi = source.GetPlayerAttributesManager().GetInventory();

            // Figure out if the stone drops.. 
            float drop_chance = StoneDropProbabilities[ore_type];
            float r = UnityEngine.Random.value;

            if(r < drop_chance)
            {
                if(pi.Add(dropStone))
                {
                    source.DisplayClientMessage("Stone added");
                } else
                {
                    // A stone that does not fit in the inventory is spawned at the rock from the
                    // prefab path stored on the stone item, owned by the miner's client.
                    NetworkServer.SpawnWithClientAuthority((GameObject)Instantiate(Resources.Load(dropStone.item_prefab), transform.position, Quaternion.identity), source.connectionToClient);
                }
            }
            
            // Select additional drop based on pickaxe material. We assume that the last
            // pickaxe added is the highest level of pickaxe so we cap it.
            if(pick_diff >= AdditionalDrops.Length)
            {
                pick_diff = AdditionalDrops.Length - 1;
            }

            // For example pick_diff 0 gives drop_amount 1 and then 1 or 2 ore, while pick_diff 8
            // or more gives 4 and then 1 to 5 ore, since the random value is rounded before one is
            // added.
            int drop_amount = AdditionalDrops[pick_diff];
            
            // gives a random range of 1 to 5
            int amount_to_drop = (int)Mathf.Round(UnityEngine.Random.value * drop_amount) + 1;

            // add minerals to user's inventory
            int added_amount = pi.Add(dropOre, amount_to_drop);

            // Add returns how many ore fit; experience is granted once per broken rock when at
            // least one fit, not once per ore.
            if(added_amount > 0)
            {
                if (debug)
                {
                    Debug.Log("Server: Player " + source.GetPlayerAttributesManager().GetUsername() + " has received " + added_amount + " ores: " + dropOre);
                }
                if(added_amount == 1)
                {
                    source.DisplayClientMessage(dropOre.item_name + " added");
                } else
                {
                    source.DisplayClientMessage(added_amount + " " + dropOre.item_name + "s added");
                }
                
                // There was enough room for the materials dropped
                int exp_received = OreExperience[dropOre.ore_type];
                
                // Reading the mining skill before and after granting experience is how a level-up
                // is detected for the message.
                int old_level = source.GetPlayerAttributesManager().GetExperience().GetMiningSkill();
                source.GetPlayerAttributesManager().GivePlayerMiningExperience(exp_received);
                int new_level = source.GetPlayerAttributesManager().GetExperience().GetMiningSkill();

                int level_diff = new_level - old_level;

                if(level_diff > 0)
                {
                    source.DisplayClientMessage("Your mining skill is now level " + new_level + "!");
                }
            } else
            {
                if (debug)
                {
                    Debug.Log("Server: Player's inventory is full! " + source.GetPlayerAttributesManager().GetUsername());
                }
                
                if(debug)
                {
                    Debug.LogError((amount_to_drop - added_amount) + " ore needs to be dropped on the ground.");
                }
            }

            // What doesn't fit in the inventory is dropped on the ground by the rock.
            for(int i = added_amount; i < amount_to_drop; i++)
            {
                // Spawns one ore prefab per ore that did not fit, e.g. 3 rolled with 1 added
                // spawns 2, each owned by the miner's client.
                NetworkServer.SpawnWithClientAuthority((GameObject)Instantiate(orePrefab.gameObject, transform.position, Quaternion.identity), source.connectionToClient);
            }
            
            // Mark the object as stale up until we respawn it.
            damageTaken = 0.0f;
            // Flipping the synced flag switches every client to the bare material and makes both
            // client and server reject swings until Update restores it.
            this.isGatherable = false;
            timeRemaining = respawnTime;
            source.GetPlayerAttributesManager().UpdateClientInventory();
            source.GetPlayerAttributesManager().UpdateClientExperience();
        }
    }

    [Client]
    void OnTriggerEnter(Collider collision)
    {
        // Only objects with a NetworkIdentity that this client has authority over go on, so a
        // swing is reported by the client holding the pickaxe and not by every client that sees
        // the collision.
        NetworkIdentity nid = collision.GetComponent<NetworkIdentity>();
        
        if(nid == null) {
            return;
        }

        if(nid.hasAuthority == false)
        {
            return;
        }
        
        if(this.isGatherable == false) {
            return;
        }

        Pickupable p = collision.gameObject.GetComponent<Pickupable>();

        if(p == null) {
            return;
        }

        OdysseyItem odi = p.GetComponent<OdysseyItem>();

        if(odi == null) {
            return;
        }

        Item picked_up = odi.GetItem();
        
        if(picked_up.item_type != Item.TYPE_PICKAXE) {
            return;
        }

        PlayerPickupManager ppm = p.GetOwner().GetComponent<PlayerPickupManager>();
        
        if(ppm == null) {
            return;
        }

        VRPlayerController vrpc = ppm.playerController;

        if(vrpc == null) {
            throw new Exception("Why is player controller null for this pickup manager?");
        }

        // We must be trying to mine something if we have a pickaxe and
        // it's enabled. Damage to the rock is calculated by the speed
        // of the pickaxe.
        Tossable toss = collision.gameObject.GetComponent<Tossable>();

        if(toss == null) {
            throw new Exception("Why does this game object not have a tossable?");
        }

        float impact = toss.EstimateImpact();

        if(impact < MIN_IMPACT) {
            Debug.LogWarning("Player didn't swing hard enough to cause damage.");
            return;
        }
        
        int ore_type = dropOre.ore_type;
        int required_pick = RequiredPickaxe[ore_type];
        // The tier check here only gives the player a hint; MineMaterial makes the same check on
        // the server.
        int pick_diff = picked_up.item_material - required_pick;

        // If we don't have a high enough pickaxe to mine this rock, we
        // need to hint on stopping.
        if(pick_diff < 0)
        {
            vrpc.DisplayClientMessage("You need a better pickaxe to mine this ore!");
            Debug.LogWarning("This player cannot mine this ore with this pickaxe!");
            return;
        }
        
        PlayerGatherCooldown pgc = vrpc.GetComponent<PlayerGatherCooldown>();

        if(pgc.CanGather() == false) {
            vrpc.DisplayMessage("You are swinging too quickly!");
            Debug.LogWarning("Player is swinging too quickly!");
            return;
        }
        
        // Player may try mining after this
        pgc.StartCooldown();
        
        // Find the VRTK's xbox 360 controller for haptic feedback
        VRTK_ControllerActions vc_action = ppm.GetComponentInParent<VRTK_ControllerActions>();

        if(vc_action == null) {
            throw new Exception("Why is there no controller actions attached to the controller?");
        }

        vc_action.TriggerHapticPulse(1.0f);

        if(debug) {
            Debug.Log("We successfully hit the ore with impact: " + impact);
        }

        vrpc.CmdMine(impact, this.GetComponent<NetworkIdentity>().netId, p.GetComponent<NetworkIdentity>().netId);
    }

    void Update()
    {
        // Only the client should update the graphics.
        if (isGatherable)
        {
            oreRenderer.material = originalMateral;
        }
        else
        {
            oreRenderer.material = bareMaterial;
        }

        if(isServer)
        {
            // if we are not gatherable, we need to wait
            // before reenabling the object
            if(isGatherable == false)
            {
                // Counted by frame time on the server only, e.g. a respawn time of 10 covers 10
                // seconds of frames before the flag turns back on.
                this.timeRemaining -= Time.deltaTime;

                if(timeRemaining <= 0.0f)
                {
                    // We can now gather this object.
                    this.isGatherable = true;
                }
            }
        }
    }
}
