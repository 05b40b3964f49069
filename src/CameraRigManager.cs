using UnityEngine;

/// <summary>
/// The VR rig: the head and both controllers. Once the local player is set and the controllers are
/// seen, it tells the player which controllers are connected, so that the hands spawn on them.
/// </summary>
public class CameraRigManager : MonoBehaviour {
	public static CameraRigManager crm_singleton;

	[HideInInspector] public VRPlayerController playerController;

	public GameObject head;
	public GameObject leftController;
	public GameObject rightController;
	[Tooltip("The models shown for the controllers until the hands spawn")]
	public GameObject leftControllerModel;
	public GameObject rightControllerModel;

	private bool connected;

	void Awake() {
		crm_singleton = this;
	}

	void Update() {
		if (connected || playerController == null) {
			return;
		}

		bool left = leftController.activeInHierarchy;
		bool right = rightController.activeInHierarchy;
		if (!left && !right) {
			return;
		}

		connected = true;
		playerController.ControllerConnected (left && right ? VRPlayerController.ControllerConnectedState.CONTROLLER_CONNECTED_BOTH
			: right ? VRPlayerController.ControllerConnectedState.CONTROLLER_CONNECTED_RIGHT
			: VRPlayerController.ControllerConnectedState.CONTROLLER_CONNECTED_LEFT);
	}

	public GameObject GetHead() {
		return head;
	}

	public GameObject GetLeftController() {
		return leftController;
	}

	public GameObject GetRightController() {
		return rightController;
	}

	public void HideControllerModels() {
		leftControllerModel.SetActive (false);
		rightControllerModel.SetActive (false);
	}
}
