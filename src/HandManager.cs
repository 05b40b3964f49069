using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;


// Script that does something with the controllers.
public class HandManager : NetworkBehaviour {
	/// <summary>
	/// SyncVar, so clients get the hand's side from the server.
	/// </summary>
	[SyncVar, HideInInspector]
	public bool isRight;
	public bool IsRightHand() {
		return isRight;
	}
	public bool isLeftHand() {
		return !isRight;
	}
}
