/*
 * A buffer carrying a maxVelocity value; each lifecycle override only calls the base.
 */
using UnityEngine;

public class ExtentMaxVelocity : BaseBuffer
{
	public float maxVelocity;

	public override void Init ()
	{
		base.Init ();
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();
	}

	public override void UnInit()
	{
		base.UnInit ();
	}
}
