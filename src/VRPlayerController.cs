using UnityEngine;
using UnityEngine.Networking;

using VRTK;

using System.Collections.Generic;
using System;
using UnityEngine.Networking.Match;

public class VRPlayerController : NetworkBehaviour {

    
    public GameObject cameraRig;

    
    public GameObject handPrefab;

    private CameraRigManager cameraRigManager;
    private PlayerAttributesManager attrib;
    private FeedbackManager feedbackManager;


    //HAND STUFF
    private GameObject leftHand;
    private GameObject rightHand;



    private LinkedList<OnHandSpawned> handSpawnedCallbacks;

    public delegate void OnHandSpawned(GameObject hand, bool right);

    bool debug = true;

    public enum ControllerConnectedState
    {
        CONTROLLER_CONNECTED_RIGHT = 0,
        CONTROLLER_CONNECTED_LEFT = 1,
        CONTROLLER_CONNECTED_BOTH = 2
    }

    public void Awake()
    {
        if ( attrib == null )
        {
            attrib = GetComponent<PlayerAttributesManager>();
        }

        // Failing in Awake surfaces a missing attribute manager as soon as the object is created.
        if( !attrib)
        {
            throw new Exception("There is no attribute manager on the same object as this VRPlayerController!");
        }
    }

    public override void OnStartLocalPlayer()
    {
        if (!isClient) return;

        // A local player without authority is treated as a setup error rather than skipped.
        if (!hasAuthority) throw new Exception("We need authority over our local VRPlayerController!");

        if(feedbackManager == null)
        {
            feedbackManager = GetComponent<FeedbackManager>();
        }

        // The scene's singleton camera rig replaces whatever was assigned to cameraRig in the
        // inspector.
        cameraRig = CameraRigManager.crm_singleton.gameObject;

        //Set the positions and the rotations 
        cameraRig.transform.position = transform.position;
        cameraRig.transform.rotation = transform.rotation;

        cameraRigManager = cameraRig.GetComponent<CameraRigManager>();
        cameraRigManager.playerController = this;

        GameObject head = cameraRigManager.GetHead();

        // Parenting to the head makes this player object follow the tracked headset.
        transform.parent = head.transform;
        // In head-local space this sits 0.03 units below and 0.06 units behind the head.
        transform.localPosition = new Vector3(0, -0.03f, -0.06f);
        transform.localRotation = Quaternion.identity;

        if (handSpawnedCallbacks == null)
        {
            handSpawnedCallbacks = new LinkedList<OnHandSpawned>();
        }
    }

    [Command]
    public void CmdSpawnHands(ControllerConnectedState state)
    {
        

        // BOTH spawns the right hand first, then the left; each spawn sends its own RPC.
        if (state == ControllerConnectedState.CONTROLLER_CONNECTED_BOTH ||
            state == ControllerConnectedState.CONTROLLER_CONNECTED_RIGHT )
        {
            SpawnHand(true);
        }

        if (state == ControllerConnectedState.CONTROLLER_CONNECTED_BOTH ||
            state == ControllerConnectedState.CONTROLLER_CONNECTED_LEFT)
        {
            SpawnHand(false);
        }

    }

    [Server]
    internal void SpawnHand(bool right)
    {
        if (right)
        {
            rightHand = Instantiate(handPrefab);
        }
        else
        {
            leftHand = Instantiate(handPrefab);
        }

        GameObject hand = right ? rightHand : leftHand;
        // This sets the field on the server's instance only. The owning client sets it again when
        // the RPC arrives.
        hand.GetComponent<PlayerPickupManager>().playerController = this; // Must set the player controller, for some reason...

        hand.GetComponent<HandManager>().isRight = right;

        // Authority goes to this player's connection, so hasAuthority-gated code in the hand runs
        // on that client.
        NetworkServer.SpawnWithClientAuthority(hand, connectionToClient);
        if (debug) Debug.Log("Server: " + (right ? "Right" : "Left") + " hand spawned for " + attrib.GetUsername());


        // The netId is read after SpawnWithClientAuthority, because clients can only resolve a
        // spawned object.
        RpcHandSpawned(hand.GetComponent<NetworkIdentity>().netId, right);
    }

