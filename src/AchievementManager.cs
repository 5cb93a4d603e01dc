/*
 * Loads the achievement prefab's list, indexes it by the event each achievement listens on, and
 * restores saved progress from GameStatus. Events reach TriggerEvent, which advances every
 * unfinished achievement mapped to that event. On the step that reaches its target, it shows a
 * prompt, and it records the event when a login and a current segment exist. Save writes progress
 * back as id:progress pairs joined by '|', and Load parses that same form, so Init must run before
 * either.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager : Singleton<AchievementManager> {
	[HideInInspector]
	public List<Achievement> achievements;

	//Hashmap holding all Listeners
	private Dictionary<AchievementEvent, List<Achievement>> maps = new Dictionary<AchievementEvent, List<Achievement>>();


	public override void Init() {
		base.Init();

		GameObject achievement = GameObject.Instantiate(Resources.Load("Prefabs/Achievement/Achievement") as GameObject);
		// The instantiated prefab's AchievementGroup supplies the list; the other methods index
		// achievements without a null check, so they need Init to have run.
		achievements = achievement.GetComponent<AchievementGroup> ().achievements;

		//Maintain A Lookup Table by Achievement_Event
		if (achievements != null)
		{
			for (int i = 0; i < achievements.Count; i++)
			{
				Achievement cur = achievements[i];

				// Unity's bool conversion skips destroyed or unassigned entries; several
				// achievements may share one event, and all of them go in that event's list.
				if (cur)
				{
					//Add to Lookup Table
					if (maps.ContainsKey(cur.listenOn))
					{
						maps[cur.listenOn].Add(cur);
					}
					else
					{
						maps.Add(cur.listenOn, new List<Achievement>());
						maps[cur.listenOn].Add(cur);
					}
				}
			}
		}

		// Load runs after the lookup table is built, so restored progress lands on the same
		// objects the table holds.
		Load ();
	}

	public int GetCompletedAchievementCnt()
	{
		int cnt = 0;
		for (int i = 0; i < achievements.Count; i++)
		{
			Achievement cur = achievements[i];

			if (cur && cur.IsComplete())
			{
				cnt++;
			}
		}

		return cnt;
	}

	public void AccomplishNext()
	{
		for (int i = 0; i < achievements.Count; i++)
		{
			Achievement cur = achievements[i];
			// Marks only the first unfinished achievement in list order as complete; later ones
			// are untouched by one call.
			if (cur && cur.IsComplete() == false)
			{
				cur.SetProgress (cur.complete);
				if (Panel<AchievementPrompt>.GetInstance () && MonoSingleton<UIManager>.GetInstance ().showUI) {
					Panel<AchievementPrompt>.GetInstance ().DisplayPrompt (cur.difficulty, cur.title);
				}
				break;
			}
		}
	}

	public void TriggerEvent(AchievementEvent evt, GameObject from)
	{
		// While the procedure is looped, no achievement advances.
		if (MonoSingleton<ProcedureManager>.GetInstance () && MonoSingleton<ProcedureManager>.GetInstance ().looped) {
			return;
		}
		if (maps.ContainsKey(evt))
		{
			List<Achievement> achievements = maps[evt];
			for(int i = 0; i < achievements.Count; i++)
			{
				// The prompt and the record fire only on the call whose Progress lands exactly on
				// complete; a subclass that declines to count leaves progress unchanged and fires
				// nothing.
				if(achievements[i].GetProgress() < achievements[i].complete)
				{
					Debug.Log("Achievement "+ achievements[i] + " Progressed");
					achievements[i].Progress(from);
					if (achievements [i].GetProgress () == achievements [i].complete) {
						if (Panel<AchievementPrompt>.GetInstance () && MonoSingleton<UIManager>.GetInstance().showUI) {
							Panel<AchievementPrompt>.GetInstance ().DisplayPrompt (achievements [i].difficulty, achievements [i].title);
						}

						if (Singleton<LoginManager>.GetInstance ()!=null && MonoSingleton<ProcedureManager>.GetInstance () != null && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment() != null) {
							Singleton<LoginManager>.GetInstance().RecordEvent("achievement_done", "Type", "achievement", "ID", achievements [i].id, "Part", MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq);
						}
					}
				}
			}
		}
	}

	public void Save()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int i = 0; i < achievements.Count; i++)
		{
			if (!achievements [i]) continue;
			builder.Append (achievements [i].id );
			builder.Append (":"); 
			builder.Append (achievements [i].GetProgress());

			// Example: ids 3 and 7 with progress 1 and 0 give "3:1|7:0".
			if (i+1 < achievements.Count) {
				builder.Append ("|");
			}
		}
		Singleton<GameStatus>.GetInstance ().achievementData = builder.ToString ();
	}

	public void Load()
	{
		if (Singleton<GameStatus> .GetInstance ().achievementData != string.Empty) {
			string archievementStr = Singleton<GameStatus>.GetInstance ().achievementData;
			if (archievementStr.Trim () != string.Empty) {
				string[] achievementsArray = archievementStr.Split (new char[] {'|'});
				if (achievementsArray != null && achievementsArray.Length > 0) {
					for (int i = 0; i < achievementsArray.Length; i++) {
						string[] achievementInfo = achievementsArray [i].Split (new char[] {':'});
						// Pieces without a colon are skipped; int.Parse throws on a non-numeric id
						// or progress.
						if (achievementInfo != null && achievementInfo.Length > 1) {
							int id = int.Parse (achievementInfo [0]);
							int progress = int.Parse (achievementInfo [1]);
							// Ids not in the list are ignored, and the saved value is applied
							// as-is without capping at complete.
							UpdateProgress (id, progress);
						}
					}
				}
			}
		}
	}

	public void UpdateProgress(int id, int progress)
	{
		for (int i = 0; i < achievements.Count; i++)
		{
			if (achievements [i] && achievements [i].id == id) {
				achievements [i].SetProgress (progress);
				
				break;
			}
		}
	}

	public void Reset()
	{
		for (int i = 0; i < achievements.Count; i++)
		{
			if (achievements [i]) achievements [i].SetProgress (0);
		}
	}

	/// <summary>
	/// Unlike Reset, Clear also empties the saved string, so a later Load restores nothing.
	/// </summary>
	public void Clear()
	{
		Singleton<GameStatus> .GetInstance ().achievementData = string.Empty;

		for (int i = 0; i < achievements.Count; i++)
		{
			if (achievements [i]) achievements [i].SetProgress (0);
		}
	}
}
