using UnityEngine;

public class Spin : MonoBehaviour {
	private float rotation = 0.0f;
	
	public float speed = 1.0f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Speed 1 gives 100 degrees per second; the angle keeps growing with no wrap.
		rotation += speed * 100 * Time.deltaTime;
		transform.localEulerAngles = new Vector3(0, 0, rotation);
	}
}