    [ClientRpc]
    public void RpcHandSpawned(NetworkInstanceId netid, bool right)
    {
        // On a host, the server path has already filled this field, so the lookup is skipped.
        // Remote clients resolve the hand by netId.
        GameObject hand = right ? rightHand : leftHand;
        if (hand == null)
        {
            if (right)
            {
                hand = rightHand = ClientScene.FindLocalObject(netid);
            }
            else
            {
                hand = leftHand = ClientScene.FindLocalObject(netid);
            }

            if(!hasAuthority && debug)
            {
                Debug.Log(attrib.GetUsername() + "'s " + (right ? "right" : "left") + " hand has spawned.");
            }
        }

        // Only the owning client attaches the hand to its own controllers, hides the controller
        // models and runs the callbacks.
        if(hasAuthority)
        {
            hand.transform.parent = (right ? cameraRigManager.GetRightController().transform : cameraRigManager.GetLeftController().transform);
            hand.transform.localRotation = Quaternion.identity;
            // Zero local offset and rotation snap the hand onto the controller transform.
            hand.transform.localPosition = Vector3.zero;
            hand.GetComponent<PlayerPickupManager>().playerController = this;

            // Make sure we update this LOCALLY!
            hand.GetComponent<PlayerInteractionManager>().UpdateComponents();

            // Set the local player controller of the voice over tooltip manager.
            hand.GetComponent<HandTooltipManager>().SetPlayerController(this);

            if (debug) Debug.Log("Our " + (right ? "right" : "left") + " hand has spawned.");

            cameraRigManager.HideControllerModels();
            DoHandSpawnedCallbacks(hand, right);
        }
    }

    [Client]
    public void AddHandSpawnedCallback(OnHandSpawned callback)
    {
        // Calls without authority are ignored. The callback list is created only in
        // OnStartLocalPlayer.
        if (!hasAuthority) return;

        handSpawnedCallbacks.AddLast(callback);
    }

    [Client]
    public void RemoveHandSpawnedCallback(OnHandSpawned callback)
    {
        if (!hasAuthority) return;

        handSpawnedCallbacks.Remove(callback);
    }

    internal void DoHandSpawnedCallbacks(GameObject hand, bool right)
    {
        foreach(OnHandSpawned callback in handSpawnedCallbacks)
        {
            callback.Invoke(hand, right);
        }
    }

    public void ControllerConnected(ControllerConnectedState state)
    {
        CmdSpawnHands(state);
    }

    public bool IsHand(GameObject obj)
    {
        // The null checks keep a null obj from matching a hand that has not spawned yet.
        if (rightHand != null && rightHand == obj) return true;
        if (leftHand != null && leftHand == obj) return true;

        return false;
    }


    // Character attribs stuff ect, denote character power, player level.
    /// <summary>
    /// Call to another player to set their local player controller's pick, prioritizing getting ore from material harder.
    /// To be called by clients.
    /// </summary>
    /// <param name="velocity"></param>
    /// <param name="mineable_id"></param>
    [Command] public void CmdMine(float velocity, NetworkInstanceId mineable_id, NetworkInstanceId pickaxe_id) {

        // These ids come from the client. Each failed lookup logs and returns, so MineMaterial is
        // reached only when all four objects resolve.
        GameObject mineable = NetworkServer.FindLocalObject(mineable_id);
        if(mineable == null)
        {
            Debug.LogError("You tried to mine something that isn't a network object!");
            return;
        }

        GameObject pickaxe = NetworkServer.FindLocalObject(pickaxe_id);
        if(pickaxe == null)
        {
            Debug.LogError("You didn't give us a valid pickaxe!");
            return;
        }

        OdysseyItem item = pickaxe.GetComponent<OdysseyItem>();
        if(item == null)
        {
            Debug.LogError("Why does your pickaxe not have an odyssey item?");
            return;
        }

        Mineable mineable_cmp = mineable.GetComponent<Mineable>();
        if(mineable_cmp == null)
        {
            Debug.LogError("You tried to mine something that isn't mineable!");
            return;
        }

        if (debug) Debug.Log("We are sending damage to the mineable...");
        mineable_cmp.MineMaterial(velocity, this, item.GetItem());
    }


