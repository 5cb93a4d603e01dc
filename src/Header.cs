/*
 * Controls one end of the player's body. It plays Spine animation "faces", moves a StateManager
 * between header states, reacts to collisions, tracks which Sticker surfaces it rests on, and
 * spawns footprints and particle effects. Awake must run first, because it fetches the skeleton,
 * registers every state and subscribes to the sensor. Lock(bool) is the main switch: it flips
 * isLocked, re-targets enemies, leaves footprints, cancels pending coroutines and then calls Flip
 * to pick the attack, grab or run animation. The isLocked and isDead flags gate most other entry
 * points, and interactiveOn and enemyInRange are kept up to date by sensor and sticker callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

[RequireComponent(typeof(Rigidbody2D))]
public class Header : MonoBehaviour {

	/// <summary>
	/// While true, ChangeFace ignores most faces, and OnEnterRange and OnLeaveRange no longer focus
	/// or unfocus enemies.
	/// </summary>
	public bool			isLocked;

	[HideInInspector]
	public Rigidbody2D rigidBody;

	[HideInInspector]
	public SkeletonAnimation	anim;

	[HideInInspector]
	public Player		body;

	[HideInInspector]
	public float		radius;

	[HideInInspector]
	public List<Rigidbody2D> nodes;

	public PhysicsMaterial2D physicsMaterial;

	public RangeDamage rangeDamage;

	public Range sensor;

	public GameObject highSpeedObj;

	public FoodType		preferred;

	public GameObject			normalState;
	public GameObject			walkParticle;
	public GameObject			attackParticle;

	/// <summary>
	/// Stickers currently under this header. CanStick sorts it so the last element is the one
	/// treated as on top.
	/// </summary>
	[HideInInspector] public List<Sticker> interactiveOn = new List<Sticker>();
					/// <summary>
					/// Set back to true by Tired and Exhaust; only read through CanBeHurt.
					/// </summary>
					private	bool	canHurt = true;

	private	bool	isDead		= false;

	private	StateManager	stateManager;

	private	WaitForSeconds	angryWaitSeconds = new WaitForSeconds(0.5f);

	/// <summary>
	/// Cooldown in seconds after a wall or entity bounce; collisions are ignored while detectedTime
	/// is above zero.
	/// </summary>
	private	float	detectThreholdTime = 0.25f;
	private	float	detectedTime;

	private	GameObject	lastCollider;

	private Counter				gasDuration = new Counter(0);

	public GameObject	angryEffect;
	public GameObject	angryFadeEffect;

	public GameObject	tutorialState;

	public string		AM_pa;
	public string		AM_attack;
	public string		AM_happy;
	public string		AM_run;
	public string		AM_idle;
	public string		AM_hurt;
	public string		AM_hit;
	public string		AM_jong;
	public string		AM_dead;
	public string		AM_tired;
	public string		AM_exhast;

	HeaderFace		currentFace;

	public int ringCount = 5;
	public float ringDistance = 0.2f;
	public float ringRadius = 0.1f;
	public float ringMass = 0.1f;

	/// <summary>
	/// Enemies inside the sensor range; destroyed entries are pruned when Lock(false) walks the
	/// list.
	/// </summary>
	private List<EnemyEntity>	enemyInRange = new List<EnemyEntity>();

	/// <summary>
	/// Armed by ApplyDamage so that only the first OnHitSomething after each attack triggers the
	/// success feedback.
	/// </summary>
	bool			acceptShake = false;

	/// <summary>
	/// True while the player is angry or in the hit-dead mode.
	/// </summary>
	private	bool	IsInvisible() {
		return MonoSingleton<Player>.GetInstance().inAngry || MonoSingleton<Player>.GetInstance().IsInHitDead();
	}

	public void	RefreshFace()
	{
		ChangeFace(currentFace);
	}

	/// <summary>
	/// The face is stored before any early return, so RefreshFace and Angry can replay it later
	/// even if it was skipped while locked. Lock and Idle play even when locked; every other face
	/// is dropped while isLocked is set. Lock is the only non-looping face, and an unmatched face
	/// leaves animName empty.
	/// </summary>
	public void	ChangeFace(HeaderFace face)
	{
		currentFace		= face;
		if (anim.AnimationState == null)
			return;

		if (MonoSingleton<Player>.GetInstance() == null)
			return;

		// reset track completes
		anim.AnimationState.GetCurrent(0).Complete -= OnIdle;

		string			animName	= String.Empty;
		bool			loop	= true;
		switch (face)
		{
			case HeaderFace.Normal:
				if (isLocked)
					return;

				animName = AM_run;
				break;
			case HeaderFace.Lock:
				animName = AM_pa;
				loop = false;
				break;
			case HeaderFace.Angry:
				if (isLocked)
					return;

				animName = AM_hurt;
				break;
			case HeaderFace.Hurt:
				if (isLocked)
					return;

				animName = AM_hurt;
				break;
			case HeaderFace.Dead:
				if (isLocked)
					return;

				animName = AM_dead;
				break;
			case HeaderFace.Tired:
				if (isLocked)
					return;
				
				animName = AM_tired;
				break;
			case HeaderFace.Unhappy:
				if (isLocked)
					return;
				
				animName = AM_jong;
				break;
			case HeaderFace.Happy:
				if (isLocked)
					return;

				animName = AM_happy;
				break;
			case HeaderFace.Exhaust:
				if (isLocked)
					return;

				animName = AM_exhast;
				break;
			case HeaderFace.Hit:
				if (isLocked)
					return;

				animName = AM_hit;
				break;
			case HeaderFace.Eat:
				if (isLocked)
					return;

				animName = AM_happy;
				break;
			case HeaderFace.Idle:
				animName = AM_idle;
				break;
			default:
				break;
		}
		Debug.Log("Play Anim " + animName + " Loop " + loop);
		this.anim.AnimationState.SetAnimation(0, animName, loop);
	}

	/// <summary>
	/// Writes straight into the area damage component that ApplyDamage activates.
	/// </summary>
	public void	SetDamage(int dmg) {
		rangeDamage.damage	= dmg;
	}

	/// <summary>
	/// Sets isDead, which makes Hurt, Tired, Exhaust, Eat, Angry and UnHappy return early from then
	/// on. The death sound depends on whether this rigidbody is the player's trackA.
	/// </summary>
	public void	Dead() {
		isDead	= true;

		stateManager.GoToState<HeaderStateDead>();

		if (MonoSingleton<Player>.GetInstance().trackA == rigidBody)
			MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_dead_A, gameObject);
		else
			MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_dead_B, gameObject);
	}

	public bool	CanBeHurt() {
		return canHurt;
	}

	/// <summary>
	/// Shows the hurt face at once and, 0.5 s later, replays the stored face through _Angry. Lock's
	/// StopAllCoroutines cancels that pending replay.
	/// </summary>
	public void	Hurt() {
		if (isDead)
			return;

		if (!isLocked)
			ChangeFace(HeaderFace.Hurt);

		StartCoroutine(_Angry());
	}

	/// <summary>
	/// Only when the player is in hit-dead mode and the struck body's hierarchy holds
	/// AcceptDamageEntity components: each one has its projectile disabled and takes 100000 damage.
	/// Returning true tells the collision handler to skip the bounce.
	/// </summary>
	private bool	CheckIsHitDead(GameObject hitObject) {
		Rigidbody2D trackBody = hitObject.GetComponentInParent<Rigidbody2D>();
		AcceptDamageEntity[] acceptEntity = null;
		if (trackBody)
			acceptEntity = trackBody.gameObject.GetComponentsInChildren<AcceptDamageEntity>();

		if (MonoSingleton<Player>.GetInstance().IsInHitDead() && acceptEntity != null && acceptEntity.Length > 0) {
			Vector3	hitDir = transform.position - trackBody.transform.position;
			int acceptCount = acceptEntity.Length;
			for (int i=0; i<acceptCount; i++) {
				acceptEntity[i].DisableProjectile();
				acceptEntity[i].Damage(hitDir, 1f, gameObject, 100000);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Terrain, Default and Decorate count as terrain; Entity and Flying also bounce the player but
	/// never enter the Hit state.
	/// </summary>
	private void	OnCollisionEnter2D(Collision2D collision) {
		if (isDead)
			return;

		bool isTerrain	=
			collision.gameObject.layer == LayerMask.NameToLayer("Terrain")	||
			collision.gameObject.layer == LayerMask.NameToLayer("Default")	||
			collision.gameObject.layer == LayerMask.NameToLayer("Decorate");

		// Example: a hit sets detectedTime to 0.25, and further hits are ignored until Update has
		// subtracted 0.25 s of frame time.
		if (detectedTime <= 0) {
			if (isTerrain ||
				collision.gameObject.layer == LayerMask.NameToLayer("Entity") ||
				collision.gameObject.layer == LayerMask.NameToLayer("Flying")) {

				if (CheckIsHitDead(collision.gameObject))
					return;

				// A locked header does not flip the player's direction or raise PlayerHit, but
				// still gets the cooldown, sound and light.
				if (!isLocked) {
					MonoSingleton<Player>.GetInstance().FlipDirection();
					Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.PlayerHit);
				}
				detectedTime = detectThreholdTime;
				MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_wall, gameObject);

				// Of this condition, only the terrain test leads to the Hit state.
				if ((MonoSingleton<Player>.GetInstance().inAngry && !isLocked) || isTerrain) {
						if (isTerrain)
							stateManager.GoToState<HeaderStateHit>();
				}

				MonoSingleton<SoundManager>.GetInstance().TriggerLight();
			}
		}
	}

	public void	Gas() {
		gasDuration.Reset();
	}

	public void	Tired() {
		if (isDead)
			return;

		stateManager.GoToState<HeaderStateTired>();
		canHurt	= true;
	}

	public void	Exhaust() {
		if (isDead)
			return;

		stateManager.GoToState<HeaderStateExhaust>();
		canHurt	= true;
	}

	public void	UnTired() {
		// Leaves either tired or exhausted back into Lock or Normal, depending on isLocked;
		// UnExhaust only leaves exhausted.
		if (stateManager.IsInState<HeaderStateTired>() || stateManager.IsInState<HeaderStateExhaust>()) {
			UpdateLockState();
		}
	}

	public void	UnExhaust() {
		if (stateManager.IsInState<HeaderStateExhaust>()) {
			UpdateLockState();
		}
	}

	public void	UpdateLockState() {
		if (isDead)
			return;

		if (isLocked)
			stateManager.GoToState<HeaderStateLock>();
		else
			stateManager.GoToState<HeaderStateNormal>();
	}

	/// <summary>
	/// Ignored while locked. happy selects the Happy state, otherwise the Eat state.
	/// </summary>
	public void	Eat(bool happy) {
		if (isDead)
			return;
		
		if (isLocked)
			return;

		if (!happy)
			stateManager.GoToState<HeaderStateEat>();
		else
			stateManager.GoToState<HeaderStateHappy>();
	}

	public IEnumerator	_Angry()
	{
		yield return angryWaitSeconds;
		Angry();
	}

	public void Angry() {
		if (isDead)
			return;

		ChangeFace(currentFace);
	}
	
	public void	UnHappy() {
		if (isDead)
			return;

		stateManager.GoToState<HeaderStateUnhappy>();
	}

	/// <summary>
	/// Drops destroyed or inactive stickers, then sorts by z so the list ends with the lowest-z
	/// sticker. An empty list allows sticking. A negative limitTimes means unlimited; for example,
	/// with limitTimes 3, sticking is allowed at stickTimes 2 (2+1 &lt;= 3) but not at stickTimes
	/// 3.
	/// </summary>
	public bool CanStick() {
		for (int i=0; i < interactiveOn.Count; i++) {
			if (interactiveOn[i] == null || !interactiveOn[i].gameObject.activeInHierarchy) {
				interactiveOn.RemoveAt(i);
				i--;
			}
		}

		if (interactiveOn.Count > 1) {
			interactiveOn.Sort(ByZ);
		}

		Sticker topInteractive = GetTopInteractiveSticker();
		if (topInteractive) {
			if (topInteractive.canStick) {
				return (topInteractive.limitTimes < 0 || (topInteractive.limitTimes >= 0 && topInteractive.stickTimes + 1 <= topInteractive.limitTimes));
			} else {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Uses the ordering left by the last CanStick call, since neither this method nor UnStick
	/// sorts.
	/// </summary>
	public void Stick()
	{
		Sticker topInteractive = GetTopInteractiveSticker();
		if (topInteractive) {
			topInteractive.Sticked();
		}
	}

	public void UnStick()
	{
		Sticker topInteractive = GetTopInteractiveSticker();
		if (topInteractive) {
			topInteractive.UnSticked();
		}
	}

	/// <summary>
	/// Only when locked and this object's HingeJoint2D is attached to that sticker's controller
	/// body: detaches the joint and tells the sticker.
	/// </summary>
	public void	RecheckSticker(Sticker collider) {
		HingeJoint2D		joint;

		joint	= gameObject.GetComponent<HingeJoint2D>();

		if (isLocked && joint != null && joint.connectedBody == collider.controller) {
			joint.connectedBody		= null;
			collider.UnSticked();
		}
	}

	public void	AddForce(Vector2 direction) {
		body.ApplyImplusForce(direction);
	}

    public void AddInteractiveOn(Sticker collider)
    {
        if (!interactiveOn.Contains(collider)) {
            interactiveOn.Add(collider);
        }
    }

    public void RemoveInteractiveOn(Sticker collider)
    {
        if (interactiveOn.Contains(collider)) {
            interactiveOn.Remove(collider);
        }
    }

	/// <summary>
	/// Sorts by descending z; the result is cast to int, so z differences smaller than 1 compare as
	/// equal.
	/// </summary>
	public int ByZ(Sticker a, Sticker b)
	{
		return (int)(b.transform.position.z - a.transform.position.z);
	}

    public Sticker GetTopInteractiveSticker()
    {
        if (interactiveOn.Count > 0) {
            return interactiveOn[interactiveOn.Count - 1];
        }
        return null;
    }

    public Rigidbody2D GetTopInteractiveBody()
    {
        if (interactiveOn.Count > 0) {
            return interactiveOn[interactiveOn.Count - 1].controller;
        }
        return null;
    }

	/// <summary>
	/// Halts TimeManager, resets the visual to half scale while keeping the sign of x (facing),
	/// then punches it to 1.05 times that scale over 0.5 s.
	/// </summary>
	public void	Punch() {
		MonoSingleton<TimeManager>.GetInstance().Halt();

		bool		reverse		= normalState.transform.localScale.x < 0 ? true : false;
		
		normalState.transform.localScale	= new Vector3(reverse ? -0.5f : 0.5f, 0.5f, 1f);
		iTween.PunchScale(normalState, normalState.transform.localScale * 1.05f, 0.5f);
	}

	/// <summary>
	/// No prints are made when the top sticker exists and does not produce footprints.
	/// </summary>
	public void	AddFootPrint() {
		Sticker		topInteractiveSticker	= GetTopInteractiveSticker();
		if (topInteractiveSticker && !topInteractiveSticker.produceFootprint)
			return;

		Vector3		dir					= Vector3.up;
		// Atan2 of straight up is π/2, which is 90 after the degree conversion, so each print's z
		// angle is 0 plus a random value in [-20, 20].
		float		radian				= Mathf.Atan2(dir.y, dir.x) / Mathf.PI * 180f;
		GameObject	footPrint			= Resources.Load("Prefabs/Effect/FootPrint") as GameObject;
		GameObject	particle			= Resources.Load("Prefabs/Effect/CatExplode") as GameObject;
		
		GameObject	leftObj				=
		Instantiate<GameObject>(footPrint);
		GameObject	rightObj			=
		Instantiate<GameObject>(footPrint);

		GameObject	leftParticle	=
		Instantiate<GameObject>(particle);	
		GameObject	rightParticle	=
		Instantiate<GameObject>(particle);

		leftObj.transform.position			= gameObject.transform.position;
		rightObj.transform.position			= leftObj.transform.position;

		//Random Angel
		float randAngel = UnityEngine.Random.Range(-20f, 20f);
		leftObj.transform.localEulerAngles	= new Vector3(0, 0, radian - 90 + randAngel);
		randAngel = UnityEngine.Random.Range(-20f, 20f);
		rightObj.transform.localEulerAngles	= new Vector3(0, 0, radian - 90 + randAngel);

		// Giant mode scales prints by 2.3 and spreads them 0.92 instead of 0.4 along each print's
		// own right axis.
		float gaintFactor = MonoSingleton<Player>.GetInstance().IsInGiant() ? 2.3f : 1f;

		//Random scale
		float randScale = UnityEngine.Random.Range(-0.2f, 0f);
		// Each print gets the prefab scale reduced by up to 0.2 in x and y; for example, a prefab
		// at 1 with randScale -0.1 gives 0.9, or 2.07 in giant mode.
		leftObj.transform.localScale	= footPrint.transform.localScale + new Vector3(randScale, randScale, 0);
		leftObj.transform.localScale *= gaintFactor;
		randScale = UnityEngine.Random.Range(-0.2f, 0f);
		rightObj.transform.localScale	= footPrint.transform.localScale + new Vector3(randScale, randScale, 0);
		rightObj.transform.localScale *= gaintFactor;

		float leftOffset = MonoSingleton<Player>.GetInstance().IsInGiant() ? 0.92f : 0.4f;
		leftObj.transform.position -=leftObj.transform.right * leftOffset;
		rightObj.transform.position +=rightObj.transform.right * leftOffset;

		leftParticle.transform.position		= leftObj.transform.position;
		leftParticle.transform.rotation		= leftObj.transform.rotation;
		rightParticle.transform.position	= rightObj.transform.position;
		rightParticle.transform.rotation	= rightObj.transform.rotation;

		Camera camera = MonoSingleton<CameraManager>.GetInstance().mainCamera;
		// Casts from the camera through each print's screen point for 100 units, testing only the
		// OnlySticker layer.
		Ray rayLeft = camera.ScreenPointToRay(camera.WorldToScreenPoint(leftObj.transform.position));
		Ray rayRight = camera.ScreenPointToRay(camera.WorldToScreenPoint(rightObj.transform.position));
		int stickerMask = 1 << LayerMask.NameToLayer("OnlySticker");
		RaycastHit2D rayLeftHitInfo = Physics2D.GetRayIntersection(rayLeft, 100, stickerMask);
		RaycastHit2D rayRightHitInfo = Physics2D.GetRayIntersection(rayRight, 100, stickerMask);

		Sticker sticker;
		// Stickable sticker under a Device: the device takes the print. Any other sticker: the
		// print becomes a world decal. A collider without a Sticker: the print is destroyed. No
		// hit: it is kept on the decal layer.
		if (rayLeftHitInfo && rayLeftHitInfo.collider) {
      		sticker = rayLeftHitInfo.collider.GetComponent<Sticker>();
			if (sticker && sticker.canStick) {
				Device device = sticker.GetComponentInParent<Device>();
				if (device)
				{
					device.AddFootPrint(leftObj);
				}
				else
				{
					leftObj.transform.parent = null;
					GameLayerSet.SetLayer(leftObj, GameLayer.GameDecal);
				}
			} else if(sticker) {
				leftObj.transform.parent = null;
				GameLayerSet.SetLayer(leftObj, GameLayer.GameDecal);
			} else {
				Destroy(leftObj.gameObject);
			}
    	} else {
			GameLayerSet.SetLayer(leftObj, GameLayer.GameDecal);
		}

		if (rayRightHitInfo && rayRightHitInfo.collider) {
      		sticker = rayRightHitInfo.collider.GetComponent<Sticker>();
			if (sticker && sticker.canStick) {
				Device device = sticker.GetComponentInParent<Device>();
				if (device)
				{
					device.AddFootPrint(rightObj);
				}
				else
				{
					rightObj.transform.parent = null;
					GameLayerSet.SetLayer(rightObj, GameLayer.GameDecal);
				}
			} else if(sticker) {
				rightObj.transform.parent = null;
				GameLayerSet.SetLayer(rightObj, GameLayer.GameDecal);
			} else {
				Destroy(rightObj.gameObject);
			}
    	} else {
			GameLayerSet.SetLayer(rightObj, GameLayer.GameDecal);
		}
	}

	/// <summary>
	/// Only one of the walk and attack particle roots stays active. Stop then Play restarts every
	/// child system from its beginning.
	/// </summary>
	public void	PlayParticle(bool attack) {
		GameObject particle = attack ? attackParticle : walkParticle;

		walkParticle.gameObject.SetActive(!attack);
		attackParticle.gameObject.SetActive(attack);

		if (particle) {
			ParticleSystem[]	systems = particle.GetComponentsInChildren<ParticleSystem>();
			if (systems != null) {
				int	length = systems.Length;
				for (int l=0; l<length; l++) {
					systems[l].Stop();
					systems[l].Play();
				}
			}
		}
	}

	public void	OnHitSomething() {
		if (acceptShake) {
			acceptShake		= false;
			MonoSingleton<SoundManager>.GetInstance().TriggerSuccess();
		}
	}

	/// <summary>
	/// Decides in Flip whether grabbing becomes an attack.
	/// </summary>
	public bool	HasTargetSurround() {
		return sensor.HasAcceptDamageTarget();
	}

	public void	InvisibleWarning() {
		angryEffect.gameObject.SetActive(false);
		angryFadeEffect.gameObject.SetActive(true);
	}

	public void	Invisible() {
		angryEffect.gameObject.SetActive(true);
		angryFadeEffect.gameObject.SetActive(false);
		Debug.Log("Invicible!!!!!!!!!!!!!!");
	}

	public void	UnInvisible() {
		angryEffect.gameObject.SetActive(false);
		angryFadeEffect.gameObject.SetActive(false);
		Debug.Log("Un Invicible!!!!!!!!!!!!!!");
	}

	/// <summary>
	/// true: attack when the sensor reports a target, otherwise play the grab animation and walk
	/// particles; either animation returns to Idle when it completes. false: run animation, because
	/// Lock has already cleared isLocked.
	/// </summary>
	public void	Flip(bool flag) {
		if (flag) {
			if (anim != null) {
				if (HasTargetSurround()) {
					MonoSingleton<Player>.GetInstance().attackCnt++;
					ApplyDamage();
					anim.AnimationState.SetAnimation(0, AM_attack, false);
					anim.AnimationState.GetCurrent(0).Complete += OnIdle;
				} else {
					anim.AnimationState.SetAnimation(0, AM_pa, false);
					anim.AnimationState.GetCurrent(0).Complete += OnIdle;

					PlayParticle(false);
				}
			}
		} else {
			ChangeFace(HeaderFace.Normal);
		}
	}

	/// <summary>
	/// Unsubscribes itself so each completion switches to Idle only once.
	/// </summary>
	private void OnIdle(Spine.TrackEntry trackEntry) {
		anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
		ChangeFace(HeaderFace.Idle);
	}

	/// <summary>
	/// Locking stops the speed trail, plays the ground sound when there is no sticker, the sticker
	/// body has a Ferr2D_Path, or the sticker does not make footprints, and unfocuses tracked
	/// enemies. Unlocking leaves footprints and refocuses enemies.
	/// </summary>
	public void	Lock(bool flag) {
		if (flag) {
			HighSpeed(0);
		}

		if (!flag) {
			AddFootPrint();
		}

		if (flag) {
			if (GetTopInteractiveBody() == null) {
				MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_ground, gameObject);
			} else if (GetTopInteractiveBody().GetComponent<Ferr2D_Path>() || !GetTopInteractiveSticker().produceFootprint) {
				MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_ground, gameObject);
			}
			int	count = enemyInRange.Count;
			for (int i=0; i<count; i++) {
				if (enemyInRange[i])
					enemyInRange[i].UnFocus();
			}
		} else {
			// Iterates over a copy; i - count corrects the index because each earlier removal
			// shifts later items left by one.
			EnemyEntity[]	workInRange = enemyInRange.ToArray();
			int	count = 0;
			for (int i=0; i<workInRange.Length; i++) {
				if (workInRange[i])
					workInRange[i].Focus();
				else {
					enemyInRange.RemoveAt(i - count);
					count++;
				}
			}
		}

		// Must be set before Flip, which reads the new value and, through ChangeFace, its lock
		// check.
		isLocked	= flag;

		StopAllCoroutines();
		Flip(isLocked);
	}

	public void	ApplyDamage() {
		if (rangeDamage)
			rangeDamage.Activate();

		acceptShake		= true;
		Punch();
		PlayParticle(true);
	}

	public void	IdleAnimSpeed(float animSpeed) {
	}

	public void	MoveAnimSpeed(float animSpeed) {
		if (normalState) {
			SkeletonAnimation skeleton = normalState.GetComponent<SkeletonAnimation>();
			if (skeleton) {
				skeleton.timeScale = animSpeed;
			}
		}
	}

	/// <summary>
	/// emit serves as both the emission rate and the loop switch; 0 or less stops every system,
	/// including systems on inactive children.
	/// </summary>
	public void	HighSpeed(int emit) {
		if (highSpeedObj) {
			ParticleSystem[]	systems = highSpeedObj.GetComponentsInChildren<ParticleSystem>(true);
			if (systems != null) {
				foreach (ParticleSystem system in systems) {
					var main = system.main;
					main.loop	= emit > 0;
					var em = system.emission;
					em.rateOverTime	= (float)emit;
					if (emit > 0 && !system.isPlaying)
						system.Play();
					
					if (emit <= 0)
						system.Stop();
				}
			}
		}
	}

	void	OnDestroy() {
		interactiveOn.Clear();
	}

	/// <summary>
	/// anim must be fetched and every state registered before the first GoToState or ChangeFace
	/// below.
	/// </summary>
	void	Awake()
	{
		HighSpeed(0);

		MoveAnimSpeed(1.0f);

		tutorialState.gameObject.SetActive(false);

		anim	= normalState.GetComponent<SkeletonAnimation>();

		angryEffect.gameObject.SetActive(false);
		angryFadeEffect.gameObject.SetActive(false);

		stateManager									= gameObject.AddComponent < StateManager>();
		stateManager.AddState(new HeaderStateNormal());
		stateManager.AddState(new HeaderStateLock());
		stateManager.AddState(new HeaderStateAngry());
		stateManager.AddState(new HeaderStateHurt());
		stateManager.AddState(new HeaderStateTired());
		stateManager.AddState(new HeaderStateDead());
		stateManager.AddState(new HeaderStateUnhappy());
		stateManager.AddState(new HeaderStateExhaust());
		stateManager.AddState(new HeaderStateEat());
		stateManager.AddState(new HeaderStateHit());
		stateManager.AddState(new HeaderStateHappy());

		if (isLocked) {
			stateManager.GoToState<HeaderStateLock>();
			ChangeFace(HeaderFace.Lock);
		} else {
			stateManager.GoToState<HeaderStateNormal>();
			ChangeFace(HeaderFace.Normal);
		}
		
		rigidBody	= GetComponent<Rigidbody2D>();
		// World radius, e.g. a collider radius of 0.5 on an object with x scale 2 gives 1.
		radius	= GetComponent<CircleCollider2D>().radius * transform.localScale.x;
		walkParticle.gameObject.SetActive(false);
		attackParticle.gameObject.SetActive(false);

		sensor.OnEnterRange	 += OnEnterRange;
		sensor.OnLeaveRange	 += OnLeaveRange;
	}

	/// <summary>
	/// Ignored once the player is dead. Each enemy is stored once; it is focused only while
	/// unlocked, otherwise Lock(false) focuses it later.
	/// </summary>
	public void	OnEnterRange(Collider2D target)
	{
		if (MonoSingleton<Player>.GetInstance().isDead)
		{
			return;
		}
		if (target.GetComponent<EnemyEntity>())
		{
			if (!enemyInRange.Contains(target.GetComponent<EnemyEntity>()))
			{
				enemyInRange.Add(target.GetComponent<EnemyEntity>());
			}
			if (!isLocked)
				target.GetComponent<EnemyEntity>().Focus();
		}
	}

	public void	OnLeaveRange(Collider2D target)
	{
		if (target.GetComponent<EnemyEntity>())
		{
			if (enemyInRange.Contains(target.GetComponent<EnemyEntity>()))
			{
				enemyInRange.Remove(target.GetComponent<EnemyEntity>());
			}
			if (!isLocked)
				target.GetComponent<EnemyEntity>().UnFocus();
		}
	}

	public bool IsInAttackRange(Collider2D target) {
		List<Collider2D> targets = sensor.GetColliders();
		for (int i = 0; i < targets.Count; i++) {
			if (targets[i] == target) return true;
		}
		return false;
	}

	// Update is called once per frame
	void	Update () {
		if (detectedTime > 0f)
			detectedTime	-= Time.deltaTime;
	}

	/// <summary>
	/// Also moves the matching chain: chainA when this body is the player's trackA, otherwise
	/// chainB.
	/// </summary>
	public void	PhysicsMoveTo(Vector3 position) {
		rigidBody.MovePosition(position);

		if (body.trackA == rigidBody)
			body.chainA.MovePosition(position);
		else
			body.chainB.MovePosition(position);
	}

	/// <summary>
	/// Sets the position directly instead of using MovePosition, so it ends exactly at position
	/// within the current step.
	/// </summary>
	public void	ForceMoveTo(Vector2 position) {
		Vector2 velocityOffset = position - rigidBody.position;
		rigidBody.position += velocityOffset;
	}
}
