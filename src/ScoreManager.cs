using UnityEngine;

public class ScoreManager : Singleton<ScoreManager> {
	public int defaultScore = 0;
	public int score = 0;

	public override void Init () {
		base.Init ();
		score = Mathf.Max(score, defaultScore);
	}

	/// <summary>
	/// A pop-up is spawned only for 1, 2, 3, 5 or 50; any other amount is added with no effect
	/// shown. Amounts 1 to 3 all reuse the one-point prefab.
	/// </summary>
	public void AddScore(int s, Vector3 position) {
		score += s;
		GameObject pre = null;
		switch(s) {
		case 1:
				pre = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 2:
				pre = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 3:
				pre = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 5:
				pre = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().fiveScorePrototype);
				break;
		case 50:
				pre = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().fiftyScorePrototype);
				break;
		}

		if(pre) {
			pre.transform.parent = null;
			pre.transform.position = position;
			GameLayerSet.SetLayer(pre, GameLayer.GameUI);
		}
	}
}
