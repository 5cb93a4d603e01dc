/*
 * Holds game-wide setup and pause state: SetUp parents the system prefab under the player, Launch
 * swaps in a language-specific launch screen, and the pause calls set Time.timeScale.
 */
using UnityEngine;

public class GameFrameWork : Singleton<GameFrameWork >{
	static public bool inited = false;
	public bool end = false;
	private bool paused;
	private GameObject launcher;

	public void SetUp()
	{
		GameObject system = GameObject.Instantiate (Resources.Load("Prefabs/System") as GameObject);
		system.transform.parent = MonoSingleton<Player>.GetInstance().transform;
	}

	public void Launch()
	{
		if (launcher) {
			GameObject.Destroy (launcher);
		}

		string lang = Singleton<TextManager>.GetInstance ().ui_resource_prefix;
		launcher = GameObject.Instantiate (Resources.Load("Prefabs/UI/Launch_"+lang) as GameObject);
		end = false;
	}
		

	public bool IsTallPhone()
	{
		// Example: 1080 by 2340 gives about 0.4615, which counts as tall.
		return (float)Screen.width/(float)Screen.height <= 0.4805f;
	}

	public bool IsIphoneX()
	{
		return false;
	}
		

	public void ToggleGame()
	{
		// ToggleGame flips the same paused flag set by PauseGame and ResumeGame, but hides or
		// shows input rather than pausing sound.
		paused = !paused;

		if (paused) {
			Time.timeScale = 0;
			Singleton<GameEventSystem>.GetInstance ().DispatchEvent (SystemEventType.HideInput);
		} else {
			Time.timeScale = 1;
			Singleton<GameEventSystem>.GetInstance ().DispatchEvent (SystemEventType.ShowInput);
		}
	}

	public void PauseGame()
	{
		paused = true;
		MonoSingleton<SoundManager>.GetInstance ().PauseInGame ();
		Time.timeScale = 0;
	}

	public void ResumeGame()
	{
		paused = false;
		MonoSingleton<SoundManager>.GetInstance ().ResumeInGame ();
		Time.timeScale = 1;
	}

	public bool IsPaused()
	{
		return paused;
	}
}
