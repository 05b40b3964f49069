using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the Text of a menu label.
/// </summary>
public class UILabelEditor : MonoBehaviour {
	public void Clear() {
		SetText (string.Empty);
	}

	public void SetText(string text) {
		GetComponentInChildren<Text> ().text = text;
	}
}
