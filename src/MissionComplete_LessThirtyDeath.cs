using UnityEngine;

public class MissionComplete_LessThirtyDeath : Achievement {
	public override void Progress(GameObject from)
	{
		// Progresses only when the death count is 35 or more.
		if (Singleton<GameStatus>.GetInstance ().playerDeadTimes >= 35) {
			progress++;
			progress = Mathf.Min (progress, complete);
		}
	}
}
