/*
 * On the first Header contact, reports an X and/or Y count to MiniGameManager and then disables
 * itself so it counts only once.
 */
using UnityEngine;

public class ScoreBoard : MonoBehaviour {
	public bool countX = false;
	public bool countY = true;
	public bool revertCount = false;

	void OnTriggerEnter2D(Collider2D collider) {

		if(!gameObject.activeSelf) return;
		if(!enabled) return;

		Header header = collider.GetComponentInParent<Header>();
		if(header) {
			if(countX) MonoSingleton<MiniGameManager>.GetInstance().CountX(revertCount);
			if(countY) MonoSingleton<MiniGameManager>.GetInstance().CountY(revertCount);
			enabled = false;
		}
	}

}
