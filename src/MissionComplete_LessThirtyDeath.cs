using UnityEngine;

public class MissionComplete_LessThirtyDeath : Achievement {
	public override void Progress(GameObject from)
	{
		// Progresses only while the death count stays below thirty.
		if (Singleton<GameStatus>.GetInstance ().playerDeadTimes < 30) {
			progress++;
			progress = Mathf.Min (progress, complete);
		}
	}
}
