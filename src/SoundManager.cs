/*
 * Drives Wwise music, sound effects and haptics from one persistent singleton. InitSoundBank reads
 * the saved mute flags and enables the Wwise global components, and a coroutine then loads the
 * bank, starts music and picks the "Main" track. Music is muted through an RTPC volume, while
 * effect muting is a flag checked by the core PlaySound. The other PlaySound overloads filter by
 * camera visibility before calling that core overload. Haptic calls fire only while vibration is
 * not muted in GameStatus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoSingleton<SoundManager> {
	private AudioSource player;

	[HideInInspector]
	public bool muteBGM;
	[HideInInspector]
	public bool mustSE;
	[HideInInspector]
	public bool mustInGameSE;
	private bool suspend = false;

	private Dictionary<string,AudioClip> soundBank = new Dictionary<string, AudioClip>();
	private Dictionary<string,KeyValuePair<int,float>> playInfo = new Dictionary<string, KeyValuePair<int,float>>();

	[HideInInspector]
	private float musicVolumn = 100f;

	float soundEffectMaxDistance = 20f;
	float soundEffectMinDistance = 4f;

	string SE_ButtonClick = "Play_UI_Click_Gen";

	public override void Init()
	{
		base.Init();
	}

	public void InitSoundBank(string path)
	{
		muteBGM = Singleton<GameStatus>.GetInstance().muteBGM == 1;
		mustSE = Singleton<GameStatus>.GetInstance().muteSE == 1;

		gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Debug.Log("InitSoundBank 1");
		GameObject.Find("WwiseGlobal").GetComponent<AkTerminator>().enabled = true;
		GameObject.Find("WwiseGlobal").GetComponent<AkInitializer>().enabled = true;
		Debug.Log("InitSoundBank 3");
		StartCoroutine(_DelayInit());
	}

	public IEnumerator _DelayInit()
	{
		// Bank loading waits two end-of-frame yields after InitSoundBank enables the Wwise global
		// components.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Debug.Log("InitSoundBank 4");
		uint bankID;
		AKRESULT result = AkSoundEngine.LoadBank("All_In_One",0,out bankID);
		Debug.Log ("LoadBank All_In_One "+bankID+" result:"+result);
		Debug.Log ("Mute BGM "+muteBGM);
		// Music is silenced by setting the Vol_Music RTPC to 0 rather than by stopping it.
		// Play_Mus_Sys is posted with ignore set so it starts even when effects are muted, and the
		// Map_List switch then selects the track.
		AkSoundEngine.SetRTPCValue("Vol_Music",muteBGM?0f:musicVolumn);
		PlaySound ("Play_Mus_Sys",true,gameObject);
		SwitchBgm("Main");
	}

	public void SetSoundMute(bool mute)
	{
		Singleton<GameStatus>.GetInstance().muteSE = mute?1:0;
		Singleton<GameStatus>.GetInstance().Save();
		mustSE = mute;
	}

	public void TriggerLight()
	{
		if(Singleton<GameStatus>.GetInstance().muteVibration == 0)
		{
			TapticEngine.TriggerLight();
		}
	}

	public void TriggerSuccess()
	{
		if(Singleton<GameStatus>.GetInstance().muteVibration == 0)
		{
			TapticEngine.TriggerSuccess();
		}
	}

	public void TriggerWarning()
	{
		if(Singleton<GameStatus>.GetInstance().muteVibration == 0)
		{
			TapticEngine.TriggerWarning();
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Pausing suspends the whole engine. On resume it wakes only if music is unmuted;
		// otherwise suspend stays true until SetMusticMute(false) wakes it, and effects stay
		// silent meanwhile too.
		if(pause) {
			suspend = true;
			AkSoundEngine.Suspend();
		} else {
			if(!muteBGM){
				AkSoundEngine.WakeupFromSuspend();
			}
		}
	}

	public void SetMusticMute(bool mute, bool record = true)
	{
		// With record false the mute applies only to this session and is not saved to GameStatus.
		if(record)
		{
			Singleton<GameStatus>.GetInstance().muteBGM = mute?1:0;
			Singleton<GameStatus>.GetInstance().Save();
		}
		muteBGM = mute;
		if(suspend && !muteBGM) {
			suspend = false;
			AkSoundEngine.WakeupFromSuspend();
		}
		AkSoundEngine.SetRTPCValue("Vol_Music",muteBGM?0f:musicVolumn);
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		AkSoundEngine.PostEvent("Stop_Mus_Sys",gameObject);
		StopAllCoroutines();
	}

	public void PauseInGame()
	{
		AkSoundEngine.PostEvent("Set_Bus_Volume_Pause",gameObject);
	}

	public void ResumeInGame()
	{
		AkSoundEngine.PostEvent("Set_Bus_Volume_Resume",gameObject);
	}

	public void PlayUIClick()
	{
		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_ButtonClick);
	}

	public void PlayUIConfirm()
	{
		MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Confirm");
	}

	public void ChangeToInGame()
	{
		Debug.Log("Change InGame Music");
		SwitchBgm("Flame");
	}

	public void ChangeToDLC()
	{
		Debug.Log("Change DLC Music");
		SwitchBgm("DLC");
	}


	public void ChangeToBossEnd()
	{
		SwitchBgm("Boss_End");
	}

	public void ChangeToBoss()
	{
		SwitchBgm("Boss");
	}

	public void SwitchBgm(string id)
	{
		AKRESULT audioResult = AkSoundEngine.SetSwitch("Map_List",id,gameObject);
		Debug.Log ("Switch BGM "+id + " "+audioResult);
	}

	public uint PlaySound(string id, bool ignore, GameObject from)
	{
		// Returns 0 when nothing is posted, either because id is empty or because effects are
		// muted and ignore is false. Otherwise it returns the value from PostEvent.
		if(id == null || id == "") return 0;
		if(!mustSE || ignore)
		{
			uint audioResult = AkSoundEngine.PostEvent(id,from);
			Debug.Log ("Play Audio "+id+ " result "+audioResult);
			return audioResult;
		}
		return 0;
	}

	public float GetDistanceRatio(GameObject from) 
	{
		// Distance is measured in the XY plane only. The ratio is 0 within 4 units and rises
		// linearly past 100 beyond 20 units, with no upper clamp: an object 12 units away gives
		// (12-4)/(20-4)*100 = 50.
		Vector3 offset = (from.transform.position - MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position);
		offset.z = 0f;
		float dist = offset.magnitude;
		float ratio = Mathf.Max(0f,dist-soundEffectMinDistance)/ (soundEffectMaxDistance-soundEffectMinDistance);
		return ratio* 100f;
	}

	public uint PlaySound(string id,GameObject from,bool inside)
	{
		// Plays only when the object exists and lies inside the camera viewport; the two-argument
		// overload uses the looser near-viewport test. Both then honour the effect mute.
		if(from && MonoSingleton<CameraManager>.GetInstance().IsPositionInViewPort(from.transform.position))
			return PlaySound(id,false,from);
		return 0;
	}

	public uint PlaySound(string id,GameObject from)
	{
		if(from && MonoSingleton<CameraManager>.GetInstance().IsPositionNearViewPort(from.transform.position))
			return PlaySound(id,false,from);
		return 0;
	}

	public void UpdateRpc(GameObject from)
	{
		float ratio = GetDistanceRatio(from);
		AkSoundEngine.SetRTPCValue("Distance", ratio,from);
	}

	public uint PlaySound(string id)
	{
		return PlaySound(id,false,gameObject);
	}
}
