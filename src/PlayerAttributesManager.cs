/*
 * Keeps one player's attributes (identity, inventory, armor, held items, status, experience) and
 * copies them from the server to clients. The server fills them through SetUserId then LoadFromDB,
 * and changes inventory and hands in the two inventory commands. Each change is pushed to every
 * client by ClientRpc. A joining client's own player becomes the static attributeAuthority and
 * asks for every manager's data. Players spawning later are requested through that same player. UI
 * code registers callbacks, which fire only on the local player's manager when data arrives.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerAttributesManager : NetworkBehaviour
{
    private string userid;
    private string username;
    private string title;

    /// <summary>
    /// Created together in Awake, so a non-null inventory means all five containers exist; incoming
    /// data is merged into them with ApplyChanges rather than replacing them.
    /// </summary>
    private PlayerInventory inventory;
    private PlayerArmor armor;
    private PlayerHolding holding;
    private PlayerStatus status;
    private PlayerExperience experience;

    private VRPlayerController playerController;

    /// <summary>
    /// The manager on this client's own player; commands can only be sent through it, so all
    /// requests about other players go through this reference.
    /// </summary>
    public static PlayerAttributesManager attributeAuthority;

    /// <summary>
    /// False until a full update has been applied on this client; read through IsReady.
    /// </summary>
    private bool clientReady;

    public static LinkedList<PlayerAttributesManager> allManagers;
    public LinkedList<OnAttributesUpdated> attributeUpdateCallbacks;
    public delegate void OnAttributesUpdated();

    public void Awake()
    {
        if (inventory == null)
        {
            inventory = new PlayerInventory();
            armor = new PlayerArmor();
            holding = new PlayerHolding();
            status = new PlayerStatus();
            experience = new PlayerExperience();
        }
        if (attributeUpdateCallbacks == null)
        {
            attributeUpdateCallbacks = new LinkedList<OnAttributesUpdated>();
        }
    }

    public void Start()
    {
        // The commands below need this controller to check that a given network ID is one of this
        // player's hands.
        playerController = GetComponent<VRPlayerController>();
        if (playerController == null)
            throw new Exception("Why isn't there a VR player controller on this player?");
    }
    
    [Client]
    public override void OnStartClient()
    {
        clientReady = false;
        // Only once this client's own player exists can it ask the server, through that player,
        // about players spawning after it.
        if (attributeAuthority != null)
        {
            NetworkInstanceId selfId = GetComponent<NetworkIdentity>().netId;
            attributeAuthority.CmdRequestFullUpdateForOther(selfId);
        }
    }

    [Client]
    public override void OnStartAuthority()
    {
        // A second owned player would leave earlier requests tied to the wrong object, so this
        // fails loudly instead.
        if (attributeAuthority != null)
            throw new Exception("Tried to assign more than one attribute authority!");

        attributeAuthority = this;
        // Sent once, as soon as authority is known, to fetch every known player's data including
        // this one's.
        CmdRequestInitialUpdate();

    }

    [Server]
    public void LoadFromDB()
    {
        OdysseyDBM odbm = OdysseyDBM.odbm;

        if (odbm == null)
            throw new Exception("Database is not setup!");

        // The literal string "null" is treated the same as a missing id; SetUserId must have been
        // called before this.
        if (userid == null || userid.Equals("null"))
            throw new Exception("unknown user id");
        
        username = odbm.UserIdToUserName(userid);
        title = odbm.GetUserTitle(userid);

        inventory.ApplyChanges(odbm.GetPlayerInventory(userid));
        armor.ApplyChanges(odbm.GetPlayerEquipedArmor(userid));
        holding.ApplyChanges(odbm.GetPlayerHolding(userid));
    }

    [Command]
    public void CmdRequestFullUpdateForOther(NetworkInstanceId other)
    {
        // Runs on the server for the requesting player; the reply is sent only to that player's
        // connection, but invoked on the other player's object.
        GameObject otherObject = NetworkServer.FindLocalObject(other).gameObject;
        PlayerAttributesManager otherManager = otherObject.GetComponent<PlayerAttributesManager>();

        Debug.Log("Sending " + username + " an update for " + otherManager.GetUsername());

        NetworkInstanceId selfId = GetComponent<NetworkIdentity>().netId;

        otherManager.TargetReceiveFullUpdateForOther(connectionToClient, other, otherManager.userid, otherManager.username, otherManager.inventory, otherManager.armor, otherManager.holding);
    }

    [Command]
    public void CmdRequestInitialUpdate()
    {
        Debug.Log(username + " has requested an initial update!");
        // Sends one targeted reply per entry in allManagers, so the client receives each player's
        // data separately.
        foreach (PlayerAttributesManager manager in allManagers)
        {
            NetworkInstanceId netid = manager.gameObject.GetComponent<NetworkIdentity>().netId;

            Debug.Log("Sending them information for " + manager.GetUsername());
            manager.TargetReceiveFullUpdateForOther(connectionToClient, netid, manager.userid, manager.username, manager.inventory, manager.armor, manager.holding);
        }
    }

    [TargetRpc]
    public void TargetReceiveFullUpdateForOther(
        NetworkConnection conn,
        NetworkInstanceId player,
        string userid,
        string username,
        PlayerInventory inventory,
        PlayerArmor armor,
        PlayerHolding holding)
    {
        // The target object is looked up again by id on the client, and the data is copied into
        // that manager's own fields.
        GameObject otherObject = ClientScene.FindLocalObject(player);
        PlayerAttributesManager otherManager = otherObject.GetComponent<PlayerAttributesManager>();

        otherManager.userid = userid;
        otherManager.username = username;
        otherManager.inventory.ApplyChanges(inventory);
        otherManager.armor.ApplyChanges(armor);
        otherManager.holding.ApplyChanges(holding);
        otherManager.clientReady = true;
        // Callbacks run only if this object is the local player, per DoAttributeUpdateCallbacks.
        DoAttributeUpdateCallbacks();

        Debug.Log(this.username + " received full update for player: " + username);
    }

    /// <summary>
    /// Called on the server after a change; the RPC runs on every client's copy of this player.
    /// </summary>
    public void UpdateClientInventory()
    {
        RpcUpdateInventory(inventory);
    }

    [ClientRpc]
    internal void RpcUpdateInventory(PlayerInventory inventory)
    {
        Debug.Log(attributeAuthority.GetUsername() + " has received an inventory update for: " + username);
        // Merges into the existing inventory instead of replacing the reference, so holders of
        // GetInventory keep seeing current data.
        this.inventory.ApplyChanges(inventory);
        DoAttributeUpdateCallbacks();
    }

    public void UpdateClientHolding()
    {
        RpcUpdateHolding(holding);
    }

    [ClientRpc]
    internal void RpcUpdateHolding(PlayerHolding holding)
    {
        Debug.Log(attributeAuthority.GetUsername() + " has received a holding update for: " + username);
        this.holding.ApplyChanges(holding);
        DoAttributeUpdateCallbacks();
    }

    public void UpdateClientExperience()
    {
        RpcUpdateClientExperience(experience);
    }

    [ClientRpc]
    internal void RpcUpdateClientExperience(PlayerExperience exp)
    {
        Debug.Log(attributeAuthority.GetUsername() + " has received an experience update for: " + username);
        experience.ApplyChanges(exp);
        DoAttributeUpdateCallbacks();
    }

    [Command]
    public void CmdPlaceItemInInventory(NetworkInstanceId hand_id, int row, int col)
    {
        Debug.Log("Server was asked by a player to add an item to their inventory.");

        // Be sure the row and column are valid
        if (row < 0 || row >= 4 || col < 0 || col >= 3)
        {
            Debug.Log("You sent us a bad row or column: (" + row + ", " + col + ")");
            return;
        }

        // Be sure we are placing the item into an empty slot
        if (inventory.Get(row, col) != null)
        {
            Debug.LogError("You tried to place something in an occupied slot.");
            return;
        }

        GameObject hand = NetworkServer.FindLocalObject(hand_id);
        // Only a hand belonging to this player's controller is accepted; any other object id is
        // rejected at the end.
        if (playerController.IsHand(hand))
        {
            PlayerPickupManager ppm = hand.GetComponent<PlayerPickupManager>();
            if (ppm == null)
                throw new Exception("This hand has no pickup manager!!");

            // Make sure we're holding something to begin with.
            GameObject holding = ppm.GetHoldingObject();
            if (holding == null)
            {
                Debug.LogError("You're not holding an object!");
                return;
            }

            // Make sure the thing we're holding is an item. We don't want them placing random objects in their inventory.
            OdysseyItem item_script = holding.GetComponent<OdysseyItem>();
            if (item_script == null)
            {
                Debug.LogError("The item you are holding is not an item??");
                return;
            }

            // Now get the item itself and add it to the inventory.
            Item item = item_script.GetItem();
            if (item == null)
            {
                Debug.LogError("The item you're holding is not valid!!");
                return;
            }

            Debug.Log("Server: Adding the item to the inventory: " + item);
            inventory.Set(row, col, item);
            
            // Destroy the object that the player was holding so they won't have it twice.
            Debug.Log("Server: Destroying network object...");
            // The world object is destroyed only after the item is stored in the grid, so the item
            // is kept in exactly one place.
            NetworkServer.Destroy(holding);
            Debug.Log("Server: Telling clients the item was removed from the player's hand");
            ppm.RpcRemoveItemFromHand();

            HandManager hm = hand.GetComponent<HandManager>();
            bool isRight = hm.IsRightHand();
            // The matching hand record is cleared, so the holding data sent next shows that hand
            // as empty.
            if (isRight)
            {
                this.holding.SetRightHand(null);
            }
            else
            {
                this.holding.SetLeftHand(null);
            }

            Debug.Log("Server: The server is updating the holding information for clients");
            UpdateClientHolding();

            // The holding update goes out before the inventory update, so clients always receive
            // both after a successful placement.
            UpdateClientInventory();
        }
        else
        {
            Debug.LogError("You sent us an ID that isn't a hand.");
        }
    }
    
    [Command]
    public void CmdTakeItemFromInventory(NetworkInstanceId hand_id, int row, int col)
    {
        Debug.Log("Server was asked by a player to pickup an item from their inventory.");

        // Be sure the row and column are valid
        if (row < 0 || row >= 4 || col < 0 || col >= 3)
        {
            Debug.Log("You sent us a bad row or column: (" + row + ", " + col + ")");
            return;
        }

        // Be sure that there's actually an item at the location the player is asking us for
        Item item = inventory.Get(row, col);
        // A slot counts as empty if it is null or its item name is the string "null".
        if (item == null || item.item_name.Equals("null"))
        {
            Debug.LogError("You tried to pickup something from an empty slot!.");
            return;
        }

        // The item's prefab is loaded by the path stored in item_prefab; a missing prefab ends the
        // request before any state changes.
        UnityEngine.Object obj = Resources.Load(item.item_prefab);
        if (obj == null)
        {
            Debug.LogError("This item's prefab doesn't exist: " + item.item_prefab);
            return;
        }

        // Check if the given hand is actually a hand
        GameObject hand = NetworkServer.FindLocalObject(hand_id);
        if (playerController.IsHand(hand))
        {
            PlayerPickupManager ppm = hand.GetComponent<PlayerPickupManager>();

            if (ppm == null)
                throw new Exception("This hand has no pickup manager!!");

            // Be sure that this hand is free
            if (ppm.GetHoldingObject() != null)
            {
                Debug.LogError("Server: Client tried to pickup something but their hand is full!");
                return;
            }

            // Create the new item on the server
            GameObject newItem = Instantiate(obj) as GameObject;
            // The spawned object is owned by the requesting client; a failed spawn is only logged,
            // and the remaining steps still run.
            if (!NetworkServer.SpawnWithClientAuthority(newItem, connectionToClient))
            {
                Debug.LogError("We couldn't spawn the given item with client authority!");
            }

            NetworkIdentity itemID = newItem.GetComponent<NetworkIdentity>();

            // Put this item in their hand
            HandManager hm = hand.GetComponent<HandManager>();
            bool isRight = hm.IsRightHand();
            
            if (isRight)
            {
                // The hand record is updated before the slot is cleared; both are then sent to
                // clients.
                holding.SetRightHand(item);
            }
            else
            {
                holding.SetLeftHand(item);
            }

            Debug.Log("Server: The server is updating the holding information for clients");
            UpdateClientHolding();

            // Remove the item from the inventory
            inventory.Remove(row, col);

            Debug.Log("Server: The server is updating the inventory information for clients");
            UpdateClientInventory();

            Debug.Log("Server: The server is notifying clients that the object has been picked up.");
            // Clients are given the spawned object's network id so the hand can attach to it.
            ppm.RpcPickedUpObject(itemID.netId);
        }
        else
        {
            Debug.LogError("You sent us an ID that isn't a hand.");
        }
    }

    [Server]
    public void GivePlayerMiningExperience(int exp)
    {
        // Negative amounts are ignored and zero adds nothing; experience is not sent here, so
        // UpdateClientExperience must be called to reach clients.
        if (exp < 0)
            return;

        experience.exp_mining += exp;
    }

    [Server]
    public void GivePlayerLumberjackingExperience(int exp)
    {
        if (exp < 0)
            return;

        experience.exp_lumberjacking += exp;
    }

    [Client]
    public void DoAttributeUpdateCallbacks()
    {
        // Only the local player's manager runs callbacks, so listeners react only to this client's
        // own data.
        if (!isLocalPlayer)
            return;

        // Callbacks run in the order they were added.
        foreach (OnAttributesUpdated callback in attributeUpdateCallbacks)
        {
            callback();
        }
    }

    [Client]
    public void AddAttributeUpdateCallback(OnAttributesUpdated callback)
    {
        attributeUpdateCallbacks.AddLast(callback);
    }

    [Client]
    public void RemoveAttributeUpdateCallback(OnAttributesUpdated callback)
    {
        // Removes the first matching delegate only; a callback added twice stays registered once.
        attributeUpdateCallbacks.Remove(callback);
    }

    [Server]
    public void SetUserId(string userid)
    {
        this.userid = userid;
    }

    public string GetUsername()
    {
        return username;
    }

    public string GetTitle()
    {
        return title;
    }

    public string GetUserId()
    {
        return userid;
    }

    public PlayerInventory GetInventory()
    {
        return inventory;
    }

    public PlayerArmor GetArmor()
    {
        return armor;
    }

    public PlayerHolding GetHolding()
    {
        return holding;
    }

    public PlayerStatus GetStatus()
    {
        return status;
    }

    public PlayerExperience GetExperience()
    {
        return experience;
    }

    public bool IsReady()
    {
        return clientReady;
    }
}