    // Character attribs stuff ect, denote character power, player level.
    /// <summary>
    /// Call to another player to set their local player controller's pick, prioritizing getting ore from material harder.
    /// To be called by clients.
    /// </summary>
    /// <param name="velocity"></param>
    /// <param name="lumberable_id"></param>
    [Command] public void CmdChop(float velocity, NetworkInstanceId lumberable_id, NetworkInstanceId axe_id) {

        // This follows the same pattern as CmdMine: ChopTree runs only after the object, axe, item
        // and Lumberable all resolve.
        GameObject lumberable = NetworkServer.FindLocalObject(lumberable_id);
        if(lumberable == null)
        {
            Debug.LogError("You tried to mine something that isn't a network object!");
            return;
        }

        GameObject woodcutting_axe = NetworkServer.FindLocalObject(axe_id);
        if(woodcutting_axe == null)
        {
            Debug.LogError("You didn't give us a valid woodcutting axe!");
            return;
        }

        OdysseyItem item = woodcutting_axe.GetComponent<OdysseyItem>();
        if(item == null)
        {
            Debug.LogError("Why does your axe not have an odyssey item?");
            return;
        }

        Lumberable lumberable_cmp = lumberable.GetComponent<Lumberable>();
        if(lumberable_cmp == null)
        {
            Debug.LogError("You tried to chop something that isn't lumberable!");
            return;
        }

        if (debug) Debug.Log("We are sending damage to the lumberable...");
        lumberable_cmp.ChopTree(velocity, this, item.GetItem());
    }

    /// <summary>
    /// Checks if the given list of items can be commited into our inventory.
    /// </summary>
    /// <param name="items"></param>
    public bool CheckRecipes(LinkedList<Item> items)
    {
        OdysseyDBM dbm = OdysseyDBM.odbm;
        // The check runs against a PlayerInventory built from the current one. Ingredients taken
        // for earlier items count against later ones, so the whole batch must fit. An empty list
        // returns true, and an item without a recipe throws.
        PlayerInventory client_inv = new PlayerInventory(attrib.GetInventory());
        foreach (Item i in items)
        {
            Recipe recipe = dbm.GetRecipeByName(i.item_name);
            if (recipe == null) throw new Exception("There is no recipe for item: " + i.item_name);

            if (!client_inv.RemoveItems(recipe.ingredients)) return false;
        }

        return true;
    }

    /// <summary>
    /// Commits a given list of items into our inventory. It is assumed these items were successfully created by a player's lumberable
    /// or mineable material.
    /// </summary>
    /// <param name="items"></param>
    public void CommitRecipes(LinkedList<Item> items)
    {
        CmdCommitRecipes(items);
    }

    [Command]
    internal void CmdCommitRecipes(LinkedList<Item> items)
    {
        OdysseyDBM dbm = OdysseyDBM.odbm;
        PlayerInventory inv = attrib.GetInventory();

        // Once these items are committed, we remove any materials they
        // might need. The client shouldn't have been able to successfully
        // this if it is wrong!

        foreach (Item i in items)
        {
            Recipe recipe = dbm.GetRecipeByName(i.item_name);
            inv.RemoveItems(recipe.ingredients);
        }

        // Now, add the items to it's inventory.
        // The client SHOULD NEVER PREVIOUSLY REMOVE FROM IT'S INVENTORY HERE! THIS WILL FUCK EVERYTHING UP!
        foreach (Item i in items)
        {
            inv.Add(i);
        }

        // The client is updated only after both loops, so it receives the final state.
        attrib.UpdateClientInventory();
    }

    /// <summary>
    /// Server -> Server-client.
    /// Sends a message to the client to be displayed.
    /// </summary>
    /// <param name="message"></param>
    [Server]
    public void DisplayClientMessage(string message)
    {
        // A TargetRpc reaches only this player's connection, so other clients do not show the
        // message.
        TargetDisplayMessage(connectionToClient, message);
    }

    [TargetRpc]
    internal void TargetDisplayMessage(NetworkConnection connection, string message)
    {
        feedbackManager.AddText(message);
    }

    [Client]
    public void DisplayMessage(string message)
    {
        feedbackManager.AddText(message);
    }

    #region getters
    public GameObject GetRightHand()
    {
        return rightHand;
    }

    public GameObject GetLeftHand()
    {
        return leftHand;
    }

    public PlayerAttributesManager GetPlayerAttributesManager()
    {
        return attrib;
    }

    [Client]
    public CameraRigManager GetCameraRigManager()
    {
        return cameraRigManager;
    }

    [Client]
    public FeedbackManager GetFeedbackManager()
    {
        return feedbackManager;
    }
    #endregion
}
