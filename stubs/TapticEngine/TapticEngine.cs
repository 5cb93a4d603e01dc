// Stand-in for the TapticEngine haptics plugin: a device, so each trigger is logged.
using UnityEngine;

public static class TapticEngine {
	public static void TriggerLight() { Debug.Log("[Taptic] Light"); }
	public static void TriggerSuccess() { Debug.Log("[Taptic] Success"); }
	public static void TriggerWarning() { Debug.Log("[Taptic] Warning"); }
}
