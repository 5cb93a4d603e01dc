/*
 * Tilts a Rigidbody2D in steps of `degree` around its starting angle. Each Rotate call eases
 * linearly over rotateTime from the current step to the next one. A call made while a tilt is
 * still running is ignored. Start picks a random first direction.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ChopSticker : Device
{
	public float degree = 5f;
	public float rotateTime = 0.5f;

	int direction;
	Counter rotateCounter;
	float originalAngular;
	bool inRotate;
	Rigidbody2D body;

	public override void AddFootPrint (GameObject fp)
	{
		base.AddFootPrint (fp);
		var body = transform.Find("Body");
		if(body)
		{
			fp.transform.parent = body;
			fp.transform.localPosition = new Vector3(fp.transform.localPosition.x, fp.transform.localPosition.y, -0.1f);
		}
	}

	
	void Update()
	{
		if(body && inRotate)
		{
			rotateCounter.Tick(Time.deltaTime);
			float destination = originalAngular + direction * degree;
			// Linear blend from `from` to the target step; the counter is clamped, so the percent
			// stops at 1.
			body.MoveRotation((destination - from) * rotateCounter.Percent() + from);
			if(rotateCounter.IsExpired())
				inRotate = false;
		}
	}

	public override void Shake()
	{
		MonoSingleton<SoundManager>.GetInstance().TriggerLight();
	}

	float from;
	bool forward;
	public void Rotate()
	{
		if(inRotate) return;

		// `from` is the angle the body rests at before this step.
		from = originalAngular + direction * degree;

		// Flipping at ±1 walks direction through 0, 1, 0, -1, 0, 1...; with degree 5 the angles
		// are start, +5, start, -5, start.
		if(Mathf.Abs(direction) == 1)
		{
			forward = !forward;
		}

		if(forward)
		{
			direction++;
		}
		else 
			direction -= 1;

		inRotate = true;
		rotateCounter.Reset();
	}

	public override void Copy(CopyableBase copy)
	{
		if(copy)
		{
			var chopSticker = copy.GetComponent<ChopSticker>();
			if(chopSticker)
			{
				degree = chopSticker.degree;
			}
		}
	}

	void Start()
	{
		originalAngular = transform.localEulerAngles.z;
		from = originalAngular;
		forward = Random.Range(0f, 1f) < 0.5f ? true : false;
		body = GetComponent<Rigidbody2D>();
		rotateCounter = new Counter(rotateTime);
		rotateCounter.Clamp();

		RegisterSticker();
	}
}
