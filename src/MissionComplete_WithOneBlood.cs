/*
 * Counts only when a player exists whose maximum hit points equal one, capping at complete.
 */
using UnityEngine;

public class MissionComplete_WithOneBlood : Achievement {

	public override void Progress(GameObject from)
	{
		if (MonoSingleton<Player>.GetInstance() && MonoSingleton<Player>.GetInstance().maxHitPoint == 1) {
			progress++;
			progress = Mathf.Min (progress, complete);
		}
	}
}
