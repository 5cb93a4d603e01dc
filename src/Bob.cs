/*
 * Swings this object's z rotation back and forth between its starting angle and that angle
 * mirrored across `axis`. Launch starts it, and Start calls Launch itself when startAutomatic is
 * set. Start derives the end angle and builds three counters. FixedUpdate then waits out the start
 * delay and drives the vibrate counter. Its percent goes through a sine to give a 0..1 blend,
 * which is applied through the Rigidbody2D if there is one and through the transform if not.
 * Sticking to a child sticker also raises an achievement event on top of the base reaction.
 */
using UnityEngine;

public class Bob : Device
{
	bool half;
	bool full;
	public Vector2 axis = Vector2.down;

	public bool startAutomatic = true;
	public float dealyAtBeginTime;
	public float vibrateTime = 2;
	bool active;
	Counter delayCounter;
	Counter vibrateCounter;
	Counter resetCounter;
	
	bool inReset;
	float resetTime = 0.1f;
	
	float startRot;
	float endRot;

	Rigidbody2D rigidBody;
	Vector2 direction;

	public override void Copy(CopyableBase copy)
	{
		// Copies the base settings first, then the swing settings when the source also has a Bob.
		base.Copy(copy);
		if(copy)
		{
			var bob = copy.GetComponent<Bob>();
			if(bob)
			{
				axis = bob.axis;
				vibrateTime = bob.vibrateTime;
				dealyAtBeginTime = bob.dealyAtBeginTime;
				startAutomatic = bob.startAutomatic;
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		startRot = (transform.localEulerAngles.z);
		// Unit vector pointing at startRot - 90 degrees, the local "down" at the start angle;
		// startRot 0 gives (0, -1), which matches the default axis, so delta is 0 and there is no
		// swing.
		direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (startRot - 90)), Mathf.Sin(Mathf.Deg2Rad * (startRot - 90)));
		// delta is the angle between that direction and axis; sideAngle tells which side axis lies
		// on. endRot mirrors the start across axis, so the swing spans 2 * delta. Example: axis 30
		// degrees off gives endRot = startRot ± 60.
		float delta =Mathf.Acos(Vector2.Dot(direction.normalized, axis.normalized)) * Mathf.Rad2Deg;
		// Cross(back, direction) is direction turned a quarter turn clockwise, so a sideAngle
		// under 90 puts axis on the clockwise side and endRot goes negative.
		float sideAngle = Mathf.Acos(Vector2.Dot(axis.normalized, Vector3.Cross(Vector3.back, direction.normalized))) * Mathf.Rad2Deg;
		bool lower = sideAngle < 90;
		endRot = lower ? startRot - delta * 2 : startRot + delta * 2;
		
		delayCounter = new Counter(dealyAtBeginTime);
		vibrateCounter = new Counter(vibrateTime);
		
		resetCounter = new Counter(resetTime);
		resetCounter.Clamp();
		vibrateCounter.Clamp();
		// Starting at 75% puts sin(2π·0.75) = -1 into the blend, which gives 0, so the first frame
		// sits exactly at startRot.
		vibrateCounter.duration = 0.75f * vibrateTime;
		
		rigidBody = GetComponent<Rigidbody2D>();
		
		if(startAutomatic)
			Launch();
		
		RegisterSticker();
	}

	public override void OnSticked()
	{
		base.OnSticked();
		Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.StickBob, gameObject);
	}

	public override void OnUnsticked()
	{
		base.OnUnsticked();
	}
	
	public void Launch()
	{
		active = true;
	}

	public override void AddFootPrint (GameObject fp)
	{
		base.AddFootPrint (fp);
		// Parents the footprint under the swinging "Body" child so it moves with it, and pins its
		// local z to -0.1 while keeping x and y.
		var body = transform.Find("Body");
		if(body)
		{
			fp.transform.parent = body;
			fp.transform.localPosition = new Vector3(fp.transform.localPosition.x, fp.transform.localPosition.y, -0.1f);
		}
	}
	
	void FixedUpdate ()
	{
		if(active)
		{
			// Inside FixedUpdate, Unity returns the fixed step from Time.deltaTime.
			delayCounter.Tick(Time.deltaTime);
			if(delayCounter.IsExpired())
			{
				vibrateCounter.Tick(Time.deltaTime);
				// Percent 0.25 is the endRot extreme and 0.75 is the startRot extreme; the
				// half/full flags make each extreme start a pause only once per pass.
				if(!half && (vibrateCounter.Percent() >= 0.25 && vibrateCounter.Percent() < 0.75))
				{
					half = true;
					full = false;
					inReset = true;
					resetCounter.Reset();
				}
				if(!full && vibrateCounter.Percent() >= 0.75)
				{
					full = true;
					half = false;
					inReset = true;
					resetCounter.Reset();
				}
				
				// During a pause the counter is ticked forward above and back here, so it holds
				// still for resetTime (0.1 s) at each extreme.
				if(inReset)
				{
					resetCounter.Tick(Time.deltaTime);
					if(resetCounter.IsExpired())
						inReset = false;
					
					vibrateCounter.Tick(-Time.deltaTime);
				}
				
				// Example: percent 0.25 gives sin(π/2) = 1, then (1+1)·0.5 = 1, so rot = endRot;
				// percent 0 gives 0.5, the midpoint.
				float percent = Mathf.Sin(Mathf.PI * vibrateCounter.Percent() * 2);
				percent = (percent + 1) * 0.5f;
				
				var distance = (endRot - startRot)*percent;
				
				var rot = startRot + distance;
				
				if(rigidBody)
					rigidBody.MoveRotation(rot);
				else
					transform.localEulerAngles = new Vector3(0, 0, rot);
				
				// The counter is clamped, so it expires at exactly its length; resetting to 0
				// continues the sine smoothly from the midpoint.
				if(vibrateCounter.IsExpired())
				{
					vibrateCounter.Reset();
				}
			}
		}
	}
}
