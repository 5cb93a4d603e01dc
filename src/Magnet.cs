/*
 * Flies this object toward the player's locked header once delay has passed. For the first half of
 * its timer it eases along the straight line while bulging sideways by cross; after that it homes
 * straight in at speed.
 */
using UnityEngine;

public class Magnet : MonoBehaviour {
    public float speed = 1f;
    public float range = 20f;
    public UnityEngine.Transform target;
    public float cross;
	public float delay;
	public float speedRatio = 1;
	public Vector3 center;

	private Counter duration;
	private Vector3 crossDirection;
	private Vector3 forwardDirection;
	private Vector3 from = Vector3.zero;
	private float total;
	private Vector3 axis;
	private Vector3 birthAt;

    void Start () {   
		target = Player.GetInstance().GetLockedHeader<Rigidbody2D>().transform;
		// Bulge and speed are rolled at Start, overriding inspector values, and then scaled by
		// speedRatio.
		cross = Random.Range(0.5f , 3f);
		speed = Random.Range(7f , 10f);
		speed *= speedRatio;
		if(delay == 0){
			Init();
		}        
    }

	void Init(){
		from = this.transform.position;
		Vector2 fromCenter = target.position - center;
		Vector3 side = Vector3.Cross(Vector3.forward , fromCenter);
		Vector3 direction = (target.position) - from;
		direction.z = 0;
		total = direction.magnitude;
		axis = Vector3.forward;
		// Picks which way the curve bends, by whether the path leans toward the perpendicular of
		// the target's offset from center.
		if(Mathf.Acos(Vector3.Dot(direction.normalized , side.normalized)) * Mathf.Rad2Deg < 90){
			axis = Vector3.forward;
		}else{
			axis = Vector3.back;
		}
		crossDirection = Vector3.Cross(direction.normalized , axis);
		duration = new Counter(direction.magnitude / speed);
		forwardDirection = direction.normalized;
		duration.Clamp();
	}
    
    void Update () { 
		float before = delay;

		delay -= Time.deltaTime;

		// Runs on the frame delay drops below zero. With delay 0, Init therefore runs in Start and
		// again on the first Update.
		if(before >= 0 && delay < 0){
			Init();
		}
		if(delay < 0 && duration != null){
			duration.Tick(Time.deltaTime);
			if(duration.Percent() < 0.5){
				transform.position = from + forwardDirection * total * (1 - (1 + Mathf.Cos(Mathf.PI * duration.Percent())) * 0.5f)   + crossDirection * Mathf.Sin(Mathf.PI * duration.Percent()) * cross;
			}else{
				Vector3 direction = target.transform.position - transform.position;
				direction.z = 0;
				transform.position += direction.normalized * speed * Time.deltaTime;
			}
		}   
    }
}
