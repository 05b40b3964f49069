using UnityEngine;
using UnityEngine.Networking;
using VRTK;

using System.Collections.Generic;
using System;

public class PlayerInteractionManager : NetworkBehaviour
{
    [HideInInspector] public VRPlayerController playerController;
    [HideInInspector] public HandManager hand;
    [HideInInspector] public PlayerPickupManager pickup;

    bool debug = true;

    List<Interactable> overlapping;
    VRTK_ControllerEvents controllerEvents;
    
    LinkedList<InteractionManager> managers;

    /// <summary>
    /// Each reference is filled only when still null, so values assigned before the client starts
    /// are kept.
    /// </summary>
    public override void OnStartClient()
    {
        if (overlapping == null)
        {
            overlapping = new List<Interactable>();
        }

        if (playerController == null)
        {
            playerController = GetComponent<VRPlayerController>();
        }

        if (hand == null)
        {
            hand = GetComponent<HandManager>();
        }

        if(pickup == null)
        {
            pickup = GetComponent<PlayerPickupManager>();
        }

        if(managers == null)
        {
            managers = new LinkedList<InteractionManager>();
            // The pickup manager is resolved above, so it is added first and has the highest
            // priority. Managers added later go after it. This seeding happens only when the list
            // did not exist yet.
            managers.AddLast(pickup);
        }
                
    }

    /// <summary>
    /// Must be called by the VRPlayerController when the controllers update.
    /// </summary>
    [Client]
    public void UpdateComponents()
    {
        // The handlers are subscribed only once, because controllerEvents is cached after the
        // first successful lookup. If no VRTK_ControllerEvents is found in the parents, this
        // throws, and the next call tries again.
        if (controllerEvents == null)
        {
            controllerEvents = GetComponentInParent<VRTK_ControllerEvents>();
            if(controllerEvents != null)
            {
                controllerEvents.TriggerPressed += new ControllerInteractionEventHandler(OnTriggerPressed);
                controllerEvents.TriggerReleased += new ControllerInteractionEventHandler(OnTriggerReleased);

                controllerEvents.ButtonOnePressed += new ControllerInteractionEventHandler(OnMenuButtonPressed);
                controllerEvents.ButtonOneReleased += new ControllerInteractionEventHandler(OnMenuButtonReleased);

                controllerEvents.GripPressed += new ControllerInteractionEventHandler(OnSideButtonPressed);
                controllerEvents.GripReleased += new ControllerInteractionEventHandler(OnSideButtonReleased);

                if(debug) Debug.Log("Now listening for controller events.");
            }
            else
            {
                throw new Exception("Couldn't find controller events!");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the owning client tracks overlaps, so the server's and other players' copies of
        // this hand ignore trigger events.
        if (!hasAuthority || !isClient) return;

        Interactable interact = other.gameObject.GetComponent<Interactable>();

        if(interact)
        {
            // Each enter adds one entry and each exit removes one. If enter fires twice for one
            // object, it stays listed until two exits arrive.
            overlapping.Add(interact);

            // Overlap start and stop go through the same manager chain as button actions.
            OnActionForInteractable(Interactable.Action.StartOverlapping, interact);

            if (debug) Debug.Log("Client: We are now overlapping with a new interactable object.");
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (!hasAuthority || !isClient) return;

        Interactable interact = other.gameObject.GetComponent<Interactable>();

        if (interact)
        {
            overlapping.Remove(interact);

            OnActionForInteractable(Interactable.Action.StopOverlapping, interact);
            
            if (debug) Debug.Log("Client: We stopped overlapping with an object.");
        }
    }

    internal void OnAction(Interactable.Action action)
    {
        // Remember to remove any null or unactive elements
        overlapping.RemoveAll(item => item == null);
        // This must run after the null pass, because it dereferences item.gameObject. Unity's
        // overloaded == treats destroyed objects as null, so the first pass removes those too.
        overlapping.RemoveAll(item => !item.gameObject.activeInHierarchy);

        if (debug) Debug.Log("PlayerInteractionManager -- Received action: " + action);

        // When we receive an action for this hand, we must propagate it to all the overlapping
        // interactible objects. The object decides what to do with the action, as well as the
        // given interaction manager which the hand decides which one to prioritize.
        foreach (Interactable interact in overlapping)
        {
            // The first interactable that handles the action stops the loop, so the rest never see
            // it. Interactables are tried in the order they were entered.
            if (OnActionForInteractable(action, interact)) return;
        }

        if(debug) Debug.LogWarning("PlayerInteractionManager -- OnAction was not handled!");
    }

    /// <summary>
    /// Passes the action down to the interaction managers. Will return true if the action was determined.
    /// The managers are given in order of importance.
    /// </summary>
    /// <param name="action"></param>
    /// <param name="interact"></param>
    /// <returns></returns>
    internal bool OnActionForInteractable(Interactable.Action action, Interactable interact)
    {
        if (debug) Debug.Log("OnActionForInteractable -- handling action: " + action);

        // An interactable may want to prioritize it's actions in a certain way OR may want to restrict certain actions to certain players!
        foreach(InteractionManager manager in managers)
        {
            // The && short-circuits, so manager.OnAction runs only when both compatibility checks
            // pass. The first manager returning true ends the search, which makes list order the
            // priority order.
            if (interact.IsCompatibleWithManager(manager) && interact.IsCompatibleWithAction(action) && manager.OnAction(interact, action, this)) return true;
        }

        if (debug) Debug.LogWarning("PlayerInteractionManager -- OnActionForInteractible did not handle the action.");
        return false;
    }

    [Client]
    public void AddInteractionManager(InteractionManager manager)
    {
        // New managers go at the end, so they rank below every manager already registered.
        managers.AddLast(manager);
    }

    [Client]
    public void RemoveInteractionManager(InteractionManager manager)
    {
        // Removing a manager that is not registered does nothing.
        managers.Remove(manager);
    }

    #region VTRK_Listeners

    /// <summary>
    /// Event listener for when the trigger of the controller is pressed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnTriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.TriggerPressed);
    }

    /// <summary>
    /// Event listener for when the side button of the controller is pressed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnSideButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.GripPressed);
    }

    /// <summary>
    /// Event listener for when the menu (applications or grip) button is pressed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnMenuButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.MenuPressed);
    }

    /// <summary>
    /// Event listener for when the trigger of the controller is released.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnTriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.TriggerReleased);

    }

    /// <summary>
    /// Event listener for when the side button of the controller is released.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnSideButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.GripReleased);

    }

    /// <summary>
    /// Event listener for when the menu (applications or grip) button is released.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnMenuButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
        OnAction(Interactable.Action.MenuReleased);
    }

    #endregion
}
