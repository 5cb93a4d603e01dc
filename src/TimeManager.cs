/*
 * Sets Time.timeScale and keeps fixedDeltaTime at 0.02 times the scale. Halt slows time for
 * slowTime unscaled seconds before Update restores normal speed, while Slow and VerySlow switch
 * modes until called again.
 */
using UnityEngine;

public class TimeManager : MonoSingleton<TimeManager> {

	Counter slowDuration;
	public float slowSpeed = .7f;
	public float slowTime = 1;
	bool inSlow = false;

	public void Halt() {

		Time.timeScale = slowSpeed;
		Time.fixedDeltaTime = 0.02F * Time.timeScale;
		inSlow = true;
		// slowDuration is created in Start, so Halt depends on Start having run.
		slowDuration.Reset();
	}

	/// <summary>
	/// Changes only timeScale and leaves fixedDeltaTime and inSlow as they are.
	/// </summary>
	public void VerySlow(bool on) {
		if(on) {

			Time.timeScale = 0;
		}	else {
			Time.timeScale = 1;
		}
	}

	public void Slow(bool on) {
		if(on) {
			Time.timeScale = slowSpeed;
			Time.fixedDeltaTime = 0.02F * Time.timeScale;
		}	else {
			Time.timeScale = 1F;
			Time.fixedDeltaTime = 0.02F;
		}
	}

	public void Normal() {
		Time.timeScale = 1F;
		Time.fixedDeltaTime = 0.02F;
		inSlow = false;
	}

	void Start () {
		slowDuration = new Counter(slowTime);
	}
	
	void Update () {
		if(GameFrameWork.GetInstance().IsPaused()) {
			return;
		}
		if(inSlow) {
			// Dividing by the time scale counts real time: at 0.7, a scaled delta of 0.007 counts
			// as 0.01 seconds.
			slowDuration.Tick(Time.deltaTime / Time.timeScale);
			if(slowDuration.IsExpired()) {
				slowDuration.Reset();
				Normal();
			}
		}
	}
}
