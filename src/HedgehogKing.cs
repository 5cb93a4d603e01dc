/*
 * Drives a boss that moves along a path and raises a shield when hurt. Start collects the child
 * components, adds a StateManager at runtime with attack, move and escape states, snaps the object
 * to the nearest path-map position and enters the attack state. Hurt makes the boss unhittable and
 * raises the shield half a second later; frontDegree stays at zero until UnShield has been called
 * shieldCount times, and then the value recorded in Start is put back. Escape turns the archer off
 * and switches to the escape state after one second. A player collision during the move state
 * bounces the path back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

[Serializable]
public class HedgehogKing : MonoBehaviour
{
	public float stopTime = 5.0f;
	public float hurtPrepareTime = 1f;
	public float spinSpeed = 1024f;
	public GameObject moveParticle;

	[HideInInspector]
	public int currentShield;

	public float prepareTime = 1f;
	public float prepareDistance = 2f;

	public int bulletCount = 3;
	public int bulletCountInShield = 5;

	public int shieldCount = 1;	//盾牌需要破的数量

	[HideInInspector]
	public PathEntity pathEntity;

	[HideInInspector]
	public ArcherEntity archerEntity;

	[HideInInspector]
	public AcceptDamageInDirection acceptDamageEntity;

	[HideInInspector]
	public EnemyEntity enemyEntity;

	private StateManager stateManager;

	[HideInInspector]
	public HitpointBar hpBar;

	[HideInInspector]
	public bool inShield;
	/// <summary>
	/// Front degree read in Start, restored once the shield is fully broken.
	/// </summary>
	private int defaultAcceptDegree;

	void Start()
	{
		archerEntity = GetComponentInChildren<ArcherEntity>();
		acceptDamageEntity = GetComponentInChildren<AcceptDamageInDirection>();
		// Read here, before Hurt or Shield can set it to zero, so UnShield has the original value
		// to put back.
		defaultAcceptDegree = acceptDamageEntity.frontDegree;
		enemyEntity = GetComponentInChildren<EnemyEntity>();
		pathEntity = GetComponent<PathEntity>();

		stateManager = gameObject.AddComponent<StateManager>();
		stateManager.AddState(new HedgehogKing_StageOneAttack());
		stateManager.AddState(new HedgehogKing_StageOneMove());
		stateManager.AddState(new HedgehogKing_StageOneEscape());

		// Snapping only happens when a path map is assigned; otherwise the object keeps its placed
		// position.
		if (pathEntity.pathMap)
		{
			Vector3 position = pathEntity.pathMap.GetClosetPosition(gameObject.transform.position);
			gameObject.transform.position = position;
		}

		stateManager.GoToState<HedgehogKing_StageOneAttack>();

		enemyEntity.OnColliderPlayer.Add(new EventDelegate(this, "OnColliderPlayer"));

		// Turns looping off on every move particle until HighSpeed(true) is called.
		HighSpeed(false);
	}

	void OnDestroy()
	{
		if (stateManager)
		{
			stateManager.Clear();
		}
	}

	void OnColliderPlayer()
	{
		if (stateManager.IsInState<HedgehogKing_StageOneMove>())
		{
			pathEntity.BounceBackNode();
		}
	}

	public void Escape()
	{
		archerEntity.enabled = false;
		archerEntity.Reset();
		StartCoroutine(_Escape());
	}

	IEnumerator _Escape()
	{
		yield return new WaitForSeconds(1.0f);
		stateManager.GoToState<HedgehogKing_StageOneEscape>();
	}

	public void HighSpeed(bool active)
	{
		ParticleSystem[] particles = moveParticle.GetComponentsInChildren<ParticleSystem>(true);

		if (particles != null)
		{
			foreach (ParticleSystem system in particles)
			{
				// Looping is turned off when active is false, so running particles finish their
				// cycle instead of stopping at once.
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

	public void Hurt()
	{
		currentShield = shieldCount;
		GetComponent<Hedgehog>().Hurt();

		if (stateManager.IsInState<HedgehogKing_StageOneAttack>())
		{
			// Extend is only called on the attack state while it is the current one.
			stateManager.GetState<HedgehogKing_StageOneAttack>().Extend();
		}

		acceptDamageEntity.frontDegree = 0;
		
		enemyEntity.hitable = false;
		if (hpBar)
		{
			hpBar.SetHitable(false);
		}
		// The shield goes up through _Shield half a second later, so hits in that gap already meet
		// hitable false and a front degree of 0.
		StartCoroutine(_Shield());
	}

	IEnumerator _Shield()
	{
		yield return new WaitForSeconds(0.5f);
		Shield();
	}

	public void Shield()
	{
		GetComponent<Hedgehog>().Shield();
		inShield = true;
		acceptDamageEntity.frontDegree = 0;
	}

	public void UnShield()
	{
		currentShield--;
		// Example: with shieldCount 1, one UnShield after Hurt brings currentShield to 0 and drops
		// the shield; with 3 it takes three calls.
		if (currentShield <= 0)
		{
			GetComponent<Hedgehog>().UnShield();
			inShield = false;
			acceptDamageEntity.frontDegree = defaultAcceptDegree;
		}
	}

	void Update()
	{
		// The bar is picked up from enemyEntity on the first frame it exists there.
		if (hpBar == null)
		{
			hpBar = enemyEntity.hpBar;
		}

		if (enemyEntity)
		{
			// Resets the enemy child's rotation each frame so it keeps an identity rotation
			// whatever the parent's rotation is.
			enemyEntity.gameObject.transform.rotation = Quaternion.identity;
		}
	}
}
