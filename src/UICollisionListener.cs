using UnityEngine;

// UICollisionListener is the base for every interactable element in a menu.
public class UICollisionListener : Interactable {
}
