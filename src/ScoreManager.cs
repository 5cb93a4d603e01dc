/*
 * Holds the running score and spawns a popup at the scoring position for the amounts that have
 * one.
 */
using UnityEngine;

public class ScoreManager : Singleton<ScoreManager> {
	public int defaultScore = 0;
	public int score = 0;

	public override void Init () {
		base.Init ();
		// Raises the starting score to at least defaultScore.
		score = Mathf.Max(score, defaultScore);
	}

	public void AddScore(int amount, Vector3 position) {
		score += amount;
		GameObject popup = null;
		// Amounts 1 to 3 share oneScorePrototype, and any amount other than 1, 2, 3, 5 or 50 adds
		// to the score without a popup.
		switch(amount) {
		case 1:
				popup = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 2:
				popup = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 3:
				popup = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().oneScorePrototype);
				break;
		case 5:
				popup = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().fiveScorePrototype);
				break;
		case 50:
				popup = TimedObjectDestructor.Instantiate(EffectLib.GetInstance().fiftyScorePrototype);
				break;
		}

		if(popup) {
			popup.transform.parent = null;
			popup.transform.position = position;
			GameLayerSet.SetLayer(popup, GameLayer.GameUI);
		}
	}
}
