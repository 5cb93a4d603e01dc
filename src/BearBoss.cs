/*
 * Runs a boss through a StateManager that Start adds with four states: idle, dash, attack and
 * stun. The boss's own methods switch Spine clips and turn the weapon collider on or off. Clips
 * chain through Complete handlers: the dash wind-up leads to a looping spin, the fire clip leads
 * to Stun, and the die clip hides the object. StopAndAttack ends a dash and enters the attack
 * state after a half-second coroutine. Damage only registers while the boss is stunned, and it
 * ends the stun.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;

public class BearBoss : Creature {
	
	[HideInInspector]
	public EnemyEntity enemyEntity;
	public RangeDamage rangeDamage;
	public Range attackRange;
	public GameObject hint;
	public GameObject stunParticle;
	public GameObject attackParticle;
	public Collider2D weaponCollider;
	[HideInInspector]
	public Rigidbody2D rigidBody;

	private StateManager stateManager;
	private SkeletonAnimation skeletonAnimation;
	private bool isDead;

	/// <summary>
	/// Set by Hurt and cleared by OnIdle when the hurt clip completes. While it is true, Idle
	/// leaves the hurt clip playing.
	/// </summary>
	public bool inHurt;

	public float dashProbability = 0.5f;
	public float dashMinDistance = 5.0f;

	public float idleTime = 1.0f;
	public float stunTime = 4.0f;

	public float dashSpeed = 5.0f;

	public float attackPrepareTime = 0.5f;
	public float attackTime = 1.0f;

	//变站立
	public string transAnim = "groundidle2to3";

	//idle动作
	public string idleAnim = "idle";

	//hurt动作
	public string hurtAnim = "hurt";

	//射箭动作
	public string fireAnim = "fire";

	//准备动作
	public string readyAnim = "readyfire";

	//准备旋转动作
	public string readySpinAnim = "down";

	//停止旋转动作
	public string readyStopAnim = "readystop";

	//旋转动作
	public string spinAnim = "spin";

	//死亡动作
	public string dieAnim = "die";

	//眩晕
	public string stunAnim = "stun";

	// Use this for initialization
	void Start () {
		enemyEntity = GetComponentInChildren<EnemyEntity> ();
		rigidBody = GetComponentInChildren<Rigidbody2D> ();
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation> ();
		stateManager = gameObject.AddComponent<StateManager> ();
		stateManager.AddState (new BearBoss_Attack ());
		stateManager.AddState (new BearBoss_Dash ());
		stateManager.AddState (new BearBoss_Stun ());
		stateManager.AddState (new BearBoss_Idle ());
		// Trans runs after the idle state is entered, so the standing transition is the last clip
		// set in Start.
		stateManager.GoToState<BearBoss_Idle> ();
		Trans ();
	}

	public void Trans(){
		if (skeletonAnimation)
			skeletonAnimation.AnimationState.SetAnimation (0, transAnim, false);
	}

	/// <summary>
	/// Maps a BearState to the matching clip method. STUN sets nothing here, because the stun clip
	/// is set when OnAttack calls Stun.
	/// </summary>
	public void ChageFace(BearState state){
		switch (state) {
		case BearState.IDLE:
			Idle ();
			break;
		case BearState.PREPARE:
			Prepare ();
			break;
		case BearState.ATTACK:
			Attack ();
			break;
		case BearState.DASH:
			Dash ();
			break;
		case BearState.STUN:
			break;
		case BearState.HURT:
			Hurt();
			break;
		case BearState.DEAD:
			Dead ();
			break;
		}
	}

	public void OnIdle(Spine.TrackEntry trackEntry){
		inHurt = false;
		Idle ();
	}

	public void OnDie(TrackEntry trackEntry){
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDie;
			Hide ();
		}
	}

	public void OnAttack(Spine.TrackEntry trackEntry){
		Stun ();
	}

	public void OnDash(Spine.TrackEntry trackEntry){
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDash;
			skeletonAnimation.AnimationState.SetAnimation (0, spinAnim, true);
		}
	}

	public void StopDash(){
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.SetAnimation (0, readyStopAnim, false);
		}
	}

	public void StopAndAttack(){
		// Acts only during a dash. The interupt flag makes any later call during the same dash do
		// nothing.
		if (stateManager.IsInState<BearBoss_Dash> () && !stateManager.GetState<BearBoss_Dash> ().interupt) {
			StopDash ();
			stateManager.GetState<BearBoss_Dash> ().interupt = true;
			StartCoroutine(_DelayAttack());
		}
	}

	IEnumerator _DelayAttack(){
		// If Dash, Prepare, Attack, Stun or Dead runs during this half second, StopAllCoroutines
		// cancels the switch to the attack state.
		yield return new WaitForSeconds(0.5f);
		stateManager.GoToState<BearBoss_Attack> ();
	}



	public override void Idle(){
		if (isDead) {
			return;
		}
		if (inHurt) {
			return;
		}
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.SetAnimation (0, idleAnim, true);
		}
		// Idle, Stun and Dead turn the weapon collider off, and only Dash turns it on. It is
		// therefore live only from the dash wind-up until the next of those calls.
		weaponCollider.enabled = false;
	}

	public void Dash(){
		if (isDead) {
			return;
		}
		StopAllCoroutines ();
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDash;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnAttack;
			// Handlers on the outgoing entry are removed first. OnDash then swaps the one-shot
			// wind-up for the looping spin clip.
			skeletonAnimation.AnimationState.SetAnimation (0, readySpinAnim, false);
			skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnDash;
		}
		weaponCollider.enabled = true;
	}

	public override void Dead ()
	{
		StopAllCoroutines ();
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.SetAnimation (0, dieAnim, false);
			// OnDie hides the boss when the die clip completes. The achievement event is sent
			// right away, not after the clip.
			skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnDie;
		}
		isDead = true;
		Singleton<AchievementManager>.GetInstance ().TriggerEvent (AchievementEvent.KillBearBoss, this.gameObject);
		weaponCollider.enabled = false;
	}

	public void Prepare(){
		StopAllCoroutines ();
		if (isDead) {
			return;
		}
		skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
		skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDash;
		skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnAttack;
		skeletonAnimation.AnimationState.SetAnimation (0, readyAnim, false);
		skeletonAnimation.AnimationState.GetCurrent (0).TrackTime = 0;
		// Scales the ready clip to last attackPrepareTime: a 1 second clip with attackPrepareTime
		// 0.5 plays at timeScale 2.
		float rate = skeletonAnimation.AnimationState.GetCurrent (0).animation.duration / attackPrepareTime;
		skeletonAnimation.AnimationState.GetCurrent (0).timeScale = rate;
	}

	public void Attack(){
		if (isDead) {
			return;
		}
		StopAllCoroutines ();
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnAttack;
			skeletonAnimation.AnimationState.SetAnimation (0, fireAnim, false);
			// When the fire clip completes, OnAttack calls Stun, so each attack ends in the
			// looping stun clip.
			skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnAttack;
		}
	}

	public void Stun(){
		StopAllCoroutines ();
		if (isDead) {
			return;
		}
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnAttack;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDash;
			skeletonAnimation.AnimationState.SetAnimation (0, stunAnim, true);
		}
		weaponCollider.enabled = false;
	}

	void Update(){
		if (rigidBody) {
			if (rigidBody.transform.position.y <  Player.GetInstance().GetHeaderCenterPosition().y) {
				// z is set to the player's z minus 2.1 while below the header center height and
				// minus 1.9 above it, and rotation is reset every frame.
				rigidBody.transform.position = new Vector3 (rigidBody.transform.position.x, rigidBody.transform.position.y, Player.GetInstance ().transform.position.z - 2.0f - 0.1f);
			} else {
				rigidBody.transform.position = new Vector3 (rigidBody.transform.position.x, rigidBody.transform.position.y, Player.GetInstance ().transform.position.z - 2.0f + 0.1f);
			}
			rigidBody.gameObject.transform.rotation = Quaternion.identity;
		}
	}

	public override void Hurt ()
	{
		// Damage reactions happen only in the stun state. The hurt clip returns to idle through
		// OnIdle, and Finish is called on the stun state at once.
		if (stateManager.IsInState<BearBoss_Stun> ()) {
			if (skeletonAnimation) {
				inHurt = true;
				skeletonAnimation.AnimationState.GetCurrent (0).Complete -= OnIdle;
				skeletonAnimation.AnimationState.SetAnimation (0, hurtAnim, false);
				skeletonAnimation.AnimationState.GetCurrent (0).Complete += OnIdle;
			}
			stateManager.GetState<BearBoss_Stun> ().Finish ();
		}
	}
}
