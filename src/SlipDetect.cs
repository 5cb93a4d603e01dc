/*
 * Forwards each solid collision of this child to the SlipEntity above it.
 */
using UnityEngine;

public class SlipDetect : MonoBehaviour {
	void OnCollisionEnter2D(Collision2D collision){
		if (!collision.collider.isTrigger && GetComponentInParent<SlipEntity>()) {
			GetComponentInParent<SlipEntity>().Hit(collision.gameObject);
		}
	}
}
