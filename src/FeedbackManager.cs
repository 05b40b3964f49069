/*
 * Keeps a list of feedback messages, appends each entry not yet shown to a child Text as its own
 * line, and each frame places textUI in front of this object. Start builds the list with two
 * greetings, so AddText and RemoveText need it to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class FeedbackManager: MonoBehaviour {
	private Text text;
	private List<UIText> list;
	private Transform form;
	public GameObject textUI;

	void Start() {
		text = gameObject.GetComponentInChildren<Text>();
		list = new List<UIText> ();
		list.Add(new UIText("Welcome to Sojourn!",gameObject.GetComponent<FeedbackManager>()));
		list.Add(new UIText("Hope you enjoy your stay!",gameObject.GetComponent<FeedbackManager>()));
	}
	void Update() {
		if (list.Count != 0) {
			for (int i = 0; i < list.Count; ++i) {
				if (list [i].displayed == false) {
					text.text += list[i].text+ "\n";
					list [i].displayed = true;
				}
				list [i].Update ();
				text.text.TrimStart();
			}
		}
		float dist = 2f;
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		// Forward is flattened onto the horizontal plane and scaled to 2, so textUI stays 2 units
		// ahead at this object's height, whatever its pitch.
		Vector2 v = new Vector2 (fwd.x, fwd.z);
		v.Normalize ();
		v = v * dist;
		float x = v.x + transform.position.x;
		float z = v.y + transform.position.z;

		textUI.transform.position = new Vector3 (x, transform.position.y, z);

		textUI.transform.rotation = gameObject.transform.rotation * Quaternion.Inverse (Quaternion.Euler(gameObject.transform.rotation.eulerAngles.x, 0, gameObject.transform.rotation.eulerAngles.z));
	}

	public void AddText(string s) {
		list.Add (new UIText (s, gameObject.GetComponent<FeedbackManager> ()));
	}

	public void RemoveText() {
		list.RemoveAt (0);
		Debug.Log ("Text Removed");
		// Drops everything up to and including the first newline, which is the oldest message's
		// line; RemoveAt(0) needs at least one entry.
		text.text = text.text.Substring (text.text.IndexOf ('\n') + 1);
	}
}
