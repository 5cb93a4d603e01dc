/*
 * Runs a second hedgehog boss through a StateManager with a move state and a stun state, starting
 * in move. Slow cuts the move speed to slowRatio times moveSpeed, and Update counts realSlowTime
 * down to restore full speed. Stun, unless the Hedgehog is shielded, waits bounceTime before
 * entering the stun state. Hurt re-shields the Hedgehog and returns it to move after reboostTime.
 * Dead makes the rigidbody kinematic, tears down the state manager and reports the kill.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

[Serializable]
public class HedgehogQueen : MonoBehaviour
{
	public float spinSpeed = 1024f;
	public float moveSpeed = 5;

	public float slowRatio = 0.8f;
	public float slowTime = 1;

	public float bounceTime = 2f;
	public float stunTime = 5f;
	public float reboostTime = 1.5f;

	public float randomDegreeOnBounce = 20f;

	/// <summary>
	/// Seconds of slow left. Update subtracts the frame time every frame, so the value keeps
	/// falling below zero while no slow is active.
	/// </summary>
	private float realSlowTime = 1;

	[HideInInspector]
	public AcceptDamageInDirection acceptDamageEntity;

	[HideInInspector]
	public EnemyEntity enemyEntity;

	public GameObject stunParticle;
	public GameObject shadowState;	//表示盾牌的特效

	public GameObject moveParticle;

	[HideInInspector]
	public Rigidbody2D body;

	[HideInInspector]
	public int defaultAcceptDegree;

	[HideInInspector]
	public HitpointBar hpBar;

	private StateManager stateManager;
	void Start()
	{
		if (stunParticle)
		{
			stunParticle.gameObject.SetActive(false);
		}
		acceptDamageEntity = GetComponentInChildren<AcceptDamageInDirection>();
		defaultAcceptDegree = acceptDamageEntity.frontDegree;
		enemyEntity = GetComponentInChildren<EnemyEntity>();
		body = GetComponentInChildren<Rigidbody2D>();
		stateManager = gameObject.AddComponent<StateManager>();
		stateManager.AddState(new HedgehogQueen_StageOneMove());
		stateManager.AddState(new HedgehogQueen_StageOneStun());

		stateManager.GoToState<HedgehogQueen_StageOneMove>();
	}

	public void Slow()
	{
		if (stateManager.IsInState<HedgehogQueen_StageOneMove>())
		{
			// Example: moveSpeed 5 and slowRatio 0.8 give speed 4 for slowTime seconds; a second
			// Slow while slowed only restarts the timer.
			stateManager.GetState<HedgehogQueen_StageOneMove>().ChangeSpeed(slowRatio * moveSpeed);
			realSlowTime = slowTime;
		}
	}

	public void Dead()
	{
		if (body)
		{
			body.bodyType = RigidbodyType2D.Kinematic;
		}

		if (stateManager)
		{
			stateManager.OnDestroy();
		}

		AchievementManager.GetInstance().TriggerEvent(AchievementEvent.KillHedgeBoss, gameObject);

	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	public void HighSpeed(bool active)
	{
		ParticleSystem[] particles = moveParticle.GetComponentsInChildren<ParticleSystem>(true);

		if (particles != null)
		{
			foreach (ParticleSystem system in particles)
			{
				var main = system.main;
				main.loop = active;
				if (active)
				{
					if (!system.isPlaying)
					{
						system.Play();
					}
				}

			}
		}
	}

	public void Stun()
	{
		// While the Hedgehog reports a shield, Stun does nothing: no particle, sound or state
		// change.
		if (!GetComponent<Hedgehog>().IsShield())
		{
			if (stunParticle)
			{
				stunParticle.gameObject.SetActive(true);
			}
			if (enemyEntity)
			{
				SoundManager.GetInstance().PlaySound(enemyEntity.SE_enemy_hit, enemyEntity.gameObject);
			}
			StartCoroutine(_Stun());
		}
	}

	public void Block()
	{
		if (stateManager.IsInState<HedgehogQueen_StageOneMove>())
		{
			stateManager.GetState<HedgehogQueen_StageOneMove>().Block();
		}
	}

	public void Hurt()
	{
		GetComponent<Hedgehog>().Hurt();
		acceptDamageEntity.frontDegree = 0;
		if (hpBar)
		{
			hpBar.SetHitable(false);
		}
		// UnStun re-shields the Hedgehog and returns it to the move state after reboostTime.
		UnStun();
	}

	public void Flip()
	{
		if (stateManager.IsInState<HedgehogQueen_StageOneMove>())
		{
			stateManager.GetState<HedgehogQueen_StageOneMove>().Flip();
		}
	}

	IEnumerator _Stun()
	{
		// The boss stays in its current state for bounceTime before the stun state is entered.
		yield return new WaitForSeconds(bounceTime);
		stateManager.GoToState<HedgehogQueen_StageOneStun>();
		GetComponent<Hedgehog>().Stun();
	}

	public void UnStun()
	{
		if (stunParticle)
		{
			stunParticle.gameObject.SetActive(false);
		}
		GetComponent<Hedgehog>().Shield();
		StartCoroutine(_UnStun());
	}

	IEnumerator _UnStun()
	{
		yield return new WaitForSeconds(reboostTime);
		stateManager.GoToState<HedgehogQueen_StageOneMove>();
	}

	void Update()
	{
		if (hpBar == null)
		{
			hpBar = enemyEntity.hpBar;
		}

		float time = realSlowTime - Time.deltaTime;

		// Speed is restored only on the frame the timer crosses from positive to zero or below.
		// Example: realSlowTime 0.01 with deltaTime 0.016 gives -0.006 and triggers the reset;
		// after that the check stays false.
		if (realSlowTime > 0 && time <= 0)
		{
			if (stateManager.IsInState<HedgehogQueen_StageOneMove>())
			{
				stateManager.GetState<HedgehogQueen_StageOneMove>().ChangeSpeed(moveSpeed);
			}
		}
		realSlowTime = time;

		if (body)
		{
			body.transform.rotation = Quaternion.identity;
		}
	}
}
