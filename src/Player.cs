/*
 * Drives a two-headed body joined by a chain of rigidbodies: one head (lockedTrack) is hinged to
 * whatever it stuck to, and the other swings around it. FixedUpdate pushes the free head sideways
 * and outward, applies queued impulses and clamps velocity. Taps go through Toggle, which either
 * sticks the free head and swaps the locked head via Lock, or opens a short window in which
 * UpdateToggle keeps retrying. Repeated presses in one head-relative direction build comboTimes,
 * which picks a speed grade. Energy, exhaust, angry, giant and boost are timed states ticked in
 * Update through Counter objects. Hurt lowers hit points and may start the death coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoSingleton<Player>
{
	//Header				
	public Rigidbody2D trackA;
	public Rigidbody2D trackB;

	/// <summary>
	/// Children named "Face", found in Init. DoGiant, DoUnGiant and the giant warning pulse in
	/// UpdateState change their scale.
	/// </summary>
	Transform faceA;
	Transform faceB;

	//Link
	Chain chain;
	/// <summary>
	/// Child named "Chain". SetupChains collects its Rigidbody2D descendants into chains.
	/// </summary>
	Transform chainObj;
	Transform bufferObj;

	//manager state
	[HideInInspector]
	public bool brake;
	[HideInInspector]
	public Vector2 forceAxis;
	[HideInInspector]
	public bool isDead;
	[HideInInspector]
	public bool isExhaust;

	//Temp
	[HideInInspector]
	public float extraForce;
	[HideInInspector]
	public float realMaxVelocity;
	[HideInInspector]
	public float realForce;

	//Pickable states
	public int maxCombo = 5;
	public int damage = 1;
	public float force = 8;
	/// <summary>
	/// Outward pull on the free head along the head direction, applied every physics step and
	/// multiplied by 5 while giant.
	/// </summary>
	public float apeakForce = 3;
	public int maxHitPointLimit = 3;
	Counter giantCounter;
	public float giantTime = 15;
	Counter boostCounter;
	public float boostTime = 15;

	[HideInInspector]
	public List<Rigidbody2D> chains = new List<Rigidbody2D>();

	//Close chain
	[HideInInspector]
	public Rigidbody2D chainA;
	[HideInInspector]
	public Rigidbody2D chainB;

	Rigidbody2D lockedTrack;

	/// <summary>
	/// Multipliers applied in ClampVelocity. Both apply together, so a max velocity of 10 becomes
	/// 10 × 0.8 × 1.7 = 13.6 while giant and boosting.
	/// </summary>
	public float giantSpeedRatio = 0.8f;
	public float boostSpeedRatio = 1.7f;

	//Touch Direction
	[HideInInspector]
	public Vector2 pressedAxis = Vector2.zero;
	/// <summary>
	/// Head direction captured in OnPressed. PressAxis turns screen-space presses into left or
	/// right relative to this snapshot.
	/// </summary>
	Vector2 pressedDirection = Vector2.zero;
	Vector2 pressedPosition = Vector2.zero;
	Vector2 lastPressedAxis = Vector2.zero;

	[HideInInspector]
	public Vector2 localAxis = Vector2.zero;

	[HideInInspector]
	public bool isInImplusForce;

	StateManager stateManager;
	public float angryTime = 2;

	#region managers
	[HideInInspector]
	public CameraManager cameraMgr;
	[HideInInspector]
	public InputManager inputMgr;
	#endregion
	public GameObject deadParticle;
	public GameObject recoverParticle;
	public GameObject hurtParticle;
	public GameObject tapParticle;

	Vector2 finalForce = Vector2.zero;

    [HideInInspector] public int comboTimes = 0;

	[HideInInspector]public int maxHitPoint = 3;
	/// <summary>
	/// hitPoint is the inspector start value. realHitPoint is the live value: Init clamps it to
	/// between 1 and maxHitPoint, and Load may overwrite it.
	/// </summary>
	public int hitPoint = 1;
	[HideInInspector]
	public int realHitPoint = 1;

	public int maxEnergy = 100;
	public int energy = 60;
	/// <summary>
	/// Seconds per +1 energy. At 1.0, refilling from 0 to a maxEnergy of 100 takes 100 seconds.
	/// </summary>
	public float energyRecoverRate = 1.0f;

	/// <summary>
	/// Base energy cost of a successful stick. Up to highSpeedEnergyCostDiscount is subtracted in
	/// proportion to the speed grade; with defaults the cost is 20 at grade 0 and 15 at the top
	/// grade.
	/// </summary>
	public int consumeEnergyOnToggle = 20;
	public int lowEnergyWarningLine = 10;

	/// <summary>
	/// Default length of the exhaust recovery timer. UnExhaust restores this length after tapping
	/// during exhaust has changed it.
	/// </summary>
	public float exhaustTime = 3f;
	Counter proceedExhaustCounter;
	Counter exhaustRecoverDuration;
	Counter energyRecoverDuration;

	/// <summary>
	/// Length of the window after a missed tap during which UpdateToggle keeps checking whether the
	/// free head can stick.
	/// </summary>
	public float toogleExistTime = 0.3f;
	Counter toggleCheckExistDuration;

	/// <summary>
	/// Number of taps during exhaust after which the recovery timer's length is set to
	/// proceedExhasutTapedPunishTime.
	/// </summary>
	public int proceedExhaustTapRequired = 10;
	public float proceedExhasutTapedPunishTime = 3f;
	public int highSpeedEnergyCostDiscount = 5;
	Counter angryDuration;

	bool isCircled;

	[HideInInspector]public int tapedCnt;
	[HideInInspector]public int hurtCnt;
	[HideInInspector]public int hitWallCnt;
	[HideInInspector]public int attackCnt;
	[HideInInspector]public int missCnt;
	[HideInInspector]public int exhaustCnt;

	/// <summary>
	/// Snapshots taken in Init of values that pickups may change later.
	/// </summary>
	[HideInInspector]
	public float originalEnergyRecoverRate = 1f;
	[HideInInspector]
	public int originalMaxHitpointLimit = 3;
	[HideInInspector]
	public int originalDamage = 3;
	[HideInInspector]
	public int originalMaxEnergy = 3;
	bool giantWarning = false;
	bool boostWarning = false;
	Counter sameDirection = new Counter(0.1f);

	/// <summary>
	/// Warning windows of 3 seconds: the giant or boost warning starts when this much time remains
	/// on the corresponding counter.
	/// </summary>
	Counter giantWarningDuration = new Counter(3);
	Counter boostWarningDuration = new Counter(3);

	/// <summary>
	/// Every Rigidbody2D under the player, cached in Init so ClampVelocity can cap all of them.
	/// </summary>
	Rigidbody2D[] rigidBodys;

	#region sounds

	/// <summary>
	/// Sound names passed to SoundManager.PlaySound. The A and B variants belong to trackA and
	/// trackB respectively.
	/// </summary>
	public string SE_player_tired_A = "Play_Tired_Meo";
	public string SE_player_tired_B = "Play_Tired_Woof";

	public string SE_player_hurt_A;
	public string SE_player_hurt_B;

	public string SE_player_dead_A;
	public string SE_player_dead_B;

	public string SE_player_ground;
	public string SE_player_wall;

	public string SE_player_bigger_A = "Play_Bigger_Meo";
	public string SE_player_bigger_B = "Play_Bigger_Woof";

	public string SE_player_normal_A = "Play_Normal_Meo";
	public string SE_player_normal_B = "Play_Normal_Woof";

	public string SE_player_unstickGround;

	public string SE_player_gainFood;
	public string SE_player_gainPrepered;
	public string SE_player_gainGreat;

	public string SE_player_recover;
	public string SE_player_recoverGreaterThanMax;
	#endregion

	/// <summary>
	/// Speed tables indexed by grade. When ProcedureManager is looped, speedGradeOnMini is used
	/// instead of speedGrade.
	/// </summary>
	public List<SpeedProperty> speedGrade = new List<SpeedProperty>();
	public List<SpeedProperty> speedGradeOnMini = new List<SpeedProperty>();
	[HideInInspector]
	public bool disabled = false;

	[HideInInspector]
	public bool inAngry = false;

	int grade;

	/// <summary>
	/// Finds the child objects, adds the camera and input managers, snapshots the original stats
	/// and builds every Counter from the current inspector values. Start depends on chainObj and
	/// lockedTrack being set here, and later changes to a time field only take effect when its
	/// counter is rebuilt.
	/// </summary>
	public override void Init ()
	{
		base.Init ();

		lockedTrack = trackA;
		chainObj = gameObject.transform.Find("Chain");
		bufferObj = gameObject.transform.Find("Buffer");

		faceA = trackA.transform.Find("Face");
		faceB = trackB.transform.Find("Face");

		rigidBodys  = GetComponentsInChildren<Rigidbody2D>();

		cameraMgr = gameObject.AddComponent<CameraManager>();
		inputMgr = gameObject.AddComponent<InputManager>();

		originalEnergyRecoverRate = energyRecoverRate;
		originalDamage = damage;
		originalMaxHitpointLimit = maxHitPointLimit;
		originalMaxEnergy = maxEnergy;

		maxHitPoint = maxHitPointLimit;
		realForce = force;
		// Clamped to between 1 and maxHitPoint: with hitPoint 5 and a max of 3 the result is 3,
		// and with hitPoint 0 it is 1.
		realHitPoint = Mathf.Max(Mathf.Min(hitPoint, maxHitPoint), 1);
		energyRecoverDuration = new Counter(energyRecoverRate);
		exhaustRecoverDuration = new Counter(exhaustTime);
		toggleCheckExistDuration = new Counter(toogleExistTime);
		angryDuration = new Counter(angryTime);
		// This counter counts taps rather than seconds: Toggle ticks it by 1 per tap during
		// exhaust.
		proceedExhaustCounter = new Counter(proceedExhaustTapRequired);
		giantCounter = new Counter(giantTime);
		boostCounter = new Counter(boostTime);
		giantWarningDuration.Clamp();

		chain = chainObj.GetComponent<Chain>();

		Singleton<GameFrameWork>.GetInstance().SetUp();

		if(deadParticle)
		{
			deadParticle.gameObject.SetActive(false);
		}
		if(recoverParticle)
		{
			recoverParticle.gameObject.SetActive(false);
		}
		if(hurtParticle)
		{
			hurtParticle.gameObject.SetActive(false);
		}
		if(tapParticle)
		{
			tapParticle.gameObject.SetActive(false);
			// Detached from the player so the effect stays where the tap happened instead of
			// following the body.
			tapParticle.transform.parent = null;
		}
		transform.position = new Vector3(transform.position.x,transform.position.y,-6.5f);
	}
	/// <summary>
	/// Call after a pickup changes energyRecoverRate, maxHitPointLimit or damage. Rebuilding the
	/// energy counter restarts its progress, and the new damage is pushed to both heads.
	/// </summary>
	public void OnPropertyChange()
	{
		energyRecoverDuration = new Counter(energyRecoverRate);
		maxHitPoint = maxHitPointLimit;
		GetLockedHeader<Header>().SetDamage(damage);
		GetUnLockedHeader<Header>().SetDamage(damage);
	}

	/// <summary>
	/// Only writes when autosave is on. After death it stores the hp and food recorded by
	/// ProcedureManager instead of the current values, and live hp is stored as at least 1.
	/// </summary>
	public void Save()
	{
		if(MonoSingleton<ProcedureManager>.GetInstance().autoSave)
		{
			Singleton<GameStatus>.GetInstance().hp = isDead?MonoSingleton<ProcedureManager>.GetInstance().GetRecordHp():Mathf.Max(1,realHitPoint);
			Singleton<GameStatus>.GetInstance().maxHp = maxHitPoint;
			Singleton<GameStatus>.GetInstance().score = isDead?MonoSingleton<ProcedureManager>.GetInstance().GetRecordFood():Singleton<ScoreManager>.GetInstance().score;
		}
	}
	/// <summary>
	/// With autosave on, restores hp, max hp and score, raising each hp value to at least 1.
	/// Otherwise it starts fresh at 1 hp, 1 max hp and a score of 0. Start calls this after Init,
	/// so these values replace Init's hit point setup.
	/// </summary>
	public void Load()
	{
		if(MonoSingleton<ProcedureManager>.GetInstance().autoSave)
		{
			realHitPoint = Singleton<GameStatus>.GetInstance().hp;
			maxHitPoint = Singleton<GameStatus>.GetInstance().maxHp;
			
			realHitPoint = Mathf.Max(1,realHitPoint);
			maxHitPoint = Mathf.Max(1,maxHitPoint);

			Singleton<ScoreManager>.GetInstance().score = Singleton<GameStatus>.GetInstance().score;
		}
		else
		{
			realHitPoint = 1;
			maxHitPoint = 1;
			Singleton<ScoreManager>.GetInstance().score = 0;
		}
	}
	/// <summary>
	/// Resets the persisted status to 1 hp, 1 max hp and a score of 0 without touching any live
	/// Player.
	/// </summary>
	public static void Clear()
	{
		Singleton<GameStatus>.GetInstance().hp = 1;
		Singleton<GameStatus>.GetInstance().maxHp = 1;
		Singleton<GameStatus>.GetInstance().score = 0;
	}

	// Use this for initialization
	void Start ()
	{
		Application.targetFrameRate = 60;
        stateManager = gameObject.AddComponent<StateManager>();
		// Chains must be collected before anything indexes them, and ChangeSpeed(0) sets
		// realMaxVelocity before the first physics step.
		SetupChains();
		InitStatus();
		ChangeSpeed(0);
		Load();

		if(Random.Range(0.0f,1.0f)<0.5f)
		{
        	PressAxis(Vector2.left);
		}
		else
		{
        	PressAxis(Vector2.right);
		}
	}
	public Header GetFirstHeader()
	{
		return trackA.GetComponent<Header>();
	}
	public Header GetSecondHeader()
	{
		return trackB.GetComponent<Header>();
	}

	/// <summary>
	/// Vector from the locked head to the free head, not normalized, so its length is the head
	/// distance.
	/// </summary>
	public Vector2 GetHeaderDirection()
	{
		return GetUnLockedHeader<Rigidbody2D>().position - GetLockedHeader<Rigidbody2D>().position;
	}
	public Vector2 GetHeaderCenterPosition()
	{
		return GetLockedHeader<Rigidbody2D>().position + GetHeaderDirection() * 0.5f;
	}

	/// <summary>
	/// Pair with PressAxis: the direction captured here becomes the reference for interpreting the
	/// next press.
	/// </summary>
	public void OnPressed()
	{
		pressedDirection = GetHeaderDirection();
		pressedPosition = GetUnLockedHeader<Rigidbody2D>().position;
	}
	public void OnReleased()
	{
	}

	public void Disable()
	{
		disabled = true;
	}
	public void Enable()
	{
		disabled = false;
	}
	void SetupChains()
	{
		var bodies = chainObj.GetComponentsInChildren<Rigidbody2D>();
		if (bodies != null) 
		{
			foreach(var b in bodies)
			{
				chains.Add(b);
			}

			chainA = chains[0];
			chainB = chains[chains.Count - 1];
		}
	}

	/// <summary>
	/// Index 0 maps to chains[0] when trackA is locked and to the last link when trackB is locked.
	/// For example, with 5 links and trackB locked, index 1 maps to chains[3].
	/// </summary>
	public Rigidbody2D GetChainFromUnlock(int index)
	{
		if(lockedTrack == trackB)
		{
			index = chains.Count - 1 - index;
		}

		return chains[index];
	}

	public float GetHeaderDistance()
	{
		return Vector3.Distance(trackA.transform.position,trackB.transform.position);
	}
	/// <summary>
	/// Keeps the current z, releases and recenters the camera, and re-enables tap input.
	/// </summary>
	public void SpawnAt(Vector2 position)
	{
		transform.position = new Vector3(position.x,position.y,transform.position.z);
		MonoSingleton<CameraManager>.GetInstance().Release();
		MonoSingleton<CameraManager>.GetInstance().UpdateCenter();

		Enable();
		Debug.Log("Player Spawn At " + position);
	}
	
	/// <summary>
	/// At full hp the pickup gives 50 score instead of healing. Otherwise hp rises but is capped:
	/// with hp 2, a max of 3 and cnt 5, the result is 3.
	/// </summary>
	public void Recover(int cnt,GameObject from)
	{
		if(realHitPoint == maxHitPoint)
		{
			Singleton<ScoreManager>.GetInstance().AddScore(50,from.transform.position);
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_recoverGreaterThanMax,false,gameObject);
    	}
		else
		{
			realHitPoint+=cnt;
			realHitPoint = Mathf.Min(realHitPoint,maxHitPoint);

			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_recover,false,gameObject);
			if(recoverParticle)
			{
				recoverParticle.gameObject.SetActive(true);
				recoverParticle.gameObject.transform.position = GetUnLockedHeader<Header>().transform.position + Vector3.up;
				// Parented to the free head so the effect follows it, placed one unit above it.
				recoverParticle.gameObject.transform.parent = GetUnLockedHeader<Header>().transform;
				PlayParticle(recoverParticle);
			}
		}
	}

	/// <summary>
	/// Passes a zero direction, so the queued impulse is zero and the hurt particle appears at the
	/// head's center.
	/// </summary>
	public void Hurt(int damage, Header header, GameObject from)
	{
        if(isDead)
        {
            return;
        }
		Hurt(damage,header,Vector3.zero,from);
	}

	/// <summary>
	/// A time of zero or less falls back to angryTime. The counter is rebuilt and reset, and
	/// UpdateState calls UnAngry when it expires.
	/// </summary>
	public void Angry(float time = -1)
	{
		if(time <= 0)
		{
			angryDuration = new Counter(angryTime);
		}
		else
		{
			angryDuration = new Counter(time);
		}
		angryDuration.Reset();
		
        inAngry = true;
        GetLockedHeader<Header>().Invisible();
        GetUnLockedHeader<Header>().Invisible();
	}
	public void UnAngry()
	{

        inAngry = false;
		// Ride and giant keep their own invisibility, so heads stay invisible while inHitDead is
		// set.
		if(!IsInHitDead())
		{
        	GetLockedHeader<Header>().UnInvisible();
        	GetUnLockedHeader<Header>().UnInvisible();
		}
	}

	/// <summary>
	/// Stopping before playing restarts systems that are already running. Inactive children are
	/// included.
	/// </summary>
	void PlayParticle(GameObject particle)
	{
		var systems = particle.GetComponentsInChildren<ParticleSystem>(true);
		if(systems != null)
		{
			for (int i = 0; i < systems.Length; i++) 
			{
				systems[i].Stop(true);
				systems[i].Play(true);
			}
		}
	}
	void PlayHurtParticle(Header header, Vector3 direction)
	{
		if(hurtParticle)
		{
			hurtParticle.gameObject.SetActive(true);
			Vector3 p = new Vector3(header.transform.position.x,header.transform.position.y,hurtParticle.transform.position.z);
			// Shifts the effect back by the head radius, against the hit direction, and keeps the
			// particle's own z.
			p -= direction.normalized * header.radius;
			hurtParticle.transform.position = p;
			PlayParticle(hurtParticle);
		}

		if(MonoSingleton<Player>.GetInstance().trackA == header.GetComponent<Rigidbody2D>())
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_hurt_A,header.gameObject);
		}
		else
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_hurt_B,header.gameObject);
		}
	}

	/// <summary>
	/// Returns true only when hit points were actually lost. Checks run in this order: already
	/// dead, angry without boost (invulnerable), ride or giant, and zero damage.
	/// </summary>
	public bool Hurt(int damage, Header header, Vector3 direction, GameObject from)
	{
		if(isDead)
		{
			return false;
		}

		if(!inBoost && inAngry)
		{
			return false;
		}
		if(inHitDead)
		{
			return false;
		}
		if(damage == 0)
		{
			return false;
		}
		Debug.Log("Hurt From "+from.gameObject.name);

		// Boost absorbs the hit: it ends the boost and gives 1 second of angry invulnerability,
		// with no hp loss and no speed reset.
		if(inBoost)
		{
			UnBoost();
			UnAngry();
			Angry(1);
			PlayHurtParticle(header,direction);
			return false;
		}

		if(!MonoSingleton<ProcedureManager>.GetInstance().looped && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment())
		{
				Singleton<LoginManager>.GetInstance().RecordEvent("player_hurt",
					"Type","hurt",
					"Part",MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq);
		}

		// Any real hit drops back to speed grade 0 and clears the combo.
		ChangeSpeed(0);
		comboTimes = 0;

		if(Singleton<GameStatus>.GetInstance().muteVibration == 0)
		{
			Handheld.Vibrate();
		}

		realHitPoint-=damage;

		Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.PlayerHurt));

        hurtCnt++;
		PlayHurtParticle(header,direction);

		// If exhausted, energy is refilled to max; the brake is released in either case.
		UnExhaust();

        header.Hurt();

        // Queued impulse of magnitude 10, applied to the free head in the next FixedUpdate.
        ApplyImplusForce(direction.normalized * 10);

		if(realHitPoint <= 0)
		{
			// Set immediately so later hits and taps are ignored during the 1-second delay before
			// _Dead runs.
			isDead = true;

			MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Death");

			if(MonoSingleton<ProcedureManager>.GetInstance().autoSave)
			{
				MonoSingleton<ProcedureManager>.GetInstance().ToCamp();

				//Resume food property without percent
				Singleton<ScoreManager>.GetInstance().score = MonoSingleton<ProcedureManager>.GetInstance().GetRecordFood();
			}
			else
			{
				var cavePrefab = Resources.Load("Prefabs/Entity/Cave") as GameObject;
				if(cavePrefab && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment())
				{
					GameObject cave = Instantiate(cavePrefab);
					cave.transform.parent = MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().transform;
					cave.transform.position = GetHeaderCenterPosition();
					// The cave spawns at the heads' midpoint, parented to the current segment,
					// with z forced to -5.
					cave.transform.position = new Vector3(cave.transform.position.x,cave.transform.position.y,-5);
				}

				Singleton<LoginManager>.GetInstance().SaveDLCScore((int)MonoSingleton<MiniGameManager>.GetInstance().distance,0,0,0,0,0,0);
			}
			StartCoroutine(_Dead(header));
		}
		else
		{
			// Survived: grants angryTime seconds of invisibility and hit immunity.
			Angry();
		}
        return true;
	}
	/// <summary>
	/// After a 1-second wait, attaches the death particle to the head that was hit, brakes and
	/// stops the free head, logs the event for the current mode, and dispatches PlayerDied and then
	/// either GameOver or DLC_GameOver depending on looped.
	/// </summary>
	IEnumerator _Dead(Header header)
	{
		yield return new WaitForSeconds(1);

		deadParticle.gameObject.SetActive(true);
		deadParticle.gameObject.transform.position = header.transform.position;
		deadParticle.gameObject.transform.parent = header.transform;
		isDead = true;
		brake = true;

		GetUnLockedHeader<Header>().Dead();

		GetUnLockedHeader<Rigidbody2D>().velocity = Vector2.zero;

		if(!MonoSingleton<ProcedureManager>.GetInstance().looped && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment())
		{
			Singleton<LoginManager>.GetInstance().RecordEvent("player_died",
			         "Type","die",
			         "Part",MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq);
		}

		if(MonoSingleton<ProcedureManager>.GetInstance().looped && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment())
		{
			Singleton<LoginManager>.GetInstance().RecordEvent("player_dlc_died",
			         "Type","die",
			         "Part",MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq);
		}

		Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.PlayerDied));
		if(!MonoSingleton<ProcedureManager>.GetInstance().looped)
		{
			Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.GameOver));
		}
		else
		{
			Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.DLC_GameOver));
		}
	}

    /// <summary>
    /// Compares game objects: trackA's object maps to trackB, and any other object maps to trackA.
    /// </summary>
    public T GetAnotherHeader<T>(T header) where T : UnityEngine.Component
    {
        if (header.gameObject == trackA.gameObject)
        {
            return trackB.gameObject.GetComponent<T>();
        }
        else
        {
            return trackA.gameObject.GetComponent<T>();
        }
    }
    public T GetLockedHeader<T>() where T : UnityEngine.Component
    {
        return lockedTrack.gameObject.GetComponent<T>();
    }
    public T GetUnLockedHeader<T>() where T : UnityEngine.Component
    {
		// Looks up T on the locked head first, so T must exist on both heads.
		return GetAnotherHeader(lockedTrack.gameObject.GetComponent<T>());
    }

	/// <summary>
	/// Reverses the free head's velocity and the head-relative direction. Combo and speed grade
	/// reset unless riding or giant.
	/// </summary>
	public void FlipDirection()
	{
		FlipSpeed(GetUnLockedHeader<Rigidbody2D>().velocity);
		localAxis *= -1;
		if(!inHitDead)
		{
			ChangeSpeed(0);
			comboTimes = 0;
		}
	}

    /// <summary>
    /// An out-of-range grade is ignored and keeps the previous grade. For example, with 4 entries,
    /// grades 4 and -1 do nothing. Only the free head emits the high-speed effect.
    /// </summary>
    void ChangeSpeed(int g)
    {
		var speedGrade = MonoSingleton<ProcedureManager>.GetInstance().looped?this.speedGradeOnMini:this.speedGrade;
		if(g < 0 || g>= speedGrade.Count)
		{
			return;
		}

		grade = g;
		var property = speedGrade[grade];
		realMaxVelocity = property.speed;	

		GetUnLockedHeader<Header>().HighSpeed((int)property.emit);
		GetLockedHeader<Header>().HighSpeed(0);
		
		if(!inHitDead)
		{
			GetUnLockedHeader<Header>().MoveAnimSpeed(property.animSpeed);
			GetLockedHeader<Header>().MoveAnimSpeed(1);
		}
		else
		{
			GetUnLockedHeader<Header>().MoveAnimSpeed(0.7f);
			GetLockedHeader<Header>().MoveAnimSpeed(0.7f);
		}

		var lineRender = GetComponent<PlayerLineRender>();
		lineRender.width = property.capWith;
        lineRender.SetCenterWidth(property.centerWith);
    }
	bool isRide;
	bool inHitDead;
	/// <summary>
	/// Shares inHitDead with giant, which makes the player immune to Hurt, fixes animation speed
	/// and widens chain stretch in UpdateBody.
	/// </summary>
	public void Ride()
	{
		inHitDead = true;
		GetLockedHeader<Header>().Invisible();
		GetUnLockedHeader<Header>().Invisible();
		isRide = true;

		Skate(true);
	}
	public void UnRide()
	{
		inHitDead = false;
		// Heads stay invisible while a boost's angry state is running.
		if(!inBoost)
		{
			GetLockedHeader<Header>().UnInvisible();
			GetUnLockedHeader<Header>().UnInvisible();
		}
		isRide = false;

		Skate(false);
	}
	bool inSkate;
	public void Skate(bool flag)
	{
		inSkate = flag;
	}
	public bool IsInSkate()
	{
		return inSkate;
	}
	public bool IsInHitDead()
	{
		return inHitDead;
	}

	bool isGiant;
	public bool IsInGiant()
	{
		return isGiant;
	}
    public void Giant()
    {
		giantCounter.Reset();
        DoGiant();
		
		Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.InvicibleFatty,gameObject);
    }


	bool inBoost = false;
	/// <summary>
	/// Refused while skating. Refills energy, and Angry(boostTime) keeps the heads invisible for
	/// the whole boost.
	/// </summary>
	public void Boost()
	{
		if(inSkate)
		{
			return;
		}

		inBoost = true;
		boostWarning = false;

		energy = maxEnergy;
		boostCounter.Reset();

		boostWarningDuration.Reset();
		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_recover,false,trackA.gameObject);

		Angry(boostTime);
	}
	public void UnBoost()
	{
		inBoost = false;
	}
	public bool IsInBoost()
	{
		return inBoost;
	}

	/// <summary>
	/// Sets localScale on every descendant except the given root.
	/// </summary>
	void ChangeEffectSize(Transform effect, float size)
	{
		var children = effect.GetComponentsInChildren<Transform>(true);
		if(children != null)
		{
			for (int i = 0; i < children.Length; i++) 
			{
				if(children[i].transform != effect)
				{
					children[i].transform.localScale = Vector3.one * size;
				}
			}
		}
	}
	/// <summary>
	/// Only waits 0.2 seconds per count: a count of 3 gives 0.6 seconds.
	/// </summary>
	IEnumerator _Extend(int cnt)
	{
		int count = cnt;
		while(count>0)
		{
			count--;
			yield return new WaitForSeconds(0.2f);
		}
	}
	IEnumerator _Shrink(int cnt)
	{
		int count = cnt;
		while(count>0)
		{
			count--;
			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// Scales everything by 2.3: head colliders to radius 1.15, sensor and range damage radius to
	/// 1.5 × 2.3 × 0.5 = 1.725, and effects to 1.61. Damage becomes 100 times the base. The speed
	/// grade jumps to the highest, and the sound plays for the free head.
	/// </summary>
	void DoGiant()
	{
		inHitDead = true;
        isGiant = true;
		
		float scale = 2.3f;
		faceA.transform.localScale = new Vector3(scale,scale,1);
		faceB.transform.localScale = new Vector3(scale,scale,1);

		trackA.transform.Find("Hook").transform.localScale = new Vector3(scale,scale,1);
		trackB.transform.Find("Hook").transform.localScale = new Vector3(scale,scale,1);
		
		iTween.PunchScale(trackA.gameObject,new Vector3(0.2f,0.2f,1),0.5f);
		iTween.PunchScale(trackB.gameObject,new Vector3(0.2f,0.2f,1),0.5f);

        ChangeSpeed(GetHighestSpeedGrade());
        
        GetLockedHeader<Header>().SetDamage(damage * 100);
        GetUnLockedHeader<Header>().SetDamage(damage * 100);
        GetLockedHeader<Header>().rangeDamage.startRadius = GetLockedHeader<Header>().rangeDamage.endRadius = 1.5f * scale * 0.5f;
        GetUnLockedHeader<Header>().rangeDamage.startRadius = GetUnLockedHeader<Header>().rangeDamage.endRadius = 1.5f * scale * 0.5f;

		ChangeEffectSize(GetLockedHeader<Header>().walkParticle.transform,scale * 0.7f);
		ChangeEffectSize(GetLockedHeader<Header>().attackParticle.transform,scale * 0.7f);
		
		ChangeEffectSize(GetUnLockedHeader<Header>().walkParticle.transform,scale * 0.7f);
		ChangeEffectSize(GetUnLockedHeader<Header>().attackParticle.transform,scale * 0.7f);
        
        GetLockedHeader<Header>().sensor.GetComponent<CircleCollider2D>().radius = 1.5f * scale * 0.5f;
        GetUnLockedHeader<Header>().sensor.GetComponent<CircleCollider2D>().radius = 1.5f * scale * 0.5f;
		
        GetLockedHeader<Header>().Invisible();
        GetUnLockedHeader<Header>().Invisible();
        
		GetLockedHeader<Header>().angryEffect.transform.localScale = new Vector3(2,2,1);
		GetUnLockedHeader<Header>().angryEffect.transform.localScale = new Vector3(2,2,1);
		GetLockedHeader<Header>().angryFadeEffect.transform.localScale = new Vector3(2,2,1);
		GetUnLockedHeader<Header>().angryFadeEffect.transform.localScale = new Vector3(2,2,1);
		
		giantWarningDuration.Reset();
		
		var lineRender = GetComponent<PlayerLineRender>();
		lineRender.width = 2;

		trackA.GetComponent<CircleCollider2D>().radius = scale * 0.5f;
		trackB.GetComponent<CircleCollider2D>().radius = scale * 0.5f;

		if(trackA!=lockedTrack)
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_bigger_A,false,trackA.gameObject);
		}
		else
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_bigger_B,false,trackB.gameObject);
		}
	}
    /// <summary>
    /// Restores the base sizes: colliders 0.5, sensor and range radius 1.5, line width 1 and base
    /// damage. The speed grade stays at the highest rather than returning to 0.
    /// </summary>
    void DoUnGiant()
    {
		inHitDead = false;
        isGiant = false;

		faceA.transform.localScale = Vector3.one;
		faceB.transform.localScale = Vector3.one;

		trackA.transform.Find("Hook").transform.localScale = Vector3.one;
		trackB.transform.Find("Hook").transform.localScale = Vector3.one;
		
		iTween.PunchScale(trackA.gameObject,new Vector3(0.2f,0.2f,1),0.5f);
		iTween.PunchScale(trackB.gameObject,new Vector3(0.2f,0.2f,1),0.5f);
		
		var lineRender = GetComponent<PlayerLineRender>();
		lineRender.width = 1;
        ChangeSpeed(GetHighestSpeedGrade());
		trackA.GetComponent<CircleCollider2D>().radius = 0.5f;
		trackB.GetComponent<CircleCollider2D>().radius = 0.5f;

        GetLockedHeader<Header>().rangeDamage.startRadius = GetLockedHeader<Header>().rangeDamage.endRadius = 1.5f;
        GetUnLockedHeader<Header>().rangeDamage.startRadius = GetUnLockedHeader<Header>().rangeDamage.endRadius = 1.5f;

		ChangeEffectSize(GetLockedHeader<Header>().walkParticle.transform,1);
		ChangeEffectSize(GetLockedHeader<Header>().attackParticle.transform,1);
		
		ChangeEffectSize(GetUnLockedHeader<Header>().walkParticle.transform,1);
		ChangeEffectSize(GetUnLockedHeader<Header>().attackParticle.transform,1);
        
        GetLockedHeader<Header>().sensor.GetComponent<CircleCollider2D>().radius = 1.5f;
        GetUnLockedHeader<Header>().sensor.GetComponent<CircleCollider2D>().radius = 1.5f;

        GetLockedHeader<Header>().SetDamage(damage);
        GetUnLockedHeader<Header>().SetDamage(damage);
        
        GetLockedHeader<Header>().UnInvisible();
        GetUnLockedHeader<Header>().UnInvisible();
		
		GetLockedHeader<Header>().angryEffect.transform.localScale = Vector3.one;
		GetUnLockedHeader<Header>().angryEffect.transform.localScale = Vector3.one;
		GetLockedHeader<Header>().angryFadeEffect.transform.localScale = Vector3.one;
		GetUnLockedHeader<Header>().angryFadeEffect.transform.localScale = Vector3.one;
	
		if(trackA!=lockedTrack)
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_normal_A,false,trackA.gameObject);
		}
		else
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_normal_B,false,trackB.gameObject);
		}

		giantWarning = false;
		giantWarningDuration.Reset();
	}

	/// <summary>
	/// Applies the same frequency and damping to every SpringJoint2D under the chain object.
	/// </summary>
	public void ChangeSpringFrequency(float frequency,float damp)
	{
		var springs = chain.GetComponentsInChildren<SpringJoint2D>();
		if(springs != null) 
		{
			for(int i = 0; i < springs.Length; i++)
			{
				springs[i].frequency = frequency;
				springs[i].dampingRatio = damp;
			}
		}
	}
	/// <summary>
	/// Maps grade to a value from 0 to 1. For example, grade 2 of 5 entries gives 2 / 4 = 0.5. A
	/// list with one entry or none gives 1.
	/// </summary>
	public float GetHighSpeedPercent()
	{
		if(MonoSingleton<ProcedureManager>.GetInstance().looped)
		{
			if(speedGradeOnMini.Count <=1)
			{
				return 1;
			}
			return (float)grade/(float)(speedGradeOnMini.Count -1);
		}
		if(speedGrade.Count<=1)
		{
			return 1;
		}
		return (float)grade/(float)(speedGrade.Count -1);
	}
	/// <summary>
	/// Returns -1 for an empty list, which ChangeSpeed then ignores.
	/// </summary>
	public int GetHighestSpeedGrade()
	{
		if(MonoSingleton<ProcedureManager>.GetInstance().looped)
		{
			return speedGradeOnMini.Count -1;
		}
		return speedGrade.Count -1;
	}
	void FlipSpeed(Vector2 velocity)
	{
        GetUnLockedHeader<Rigidbody2D>().velocity = velocity * -1;
	}

	void OnDestroy()
	{
		MonoSingleton<TimeManager>.GetInstance().Normal();
	}

	void DestroyJoints(Joint2D[] joints)
	{
		if(joints != null)
		{
			for(int i = 0; i< joints.Length;i++)
			{
				Destroy(joints[i]);
			}
		}
	}
	/// <summary>
	/// Removes every hinge and spring on both heads, including a Sticky spring, then hinges the new
	/// locked head to its header's top interactive body. When the locked head actually changes, the
	/// new free head gets the old free head's velocity reversed.
	/// </summary>
	public void Lock(Rigidbody2D lockBody)
	{
		DestroyJoints(trackA.GetComponents<HingeJoint2D>());

		DestroyJoints(trackB.GetComponents<HingeJoint2D>());

		DestroyJoints(trackA.GetComponents<SpringJoint2D>());

		DestroyJoints(trackB.GetComponents<SpringJoint2D>());
		
		bool isFlip = lockedTrack != lockBody;
		// Read before lockedTrack changes, so this is the velocity of the head that was free.
		Vector2 vel = GetUnLockedHeader<Rigidbody2D>().velocity;

		lockedTrack = lockBody;

		HingeJoint2D joint = lockedTrack.gameObject.AddComponent<HingeJoint2D>();
		
		joint.connectedBody = GetLockedHeader<Header>().GetTopInteractiveBody();
		if(isFlip)
		{
			GetLockedHeader<Header>().Lock(true);
			GetAnotherHeader(GetLockedHeader<Header>()).Lock(false);
			FlipSpeed(vel);
		}
	}
    /// <summary>
    /// Each link's target distance goes from chainDistance toward maxChainDistance with the combo.
    /// With chainDistance 1, a max of 2 and combo 2 of maxCombo 5, the result is 1 + 1 × 0.4 = 1.4.
    /// Ride or giant uses 1.5, which stretches past the max, and ride overrides that with 1. Joints
    /// attached to the heads are left alone.
    /// </summary>
    void UpdateBody()
    {
		var scale = (float)Mathf.Min(comboTimes,maxCombo)/maxCombo;
		if(IsInHitDead())
		{
			scale = 1.5f;
		}
		if(isRide)
		{
			scale = 1;
		}

		DistanceJoint2D[] joints;
		var chainCount = chains.Count;
		int len;
		DistanceJoint2D joint;
		for(int i = 0; i < chainCount; i++)
		{
			joints = chains[i].GetComponents<DistanceJoint2D>();
			if(joints != null)
			{
				len = joints.Length;
				for (int j = 0; j < len; j++) 
				{
					joint = joints[j];
					if(joint.connectedBody != trackA && joint.connectedBody != trackB)
					{
	
						joint.distance = (chain.maxChainDistance - chain.chainDistance) * scale + chain.chainDistance;
					}
				}
			}
		}
    }
    void InitStatus()
    {
		trackA.GetComponent<Header>().body = this;
        trackB.GetComponent<Header>().body = this;
	}
	/// <summary>
	/// Pressing the same direction again increments the combo; a different one resets it to 0. The
	/// grade is the combo capped at the highest grade: after a reset, four more same presses with 4
	/// grades give grades 1, 2, 3 and 3.
	/// </summary>
	public void PressLocalAxis(Vector2 axis)
	{
        if (axis == localAxis)
		{
			comboTimes++;
		}
		else
		{
			comboTimes = 0;
		}

		var g = Mathf.Min(comboTimes,GetHighestSpeedGrade());
		ChangeSpeed(g);
		localAxis = axis;
	}
	public void PressAxis(Vector2 axis)
	{
		if(isDead)
		{
			return;
		}
		if(isExhaust)
		{
			return;
		}

		pressedPosition = Vector2.zero;
		lastPressedAxis = pressedAxis;
		pressedAxis = axis;

		Vector2 local = Vector2.zero;
		// The perpendicular of the press-time head direction. For a direction of (1,0) it is
		// (0,-1), so a press pointing down (0,-1) is less than 90 degrees away and maps to left.
		// Exactly 90 degrees maps to right.
		local = Vector3.Cross(pressedDirection.normalized, new Vector3(0.0f,0.0f,1.0f));
		if(Mathf.Acos(Vector2.Dot(local.normalized,pressedAxis)) * Mathf.Rad2Deg<90)
		{
			local = Vector2.left;
		}
		else
		{
			local = Vector2.right;
		}
		PressLocalAxis(local);
	}

	/// <summary>
	/// Impulses add up until the next physics step, so two calls of (5,0) in one frame apply (10,0)
	/// once.
	/// </summary>
	public void ApplyImplusForce(Vector2 f)
	{
		isInImplusForce = true;
		finalForce+=f;
	}
	void FixedUpdate()
	{
		if(!brake)
		{
			// Cross(z, direction) rotates the head direction 90 degrees counterclockwise; for
			// example (1,0) becomes (0,1). A left localAxis negates it.
			forceAxis = Vector3.Cross(new Vector3(0.0f,0.0f,1.0f),GetHeaderDirection().normalized);
			if(localAxis.x < 0)
			{
				forceAxis *= -1;
			}
			GetAnotherHeader(lockedTrack).AddForce(forceAxis * realForce);
		}

		if(isInImplusForce)
		{
			// The impulse goes to whichever head is not locked.
			if(lockedTrack == trackB)
			{
				trackA.AddForce(finalForce,ForceMode2D.Impulse);
			}
			if(lockedTrack == trackA)
			{
				trackB.AddForce(finalForce,ForceMode2D.Impulse);
			}
			finalForce = Vector2.zero;
			isInImplusForce = false;
		}

		float scale = isGiant?5:1;
		GetUnLockedHeader<Rigidbody2D>().AddForce(GetHeaderDirection().normalized * apeakForce * scale);

		UpdateBody();
		ClampVelocity();
	}
    /// <summary>
    /// Caps each dynamic body's speed at realMaxVelocity times the giant and boost ratios.
    /// Kinematic and static bodies are skipped. While braking, speed is also cut by 12% per step,
    /// so after 10 steps about 0.28 of it remains.
    /// </summary>
    public void ClampVelocity()
    {
        if (rigidBodys == null)
        {
            return;
        }
            
		float scale = isGiant?giantSpeedRatio:1;
		scale *= IsInBoost()?boostSpeedRatio:1;
		int len = rigidBodys.Length;
		Rigidbody2D rigidBody = null;
		for(int i = 0; i < len; i++) 
		{
			rigidBody = rigidBodys[i];
			if(rigidBody.bodyType == RigidbodyType2D.Dynamic)
			{
				if(rigidBody.velocity.magnitude > realMaxVelocity * scale)
				{
					rigidBody.velocity = rigidBody.velocity.normalized * realMaxVelocity * scale;
				}
				if(brake)
				{
					rigidBody.velocity *=0.88f;
				}
			}
		}
    }

	/// <summary>
	/// Does nothing with 3 or fewer links. Removes the second link from the end chosen by the
	/// locked head and reconnects the end link to the next one. For example, with links c0 to c4
	/// and trackA locked, c3 is removed and c2's joints are pointed at c4.
	/// </summary>
	public void Shrink()
	{
		if(chains.Count > 3)
		{
			GameObject tail = null;
			GameObject removed = null;
			GameObject next = null;
			if(lockedTrack == trackA)
			{
				removed = chains[chains.Count - 2].gameObject;
				next = chains[chains.Count - 3].gameObject;
				tail = chains[chains.Count - 1].gameObject;
			}
			else
			{
				removed = chains[1].gameObject;
				next = chains[2].gameObject;
				tail = chains[0].gameObject;
			}

			chains.Remove(removed.GetComponent<Rigidbody2D>());
			Destroy(removed);

			if(lockedTrack == trackB)
			{
				var joints = tail.GetComponentsInChildren<Joint2D>();
				for(int i = 0; i < joints.Length; i++)
				{
					// Joints attached to trackA are kept so the end link stays attached to that
					// head.
					if(joints[i].connectedBody != trackA)
					{
						joints[i].connectedBody = next.GetComponent<Rigidbody2D>();
					}
				}
			}
			else
			{
				var joints = next.GetComponentsInChildren<Joint2D>();
				for(int i = 0; i < joints.Length; i++)
				{
					joints[i].connectedBody = tail.GetComponent<Rigidbody2D>();
				}
			}
		}
	}

	/// <summary>
	/// Clones the second link from the chosen end and inserts it beside the end link. The clone is
	/// placed one chainDistance and the end link two chainDistances past the source, along the
	/// direction from source to end, and the joints are rewired source→clone→end. For example, with
	/// c0 to c4 and trackA locked, the clone of c3 becomes index 4 and c4 moves to index 5.
	/// </summary>
	public void Extend()
	{
		GameObject tail = null;
		GameObject source = null;
		GameObject created = null;
		if(lockedTrack == trackA)
		{
			source = chains[chains.Count - 2].gameObject;
			created = Instantiate(source);
			tail = chains[chains.Count - 1].gameObject;
			chains.Insert(chains.Count - 1, created.GetComponent<Rigidbody2D>());
			created.transform.parent = tail.transform.parent;
			created.transform.SetSiblingIndex(chains.Count - 2);
		}
		else
		{
			source = chains[1].gameObject;
			created = Instantiate(source);
			tail = chains[0].gameObject;
			chains.Insert(1, created.GetComponent<Rigidbody2D>());
			created.transform.parent = tail.transform.parent;
			created.transform.SetSiblingIndex(1);
		}

		Vector3 dir = (tail.transform.localPosition - source.transform.localPosition).normalized;
		created.transform.localPosition = source.transform.localPosition + dir * chain.chainDistance;
		tail.transform.localPosition = source.transform.localPosition + dir * chain.chainDistance * 2;

		if(lockedTrack == trackA)
		{
			var joints = source.GetComponentsInChildren<Joint2D>();
			for(int i = 0; i < joints.Length; i++)
			{
				joints[i].connectedBody = created.GetComponent<Rigidbody2D>();
			}
			joints = created.GetComponentsInChildren<Joint2D>();
			for(int i = 0; i < joints.Length; i++)
			{
				joints[i].connectedBody = tail.GetComponent<Rigidbody2D>();
			}
		}
		else
		{
			var joints = tail.GetComponentsInChildren<Joint2D>();
			for(int i = 0; i < joints.Length; i++)
			{
				if(joints[i].connectedBody != trackA)
				{
					joints[i].connectedBody = created.GetComponent<Rigidbody2D>();
				}
			}
			joints = created.GetComponentsInChildren<Joint2D>();
			for(int i = 0; i < joints.Length; i++)
			{
				joints[i].connectedBody = source.GetComponent<Rigidbody2D>();
			}
		}
	}

	/// <summary>
	/// Runs only after a missed tap. The free head sticks as soon as it can within
	/// toggleCheckExistDuration; if the window runs out first, it counts as a miss.
	/// </summary>
	void UpdateToggle()
	{
		if(disabled)
		{
			return;
		}
		if(needCheckToggle)
		{
            toggleCheckExistDuration.Tick(Time.deltaTime);
            if(CanToggle())
			{
                DoCanToggle();
				needCheckToggle = false;
			}
            if(toggleCheckExistDuration.IsExpired())
			{
                DoCanNotToggle();
				needCheckToggle = false;
			}
		}
	}

	bool needCheckToggle = false;
	/// <summary>
	/// When not exhausted, energy gains 1 per energyRecoverRate seconds up to maxEnergy. The head
	/// turns tired at or below lowEnergyWarningLine and only recovers once energy rises above it.
	/// During exhaust, the brake is held each frame until the recovery timer expires.
	/// </summary>
	void UpdateEnergy()
	{
		if(!isExhaust)
		{
            energyRecoverDuration.Tick(Time.deltaTime);
			if(energyRecoverDuration.IsExpired())
			{
                energyRecoverDuration.Reset();
				energy+=1;
				energy = Mathf.Min(energy,maxEnergy);

				if(energy > lowEnergyWarningLine)
				{
        			GetUnLockedHeader<Header>().UnTired();
				}
			}

			if(energy <= lowEnergyWarningLine)
			{
        		GetUnLockedHeader<Header>().Tired();
			}
		}
		else
		{
        	GetUnLockedHeader<Header>().Exhaust();
			brake = true;
			exhaustRecoverDuration.Tick(Time.deltaTime);
			if(exhaustRecoverDuration.IsExpired())
			{
				UnExhaust();
				if(trackA!=lockedTrack)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_normal_A,false,trackA.gameObject);
				}
				else
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_normal_B,false,trackB.gameObject);
				}
			}
		}
	}
	public float GetExhaustPercent()
	{
		return exhaustRecoverDuration.Percent();
	}

	/// <summary>
	/// Empties energy and restarts both the recovery timer and the tap counter. The tired sound
	/// plays on the locked head.
	/// </summary>
	public void Exhaust()
	{
        isExhaust = true;
        energy = 0;
        exhaustRecoverDuration.Reset();
        proceedExhaustCounter.Reset();
        exhaustCnt++;

		if(trackA!=lockedTrack)
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_tired_B,false,trackB.gameObject);
		}
		else
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_tired_A,false,trackA.gameObject);
		}
		Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.PlayerExhaust));
	}

	/// <summary>
	/// The brake is released even when not exhausted. Restoring the timer's length undoes the
	/// shorter punish time set by tapping during exhaust.
	/// </summary>
	public void UnExhaust()
	{
		if(isExhaust)
		{
			isExhaust = false;
			energy = maxEnergy;
			exhaustRecoverDuration.Reset();
        	exhaustRecoverDuration.length = exhaustTime;
			
			GetUnLockedHeader<Header>().UnExhaust();

			Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.PlayerNotTired));
		}

		brake = false;
	}

	/// <summary>
	/// Free during boost. At half speed with the defaults, the discount is (int)(5 × 0.5) = 2, so
	/// 18 energy is spent.
	/// </summary>
	void ConsumeEnergy()
	{
		if(IsInBoost())
		{
			return;
		}
		var highSpeedDiscount = (int)(highSpeedEnergyCostDiscount * GetHighSpeedPercent());
		energy -= consumeEnergyOnToggle - highSpeedDiscount;
	}

	bool CanToggle()
	{
        return GetUnLockedHeader<Header>().CanStick();
	}
	/// <summary>
	/// Uses the same cost as ConsumeEnergy: with 18 energy, a cost of 15 at top grade is
	/// affordable, but a cost of 20 at grade 0 is not.
	/// </summary>
	bool CanAffordToggle()
	{
		var highSpeedDiscount = (int)(highSpeedEnergyCostDiscount * GetHighSpeedPercent());
		return energy - (consumeEnergyOnToggle - highSpeedDiscount) >=0;
	}

	/// <summary>
	/// Energy is only charged outside looped mode. Running short exhausts the player, but the stick
	/// and the swap still happen. Lock must run after Stick and UnStick so the new locked head is
	/// the one that just stuck.
	/// </summary>
	void DoCanToggle()
	{
        tapedCnt++;

        GetUnLockedHeader<Header>().Stick();
        GetLockedHeader<Header>().UnStick();
			
		if(!MonoSingleton<ProcedureManager>.GetInstance().looped)
		{
			if(!CanAffordToggle())
			{
				Exhaust();
			}
			else
			{
            	ConsumeEnergy();
			}
		}

		Lock(lockedTrack == trackA ?trackB:trackA);

		if(isGiant)
		{
			MonoSingleton<CameraManager>.GetInstance().Punch(1);
		}
		if(inAngry)
		{
        	GetUnLockedHeader<Header>().Angry();
		}
	}
	/// <summary>
	/// Marks the miss with a sound, an unhappy face and a Ban effect parented half a unit above the
	/// free head.
	/// </summary>
	void DoCanNotToggle()
	{
		missCnt++;

		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_player_unstickGround,GetUnLockedHeader<Header>().gameObject);
        GetUnLockedHeader<Header>().UnHappy();

		GameObject ban = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Ban") as GameObject);
		ban.transform.parent = GetUnLockedHeader<Header>().transform;
		ban.transform.position = GetUnLockedHeader<Header>().transform.position + Vector3.up * 0.5f;
	}
	/// <summary>
	/// The tap particle appears at the pointer's world position even when input is disabled or the
	/// player is dead. During exhaust, taps only count toward proceedExhaustTapRequired. Otherwise
	/// the free head sticks, or a retry window opens, and touching a sticker under a DamageArea
	/// costs 1 hp.
	/// </summary>
	public void Toggle()
	{
		if(tapParticle)
		{
			Vector3 v = MonoSingleton<CameraManager>.GetInstance().mainCamera.ScreenToWorldPoint(Input.mousePosition);
			v.z = transform.position.z;
			tapParticle.gameObject.SetActive(true);
			tapParticle.transform.position = v;
			PlayParticle(tapParticle);
		}

		if(disabled)
		{
			return;
		}
		if(isDead)
		{
			return;
		}
		if (isExhaust) 
		{
            proceedExhaustCounter.Tick(1);
            if(proceedExhaustCounter.IsExpired())
            {
                proceedExhaustCounter.Reset();
                exhaustRecoverDuration.length = proceedExhasutTapedPunishTime;
            }
			return;
		}

        if (CanToggle())
        {
            DoCanToggle();
        }
        else
        {
			if(GetUnLockedHeader<Header>().GetTopInteractiveSticker())
			{
				Sticker st = GetUnLockedHeader<Header>().GetTopInteractiveSticker();
				if(st && st.GetComponentInParent<DamageArea>())
				{
					Hurt (1,GetUnLockedHeader<Header>(),st.gameObject);
				}
			}

            needCheckToggle = true;   
            toggleCheckExistDuration.Reset();
        }
	}

	void Update()
	{
		// State timers run first, then energy, then the retry window from a missed tap.
		UpdateState();
		UpdateEnergy();
		UpdateToggle();
	}

    /// <summary>
    /// The angry timer is paused while dead. The giant warning starts when at most
    /// giantWarningDuration.length seconds remain; with giantTime 15 that is after 12 seconds.
    /// </summary>
    void UpdateState()
    {
		if(inAngry && !isDead)
		{
			angryDuration.Tick(Time.deltaTime);
			if(angryDuration.IsExpired())
			{
				angryDuration.Reset();

        		UnAngry();
			}
		}

		if(isGiant)
		{
            giantCounter.Tick(Time.deltaTime);
			if(giantCounter.length-giantCounter.duration <=giantWarningDuration.length && !giantWarning)
			{
        		giantWarningDuration.Reset();
                giantWarning = true;
        		GetLockedHeader<Header>().InvisibleWarning();
        		GetUnLockedHeader<Header>().InvisibleWarning();
			}
            
            if(giantWarning)
            {
                giantWarningDuration.Tick(Time.deltaTime);      
                if(!giantWarningDuration.IsExpired())
                {
            		float scale = 2.3f;
            		Vector3 a = new Vector3(scale,scale,1);
            		Vector3 b = new Vector3(scale * 0.85f,scale * 0.85f,1	);
					// Sin(6πp) completes three cycles over the warning. Lerp clamps negative
					// values to 0, so the faces shrink toward 85% three times and hold full size
					// in between.
					faceA.transform.localScale = Vector3.Lerp(a,b,Mathf.Sin(6 * giantWarningDuration.Percent() * Mathf.PI));
					faceB.transform.localScale = Vector3.Lerp(a,b,Mathf.Sin(6 * giantWarningDuration.Percent() * Mathf.PI));
                }
                else
                {
                    giantWarning = false;
                }
            }
            
            if(giantCounter.IsExpired())
            {

                DoUnGiant();
            }
		}

		if(inBoost)
		{
            boostCounter.Tick(Time.deltaTime);
			// Boost only triggers the flashing once. The invisibility itself ends through the
			// angry counter started in Boost with the same length.
			if(boostCounter.length-boostCounter.duration <= boostWarningDuration.length && !boostWarning)
			{
        		boostWarningDuration.Reset();
                boostWarning = true;
        		GetLockedHeader<Header>().InvisibleWarning();
        		GetUnLockedHeader<Header>().InvisibleWarning();
			}
            
            if(boostCounter.IsExpired())
            {

                UnBoost();
            }
		}
    }
	/// <summary>
	/// Replaces any spring on the free head with one that has no connected body, anchored at the
	/// head's current position with zero distance, frequency 2 and damping 6, which pulls the head
	/// back toward that point. The next Lock removes it.
	/// </summary>
	public void Sticky()
	{
		var freeHead = GetUnLockedHeader<Rigidbody2D>();
		SpringJoint2D spring = freeHead.gameObject.GetComponent<SpringJoint2D>();
		if(spring)
		{
			Destroy(spring);
		}

		spring = freeHead.gameObject.AddComponent<SpringJoint2D>();
		spring.connectedAnchor = freeHead.position;
		spring.distance = 0;
		spring.frequency = 2;
		spring.dampingRatio = 6;
	}

	/// <summary>
	/// Removes the first SpringJoint2D found on each head.
	/// </summary>
	public void UnSticky()
	{
		Destroy(trackA.GetComponent<SpringJoint2D>());
		Destroy(trackB.GetComponent<SpringJoint2D>());
	}
}
