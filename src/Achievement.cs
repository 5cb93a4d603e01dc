/*
 * Tracks one achievement's progress toward the complete target; Progress adds one per event,
 * capped at complete, and subclasses override it to add conditions before counting.
 */
using UnityEngine;

public class Achievement : MonoBehaviour{
	public int id;
	public string title;
	public string desc;
	public AchievementEvent listenOn;
	public int complete = 1;
	protected int progress;
	public int difficulty;

	void Awake()
	{
		progress = 0;
	}

	public bool IsComplete()
	{
		return progress >= complete;
	}

	public void SetProgress(int value)
	{
		progress = value;
	}

	public int GetProgress()
	{
		return progress;
	}

	public virtual void Progress(GameObject from)
	{
		progress++;
		progress = Mathf.Min (progress, complete);
	}
}
