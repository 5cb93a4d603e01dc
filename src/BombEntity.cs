/*
 * Runs a bomb that, after Trigger, counts down storageTime and plays a sound for each whole
 * second. When the countdown ends it explodes by spawning and activating a copy of its
 * RangeDamage. On explosion it also sets an attached EnemyEntity's hit points to zero, shakes the
 * camera, and destroys itself once the explosion's duration has passed. Start must call Init
 * before the countdown, because Init creates the counter and throws when no RangeDamage is set.
 * Check counts the hits that the range damage reports, for an achievement.
 */
using UnityEngine;
using System.Collections;

public class BombEntity : CopyableBase
{
    public RangeDamage rangeDamage;
    public float storageTime = 5.0f;
    public GameObject hint;
    public GameObject activeState;
    protected Counter storageDuration;
    /// <summary>
    /// Last whole-second value that a sound was played for; starting at -1 makes the first tick,
    /// which truncates to 0, play a count sound.
    /// </summary>
    public int seconds = -1;
    protected bool trigger = false; 
    public string SE_bomb_explode;
    public string SE_bomb_trigger;
    public string SE_bomb_count;
    public string SE_bomb_count_last;

    public GameObject particle;

    bool explode =false;
    Vector3 originalScale;

    /// <summary>
    /// Number of OnHit callbacks received so far.
    /// </summary>
    int cnt = 0;
    void OnDestroy()
    {
        OnDestruct();
    }

    public virtual void OnDestruct()
    {
        if (particle)
        {
            if(storageDuration != null)
            {
                // The burst spawns only if the countdown had finished, so a bomb destroyed before
                // exploding leaves no burst.
                if (storageDuration.IsExpired())
                {
                    GameObject burstParticle = Instantiate(particle, ProcedureSegment.GetSegmentRoot(transform));
                    burstParticle.transform.position = transform.position;
                    GameLayerSet.SetLayer(burstParticle.gameObject, GameLayer.GameParticle);
                    burstParticle.transform.localScale = Vector3.one;
                }
            }
        }

        particle = null;
    }

	public virtual void Trigger()
	{
		trigger = true;

        if(hint)
        {
            hint.gameObject.SetActive(true);

            if(hint.GetComponent<SpriteColorChange>())
            {
                hint.GetComponent<SpriteColorChange>().Change();
            }
        }

        if(activeState)
        {
            activeState.gameObject.SetActive(true);
        }

        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_bomb_trigger, gameObject);
	}

    public override void Copy(CopyableBase copy)
    {
        if(copy)
        {
            BombEntity e = copy.GetComponent<BombEntity>();

            if(e)
            {
                // Only storageTime is copied; it takes effect when Start calls Init and the
                // counter is built.
                storageTime = e.storageTime;
            }
        }
    }

    void Awake()
    {
        // Captured before Start shrinks the object to zero, so the grow-in tween has a scale to
        // reach.
        originalScale = gameObject.transform.localScale;
        GameLayerSet.SetLayer(gameObject, GameLayer.GameDevice);
    }

    public virtual void Check()
    {
        // True only when cnt is 1, so the achievement fires once, on the second hit.
        if (cnt + 1 == 2)
        {
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.BombHitMultiEnemy, gameObject);
        }
        cnt++;
    }

	// Use this for initialization
	void Start ()
    {
        Init();
        // The delegate finds Check by its name string, so renaming Check stops the hit count.
        rangeDamage.OnHit.Add(new EventDelegate(this, "Check"));

        gameObject.transform.localScale = Vector3.zero;
        // Grows the bomb from zero to its original scale over 0.5 s.
        iTween.ScaleTo(gameObject, originalScale, 0.5f);
	}

    protected virtual void Init()
    {
        storageDuration = new Counter(storageTime);
        storageDuration.Clamp();

        if(!rangeDamage)
        {
            throw new System.Exception("Bomb has no range");
        }

        if (hint)
        {
            hint.gameObject.SetActive(false);
        }

        if(activeState)
        {
            activeState.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Can be overridden so that a subclass runs the countdown on a different time source.
    /// </summary>
    protected virtual float GetDeltaTime()
    {
        return Time.deltaTime;
    }

    public IEnumerator _Destory(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(gameObject);
    }

	protected virtual void UpdateBomb()
	{
		if(trigger && !explode)
		{
			float deltaTime = GetDeltaTime();
			storageDuration.Tick(deltaTime);

			// Truncating the elapsed time gives a whole-second value; a sound plays whenever it
			// changes. Example: 0.99 to 1.0 changes 0 to 1.
			int now = (int)storageDuration.duration;
			if(seconds != now)
			{
				seconds = now;
				// The "last" sound plays when the value reaches the full length, as the countdown
				// ends.
				if(seconds == (int)storageDuration.length)
				{
                    MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_bomb_count_last, gameObject);
				}
				else
				{
                    MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_bomb_count, gameObject);
				}
                
			}

			if(storageDuration.IsExpired())
			{
                // The explosion is a new copy placed at the range's world position; the template
                // stays on the bomb.
                GameObject explosion = Instantiate(rangeDamage.gameObject);
                explosion.transform.position = rangeDamage.transform.position;
                explosion.GetComponent<RangeDamage>().Activate();
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_bomb_explode, false, gameObject);

                if(GetComponent<EnemyEntity>())
                {
                    GetComponent<EnemyEntity>().realHitPoint = 0;
                }
                
                // The bomb is destroyed only after the explosion's durationTime, and the explosion
                // copy has no parent, so it is not destroyed along with the bomb.
                StartCoroutine(_Destory(explosion.GetComponent<RangeDamage>().durationTime));

                MonoSingleton<CameraManager>.GetInstance().Punch(2f);
                MonoSingleton<SoundManager>.GetInstance().TriggerWarning();

				// Setting explode stops UpdateBomb from ticking again, so the explosion runs once.
				explode = true;
			}
			else if(storageDuration.duration == 0)
			{
				// If the elapsed time is still exactly zero after a tick, the countdown is
				// disarmed and waits for another Trigger call.
				trigger = false;
			}
		}
	}
	
    void Update ()
    {
        // This guard stops updates after the explosion even if a subclass override of UpdateBomb
        // skips its own check.
        if(!explode)
            UpdateBomb();
    }
}
