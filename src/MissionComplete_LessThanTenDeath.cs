/*
 * Counts only while the player's death count is below deadLimit, then caps at complete.
 */
using UnityEngine;

public class MissionComplete_LessThanTenDeath : Achievement {
	public int deadLimit = 5;

	public override void Progress(GameObject from)
	{
		if (Singleton<GameStatus>.GetInstance ().playerDeadTimes < deadLimit) {
			progress++;
			progress = Mathf.Min (progress, complete);
		}
	}
}
