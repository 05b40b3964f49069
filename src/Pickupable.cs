/*
 * Lets a player's pickup manager hold and release an object. On pickup it takes the owner as
 * parent with a chosen local orientation and freezes physics; on drop it returns to the parent it
 * had at Awake and resumes physics. Only a PlayerPickupManager and actions of the configured type
 * are accepted.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;

public class Pickupable : Interactable
{
    [Tooltip("Whether or not this object snaps to the player's controller")]
    public bool snapsToHand;
    [Tooltip("Whether or not this object is only in the client scene")]
    public bool localObject;
    
    GameObject owner;
    Transform originalParentTransform;
    Rigidbody body;

    bool debug;
    [Tooltip("The orientation the object is in when it gets picked up")]
    public Vector3 pickedUpOrientation = Vector3.forward;
    [Tooltip("Used with pickedUpOrientation. Determines the axis rotation of the object")]
    public Vector3 pickedUpDirectionUp = Vector3.up;

    [Tooltip("Whether or not this objct can be picked up")]
    public bool canBePickedUp = true;
    [Tooltip("The action that can be used to pick up this object")]
    public Type pickupActionType = Interactable.Type.Trigger;

    public void Awake()
    {
        if (body == null) {
            body = this.GetComponent<Rigidbody>();
        }

        // Captured before any pickup reparents the object, so Dropped can put it back under its
        // scene parent.
        originalParentTransform = this.transform.parent;
    }

    public void PickedUp(UnityEngine.GameObject owner)
    {
        if(this.canBePickedUp == false)
        {
            Debug.LogError("This object cannot be picked up right now.");
            return;
        }

        if (debug)
        {
            Debug.Log("Pickupable: We have been picked up.");
        }

        // The owner is recorded on every instance, but only a local-only object, or one whose
        // owner this client has authority over, is parented below; localObject is tested first, so
        // a local object's owner needs no NetworkIdentity.
        this.owner = owner;

        // We only handle supporting the parenting of the object if
        // it's not a local only object.
        if (localObject || owner.GetComponent<NetworkIdentity>().hasAuthority)
        {
            // Set our position to be that of the pickup manager
            this.transform.parent = owner.transform;
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;

            Vector3 change_direction_up = Vector3.up;

            // We apply how the hand should look when we pick something up...
            // it's super easy.
            if (!pickedUpDirectionUp.Equals(Vector3.up))
            {
                change_direction_up = pickedUpDirectionUp;
            }

            // A zero orientation keeps the identity rotation set above, since a look rotation
            // needs a non-zero forward vector; the default forward with up gives no turn at all.
            if(!pickedUpOrientation.Equals(Vector3.zero))
            {
                if(debug) { Debug.Log("Used look rotation."); }

                Quaternion rotation = new Quaternion();

                if (debug) { Debug.Log("Picked up orientation: " + pickedUpOrientation); }

                rotation.SetLookRotation(pickedUpOrientation, change_direction_up);
                this.transform.localRotation = rotation;
            }

            if (debug)
            {
                Debug.Log("We have authority over this object and we assigned a new parent transform.");
            }

            if (localObject && debug)
            {
                Debug.Log("This item was a local only object.");
            }
        }
        
        if (body != null)
        {
            // Kinematic is set whether or not the object was parented, so physics stops moving it
            // on every instance while it is held.
            body.isKinematic = true;
        }
    }

    public void Dropped()
    {
        if (debug)
        {
            Debug.Log("Pickupable: We have been dropped.");
        }

        // Goes back to the parent captured in Awake even if this instance never reparented the
        // object.
        this.transform.parent = originalParentTransform;

        if (body != null)
        {
            body.isKinematic = false;
        }
    }
    
    public override bool IsCompatibleWithAction(Action action)
    {
        // The incoming action is mapped to its type and compared with pickupActionType, which
        // defaults to Trigger.
        if(Interactable.ActionToType(action) == pickupActionType)
        {
            return true;
        }

        return false;
    }

    public override bool IsCompatibleWithManager(UnityEngine.Component component)
    {
        if(component is PlayerPickupManager)
        {
            return true;
        }

        return false;
    }

    public GameObject GetOwner() { return this.owner; }
    public bool IsLocalObject() { return this.localObject; }
    public void SetLocalObject(bool localObject) { this.localObject = localObject; }
    public void SetCanBePickedUp(bool able) { this.canBePickedUp = able; }
    public bool CanBePickedUp() { return this.canBePickedUp; }
    public bool SnapsToHand() { return this.snapsToHand; }
}
