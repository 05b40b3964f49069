using UnityEngine;

/// <summary>
/// Sits on the menu object and closes the menu once the owning player object is more than MAX_DIST
/// world units away.
/// </summary>
public class MenuDistanceListener : MonoBehaviour {
	private static readonly float MAX_DIST = 1.0f;
	private MenuManager menuManager;

	// SetMenuManager allows us to inform the MenuDistanceListener the MenuManager
	// for the UI that this game object is in, so we know which UI to hide if we
	// get too far away.
	public void SetMenuManager(MenuManager manager) {
		menuManager = manager;
	}

	private void Update() {
		// Make sure we have a menu to check the distance of.
		if (menuManager == null) {
			return;
		}

		// Check to ensure that we are active.
		if (gameObject.activeInHierarchy == false) {
			return;
		}

		// Check distance from ourselves to menu.
		Vector3 offsetVector = menuManager.transform.position - transform.position;
		float distance = offsetVector.magnitude;

		// Strictly greater, so at exactly 1.0 the menu stays open.
		if (distance > MAX_DIST) {
			menuManager.HideMenu();
		}
	}
}
