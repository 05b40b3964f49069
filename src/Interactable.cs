using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base for objects that respond to controller actions; subclasses opt in by overriding both
/// compatibility checks, which otherwise reject everything.
/// </summary>
public class Interactable : NetworkBehaviour
{
	public enum Action {None, TriggerPressed, TriggerReleased, GripPressed, GripReleased, MenuPressed, MenuReleased, StartOverlapping, StopOverlapping};
	public enum Type {None, Trigger, Grip, Menu, Overlapping};

	// This function should convert an Action to its within-class Type
	public static Type ActionToType(Action a)
	{
		switch (a) 
		{
		case Action.TriggerPressed:
		case Action.TriggerReleased:
			return Type.Trigger;
		case Action.GripPressed:
		case Action.GripReleased:
			return Type.Grip;
		case Action.MenuPressed:
		case Action.MenuReleased:
			return Type.Menu;
		case Action.StartOverlapping:
		case Action.StopOverlapping:
			return Type.Overlapping;
		default:
			return Type.None;
		}
	}

	// This function determines, given the Action this Interactable is associated with, whether it is compatible.
	//   For example, a command that pops up a menu panel is only compatible with the TriggerPressed action, since it
	//   will not deactivate on the inverse Action (TriggerReleased)
	public virtual bool IsCompatibleWithAction(Action action)
	{
		return false;
	}

	// This function verifies that an Interactable is compatible with a given script, or component (e.g., MenuPopupManager
	// for a MenuPopupListener)
	public virtual bool IsCompatibleWithManager(Component component)
	{
		return false;
	}
}
