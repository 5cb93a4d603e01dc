// Stand-in for Wwise's AkInitializer component: enabling it initializes the (logging) sound engine.
using UnityEngine;

public class AkInitializer : MonoBehaviour {
	void OnEnable() {
		AkSoundEngine.initialized = true;
	}
}
