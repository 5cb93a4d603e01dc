/*
 * Makes a spawned monkey leap to a target. Jump creates two counters, records the body's position
 * and scale, and disables the archer, enemy and damage components. Update first waits out
 * jumpPrepareTime, then moves the body in a straight line to the target while a sine arch scales
 * it up to 1.4 times and back. On landing it spawns a particle, plays a sound and re-enables those
 * components.
 */
using UnityEngine;
using System;

[Serializable]
public class MonkeyKingAngry : CopyableBase
{
	public GameObject jumpPosition;

	private bool inJump;

	private Vector3 originalPosition;

	private Vector3 originalScale;

	public float jumpTime = 1;

	public Counter jumpDuration;
	public Counter jumpPrepareDuration;

	public GameObject body;

	public GameObject landParticle;

	public float jumpPrepareTime = 0.5f;

	public string SE_jump;
	public string SE_land;

	private Vector3 jumpVec;

	public override void Copy(CopyableBase copy)
	{
		base.Copy(copy);

		if (copy)
		{
			MonkeyKingAngry angry = copy.GetComponent<MonkeyKingAngry>();

			if (angry)
			{
				jumpPosition = angry.jumpPosition;
				jumpTime = angry.jumpTime;
			}
		}
	}

	public void Jump()
	{
		GetComponent<Monkey>().current = GetComponent<Monkey>().jumpAnim;
		GetComponent<Monkey>().jumpTime = jumpTime;
		jumpDuration = new Counter(jumpTime);
		jumpPrepareDuration = new Counter(jumpPrepareTime);
		originalPosition = body.transform.position;
		originalScale = body.transform.localScale;


		SoundManager.GetInstance().PlaySound(SE_jump,gameObject);
	
		if (jumpPosition && !inJump)
		{
			inJump = true;
			jumpDuration.Reset();
			// The target keeps this object's z, so only x and y change.
			jumpVec = new Vector3(jumpPosition.transform.position.x, jumpPosition.transform.position.y, transform.position.z);
		}
		else
		{
			inJump = true;
			// With no jumpPosition, or when already jumping, the body moves toward this object's
			// own position.
			jumpVec = transform.position;
		}
		GetComponent<Monkey>().JumpStart();
		GetComponentInChildren<ArcherEntity>().enabled = false;
		GetComponentInChildren<ArcherEntity>().Disable();
		GetComponentInChildren<EnemyEntity>().enabled = false;
		GetComponentInChildren<AcceptDamageInDirection>().enabled = false;
	}

	void Update()
	{
		if (inJump)
		{
			// The components are disabled again on every jump frame, so they stay off until the
			// landing branch re-enables them.
			GetComponentInChildren<ArcherEntity>().Disable();

			GetComponentInChildren<EnemyEntity>().enabled = false;
			GetComponentInChildren<AcceptDamageInDirection>().enabled = false;

			jumpPrepareDuration.Tick(Time.deltaTime);

			if (jumpPrepareDuration.IsExpired())
			{
				jumpDuration.Tick(Time.deltaTime);
				body.transform.position = Vector3.Lerp(originalPosition, jumpVec, jumpDuration.Percent());
				// Example: at Percent 0.5 the sine is 1, so the scale peaks at 1.4 times the
				// start; at 0 and 1 it is back to the original.
				body.transform.localScale = Vector3.Lerp(originalScale, originalScale * 1.4f, Mathf.Sin(Mathf.PI * jumpDuration.Percent()));
				if (jumpDuration.IsExpired())
				{
					GetComponent<Monkey>().JumpEnd();
					inJump = false;
					if (landParticle)
					{
						GameObject go = Instantiate(landParticle);
						go.transform.parent = null;
						// The particle is placed at the body's landing position, with no parent.
						go.transform.position = body.transform.position;
					}

					SoundManager.GetInstance().PlaySound(SE_land,gameObject);

					GetComponentInChildren<ArcherEntity>().Enable();
					GetComponentInChildren<ArcherEntity>().enabled = true;
					GetComponentInChildren<AcceptDamageInDirection>().enabled = true;
					GetComponentInChildren<EnemyEntity>().enabled = true;
				}
			}
		}
	}
}
