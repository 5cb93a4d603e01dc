/*
 * Drives a flying enemy that carries balloons, using Spine animations. The idle, prepare, fire and
 * hurt clips are picked by adding the balloon count to a base name. Each clip's Complete event
 * leads to the next state through OnIdle, OnPrepare or OnDead. Explode costs a balloon through
 * Hurt. Drop starts a timed fall in Update that ends in Dead, and the death clip then calls the
 * base Creature.Dead. Init must run before Drop, because it creates the fall counter and finds the
 * skeleton.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Bear : Creature {
		
	[HideInInspector]
	public float prepareTime = 1.0f;

	private SkeletonAnimation skeletonAnimation;
	private Counter dropDuration;
	private bool inDrop;
	private Vector3 from;
	private Vector3 shadowFrom;
	private Vector3 to;
	private Vector3 shadowTo;
	private Shadow shadow;

	private bool isDead;

	/// <summary>
	/// Set by Prepare and cleared by Fire. Hurt reads it to choose between going back to preparing
	/// and going back to idle once the hurt clip completes.
	/// </summary>
	private bool inPrepare;

	//气球数量
	public int ballonCnt = 1;

	//下坠时间
	public float dropTime = 1.0f;

	//下坠距离
	public float dropDistance = 1.0f;

	//idle动作
	public string idleAnim = "airidle";

	//hurt动作
	public string hurtAnim = "hurt";

	//射箭动作
	public string fireAnim = "fire";

	//准备动作
	public string readyAnim = "readyfire";

	//下坠动作
	public string dropAnim = "down";

	//死亡动作
	public string dieAnim = "downed";

	/// <summary>
	/// When true, the balloon count is added to the idle clip name, so "airidle" with 2 balloons
	/// becomes "airidle2". When false, the plain idleAnim is used.
	/// </summary>
	public bool idleAnim_Cnt = true;

	//射箭
	public virtual void Fire(){
		if (isDead)
			return ;
		Debug.Log ("Bear Fire");
		if (skeletonAnimation) {
			inPrepare = false;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.SetAnimation (0, fireAnim + string.Empty + ballonCnt, false);
			skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnIdle;
		}
	}

	//准备
	public virtual void Prepare(){
		if (isDead)
			return;
		if (skeletonAnimation) {
			Debug.Log ("Bear Prepare");
			inPrepare = true;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.SetAnimation (0, readyAnim + string.Empty + ballonCnt, false);
			skeletonAnimation.AnimationState.GetCurrent (0).TrackTime = 0;
			// Stretches the ready clip to last exactly prepareTime: a 2 second clip with
			// prepareTime 0.5 gets timeScale 4. No completion handler is added, so the bear holds
			// the clip's end until Fire or Hurt.
			float rate = skeletonAnimation.AnimationState.GetCurrent (0).animation.duration / prepareTime;
			skeletonAnimation.AnimationState.GetCurrent (0).timeScale = rate;
		}
	}
	private void OnPrepare(Spine.TrackEntry trackEntry){
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnPrepare;
		}
		Prepare ();
	}

	//受伤
	public override void Hurt(){
		// Facing is frozen toward the player's locked header during the hurt clip. OnIdle turns
		// FlipFace back on, but a return through OnPrepare does not.
		FlipFace flip = base.GetComponentInChildren<FlipFace> ();
		if (flip) {
			flip.enabled = false;
			flip.FaceTo(Player.GetInstance ().GetLockedHeader<Header> ().transform.position);
		}
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnPrepare;
			skeletonAnimation.AnimationState.SetAnimation (0, hurtAnim + string.Empty + ballonCnt, false);
			Debug.Log ("Bear Hurt " + ballonCnt);
			if (inPrepare) {
				skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnPrepare;
			} else {
				skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnIdle;
			}
			skeletonAnimation.AnimationState.GetCurrent(0).TrackTime = 0;
		}
	}

	//掉落
	public override void Dead(){
		Debug.Log ("Bear Drop Finished");
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnDead;
			skeletonAnimation.AnimationState.SetAnimation (0, dieAnim, false);
			skeletonAnimation.AnimationState.GetCurrent(0).Complete += OnDead;
		} else {
			base.Dead ();
		}
	}

	//idle
	public override void Idle(){
		// With no balloons left, Idle does nothing, so the last Explode leaves the hurt clip in
		// place.
		if (skeletonAnimation && ballonCnt > 0) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			string anim = idleAnim;
			if (idleAnim_Cnt) {
				anim = idleAnim + string.Empty + ballonCnt;
			}
			skeletonAnimation.AnimationState.SetAnimation (0,anim , true);
			Debug.Log ("Bear Idle "+ballonCnt);
		}
	}

	private void OnIdle(Spine.TrackEntry trackEntry){
		FlipFace flip = base.GetComponentInChildren<FlipFace> ();
		if (flip) {
			flip.enabled = true;
		}
		skeletonAnimation.AnimationState.GetCurrent (0).Complete -= OnIdle;
		Idle ();
	}

	private void OnDead(Spine.TrackEntry trackEntry){
		Debug.Log ("Bear Droped");
		base.Dead ();
	}

	//爆炸
	public void Explode(){
		// Hurt runs before the decrement, so the hurt clip uses the old count. With 2 balloons it
		// plays "hurt2"; the count then drops to 1, and OnIdle later plays "airidle1".
		if (ballonCnt > 0) {
			Hurt ();
			ballonCnt--;
		}
	}

	public void Drop(){
		if (isDead)
			return ;
		inDrop = true;
		isDead = true;
		from = transform.position;
		to = transform.position - Vector3.up * dropDistance;
		dropDuration.Reset ();
		shadow = base.GetComponentInChildren<Shadow> ();
		if (shadow) {
			shadowFrom = shadow.transform.localPosition;
			shadowTo = shadowFrom + Vector3.up * 2.0f;
		}
		if (skeletonAnimation) {
			skeletonAnimation.AnimationState.GetCurrent(0).Complete -= OnIdle;
			skeletonAnimation.AnimationState.SetAnimation (0, dropAnim, false);
		}
	}

	public override void Init ()
	{
		base.Init ();
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation> ();
		if (GetComponentInChildren<ArcherEntity> ())
			prepareTime = GetComponentInChildren<ArcherEntity> ().storageTime;
		dropDuration = new Counter (dropTime);
		dropDuration.Clamp ();
	}

	void Update(){
		if (inDrop) {
			dropDuration.Tick (Time.deltaTime);
			// cos(π/2·p) is 1 at p=0, giving from, and 0 at p=1, giving to, so the fall starts
			// slowly and speeds up. At p=0.5 the factor is about 0.707, which puts the bear about
			// 29% of dropDistance below its start.
			transform.position = Vector3.Lerp(to, from, Mathf.Cos (Mathf.PI / 2.0f * dropDuration.Percent()));
			if (shadow) {
				shadow.transform.localPosition = Vector3.Lerp (shadowTo, shadowFrom, Mathf.Cos (Mathf.PI / 2.0f * dropDuration.Percent ()));
			}
			if (dropDuration.IsExpired ()) {
				dropDuration.Reset ();
				inDrop = false;
				Dead ();
			}
		}
		if (rigdBody) {
			if (rigdBody.transform.position.y <  Player.GetInstance().GetHeaderCenterPosition().y) {
				// Depth is set to the player's z minus 2.1 while below the header center height
				// and minus 1.9 above it, and rotation is reset every frame.
				rigdBody.transform.position = new Vector3 (rigdBody.transform.position.x, rigdBody.transform.position.y, Player.GetInstance ().transform.position.z - 2.0f - 0.1f);
			} else {
				rigdBody.transform.position = new Vector3 (rigdBody.transform.position.x, rigdBody.transform.position.y, Player.GetInstance ().transform.position.z - 2.0f + 0.1f);
			}
			rigdBody.gameObject.transform.rotation = Quaternion.identity;
		}
	}
}
