// Stand-in for the Wwise sound engine API: a sound device, so posted events and switches are logged, nothing is heard.
using UnityEngine;

public enum AKRESULT {
	AK_Success,
	AK_Fail,
}

public static class AkSoundEngine {
	internal static bool initialized;
	static uint lastPlayingID;

	static AKRESULT Result() {
		return initialized ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	public static AKRESULT LoadBank(string name, int memPoolId, out uint bankID) {
		bankID = initialized ? 1u : 0u;
		Debug.Log("[Wwise] LoadBank " + name);
		return Result();
	}

	public static uint PostEvent(string eventName, GameObject gameObject) {
		Debug.Log("[Wwise] PostEvent " + eventName);
		return initialized ? ++lastPlayingID : 0;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject) {
		Debug.Log("[Wwise] SetSwitch " + switchGroup + " " + switchState);
		return Result();
	}

	/// <summary>
	/// Ignores its arguments and returns nothing. Wwise's SetRTPCValue sets the parameter and
	/// returns an AKRESULT.
	/// </summary>
	public static void SetRTPCValue(string name, float value) {
	}

	public static void SetRTPCValue(string name, float value, GameObject gameObject) {
	}

	public static void Suspend() {
		Debug.Log("[Wwise] Suspend");
	}

	public static void WakeupFromSuspend() {
		Debug.Log("[Wwise] WakeupFromSuspend");
	}
}
