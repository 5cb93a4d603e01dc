/*
 * Counts only when saved play time plus the current procedure's play time, in seconds, stays under
 * hourLimit hours.
 */
using UnityEngine;

public class MissionComplete_InTwoHour : Achievement {
	public float hourLimit = 1f;

	public override void Progress(GameObject from)
	{
		float current = Singleton<GameStatus>.GetInstance ().playTime;
		if (current +MonoSingleton<ProcedureManager>.GetInstance ().GetPlayTime() < hourLimit * 60 * 60) {
			progress++;
			progress = Mathf.Min (progress, complete);
		}
	}
}
