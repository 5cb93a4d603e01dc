/*
 * Passes its collisions to the nearest Door on itself or a parent.
 */
using UnityEngine;

public class DoorDetector : MonoBehaviour {
	private void OnCollisionEnter2D(Collision2D collision) {
		if (GetComponentInParent<Door>()) {
			GetComponentInParent<Door>().OnCollisionEnter2D(collision);
		}
	}
}
