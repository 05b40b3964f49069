using UnityEngine;

/// <summary>
/// Fits an item model into its slot. The slot's transform must already be this object's parent,
/// because centering aims at transform.parent.
/// </summary>
public class InventoryTransform : MonoBehaviour {
	public bool useLookRotation = false;
	public float scaleInInventory = 1;
	public Vector3 lookRotation = Vector3.forward;
	public Vector3 lookRotationUp = Vector3.up;
	public void PlacedInInventory() {
		// Set rigidbody to kinematic if we have one.
		Rigidbody rigidbody = GetComponent<Rigidbody> ();
		if (rigidbody != null) {
			rigidbody.isKinematic = true;
		}

		// Apply drop transform.

		// Reset local transform information for basic cases.
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localPosition = Vector3.zero;

		// Recalculate local scale.
		Vector3 inventoryScale = gameObject.transform.localScale * scaleInInventory;
		// This multiplies the existing local scale, so a second call compounds it. With
		// scaleInInventory 0.5, a scale of 2 becomes 1, then 0.5.
		gameObject.transform.localScale = inventoryScale;

		// If we have look rotation, apply it before we find the center.
		if (useLookRotation) {
			Quaternion inventoryLookRotation = new Quaternion ();
			inventoryLookRotation.SetLookRotation (lookRotation, lookRotationUp);
			gameObject.transform.localRotation = inventoryLookRotation;
		}

		// Center the item inside the drop point.
		// FindCenter calculates where the center of the mesh is given our
		// current rotation and scale data.
		Vector3 center = FindCenter ();

		// Find offset from where we are to center.
		Vector3 offset = transform.parent.position - center;

		// Move ourselves to the proper position.
		Vector3 destination = transform.position + offset;
		// This runs after the rotation and scale changes, because the bounds center depends on
		// both.
		gameObject.transform.position = destination;
	}

	// FindCenter finds the game object's renderer bounds and returns the center.
	// This is used to apply drop transform data.
	private Vector3 FindCenter() {
		// Needs a Renderer on this same object. Bounds are in world space, which is why the offset
		// is taken from the parent's world position.
		return gameObject.GetComponent<Renderer> ().bounds.center;
	}
}
