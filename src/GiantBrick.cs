/*
 * Calls Giant on the player singleton when invoked.
 */
using UnityEngine;

public class GiantBrick : MonoBehaviour {
	public void Giant() {
		MonoSingleton<Player>.GetInstance().Giant();
	}
}
