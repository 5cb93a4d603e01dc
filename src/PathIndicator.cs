using UnityEngine;

public class PathIndicator : MonoBehaviour {
	
	private Counter duration;
	public ParticleSystem splash;
	private bool isFirst = true;
	
	// Use this for initialization
	void OnEnable () {
		// Half-second lifetime before the marker hides.
		duration = new Counter(0.5f);
		duration.Reset();
	}

	public void SetData(bool clockWise, Vector2 direction) {
		isFirst = false;
	}
	
	// Update is called once per frame
	void Update () {
		duration.Tick(Time.deltaTime);
		if (duration.IsExpired()) {
			// Deactivating also stops further Update calls, so the marker stays hidden.
			gameObject.SetActive (false);
		}
	}
}
