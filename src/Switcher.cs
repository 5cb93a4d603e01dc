using UnityEngine;
using Shapes;

/// <summary>
/// Switch two object's active state each cdTime by default to simple the Level manager's logic.
/// </summary>
public class Switcher : CopyableBase
{
	/// <summary>
	/// If isState1 is On , show 'state1' , hide'state2' , else Hide 'state1' , show 'state2'
	/// </summary>
	public GameObject state1;
	public GameObject state2;
	/// <summary>
	/// cd duration time in seconds between each switch
	/// </summary>
	public float cdTime = 5;
	public bool isState1 = true;
	public float delay;
	private Counter delayCounter;
	private Counter cdCounter;
	private bool paused;

	void Awake()
	{
		// Both counters are built from the Inspector values in Awake, so later changes to delay or
		// cdTime have no effect.
		delayCounter = new Counter (delay);
		cdCounter = new Counter (cdTime);
		state1.gameObject.SetActive(isState1);
		state2.gameObject.SetActive(!isState1);
	}

	public void Pause(){
		paused = true;
		// Pausing resets the cooldown, so after Resume a full cdTime passes before the next
		// switch. The start delay is kept.
		cdCounter.Reset ();
	}

	public void Resume(){
		paused = false;
	}

	void Update()
	{
		if (!paused) {
			delayCounter.Tick (Time.deltaTime);
			// No switch happens until the delay has run out; after that, the states swap every
			// cdTime seconds.
			if (delayCounter.IsExpired ()) {
				cdCounter.Tick(Time.deltaTime);
				if (cdCounter.IsExpired())
				{
					cdCounter.Reset();
					isState1 = !isState1;
					state1.gameObject.SetActive(isState1);
					state2.gameObject.SetActive(!isState1);
				}
			}
		}
	}
}
