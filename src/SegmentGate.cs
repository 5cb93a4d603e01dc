/*
 * Boundary collider that latches triggered on the first Header overlap. Start widens it fourfold
 * in x and hides its children.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SegmentGate : MonoBehaviour {

	[HideInInspector]
	public bool triggered = false;
	public TerrainType type;
	public bool isBlack = false;

	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3(4,1,1);
		for(int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if(triggered) return;
		
		Header player = collision.GetComponent<Header>();
		if(player != null) {
			triggered = true;
		}
	}
}
