// Stand-in for the Wwise sound engine API: a sound device, so posted events and switches are logged, nothing is heard.
using UnityEngine;

public enum AKRESULT {
	AK_NotImplemented = 0,
	AK_Success = 1,
	AK_Fail = 2,
}

public static class AkSoundEngine {
	internal static bool initialized;
	static uint lastPlayingID;

	public static AKRESULT LoadBank(string name, int memPoolId, out uint bankID) {
		bankID = initialized ? (uint)name.GetHashCode() : 0;
		Debug.Log("[Wwise] LoadBank " + name);
		return initialized ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	public static uint PostEvent(string eventName, GameObject gameObject) {
		Debug.Log("[Wwise] PostEvent " + eventName);
		return initialized ? ++lastPlayingID : 0;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject) {
		Debug.Log("[Wwise] SetSwitch " + switchGroup + " " + switchState);
		return initialized ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	public static AKRESULT SetRTPCValue(string name, float value) {
		return initialized ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	public static AKRESULT SetRTPCValue(string name, float value, GameObject gameObject) {
		return SetRTPCValue(name, value);
	}

	public static AKRESULT Suspend() {
		Debug.Log("[Wwise] Suspend");
		return AKRESULT.AK_Success;
	}

	public static AKRESULT WakeupFromSuspend() {
		Debug.Log("[Wwise] WakeupFromSuspend");
		return AKRESULT.AK_Success;
	}
}
