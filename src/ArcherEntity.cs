/*
 * Runs a ranged enemy that waits until a target has been in range for a prepare time, then repeats
 * a cycle of cooldown, charge and shot. Update calls UpdateArcher every frame, and UpdateArcher
 * ticks three counters in order: prepare, cooldown, storage. When a charge starts it remembers the
 * target, it swells the body while the charge runs, and it calls Shoot when the charge ends. Shoot
 * fires its event list at once and starts _Shoot, which waits shootDelayTime and then spawns a fan
 * of bullets aimed at the remembered target. Init must run before UpdateArcher because it creates
 * the counters; Copy pulls settings from another archer and then calls Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ArcherEntity :AIEntity
{
    public Range range;
    public GameObject bulletSpawnAt;
    public float shootDelayTime;
    /// <summary>
    /// Set to each bullet that _Shoot spawns, so after a multi-bullet shot it holds the last bullet
    /// of the fan.
    /// </summary>
    [HideInInspector]public GameObject lastGeneratedBullet;
    public GameObject archerGameObject;
    public GameObject bodyGameObject;

    public float prepareTime = 5;
    public float cdTime = 1.0f;
    public float storageTime =1.0f;
    public float storageSizeExtent = 1.3f;
    public bool headToTarget = true;
    public float headRotateSpeed = 0.2f;
    public bool useShootEffect = true;
    public int bulletCount = 1;
    /// <summary>
    /// Total spread of the fan in degrees; with a single bullet it does not affect the angle.
    /// </summary>
    public float bulletDegreeRange = 90;
    /// <summary>
    /// Passed to each spawned ProjectileEntity as detectTerrain; BulletEntity ignores terrain
    /// contacts until that value counts down to zero.
    /// </summary>
    public float bulletDetectTerrainTime = 0.6f;

    public string SE_prepare;
    public string SE_fire;
    public List<EventDelegate> OnEntered = new List<EventDelegate>();
    public List<EventDelegate> OnLeaved = new List<EventDelegate>(); 
    public List<EventDelegate> OnShoot = new List<EventDelegate>();
    public List<EventDelegate> OnPrepare = new List<EventDelegate>();

    protected bool hasTarget = false;
    protected Counter prepareDuration;
    protected Counter cdDuration;
    protected Counter storageDuration;
    protected Vector3 originalSize;
    protected Vector3 enlargeSize;
    private Vector3 punchScale = new Vector3(1.1f, 1.1f, 1.1f);
    private WaitForSeconds shootWaitSecond;
    /// <summary>
    /// True from the start of a charge until the shot; Reprepare acts only while it is set.
    /// </summary>
    private bool inStorage = false;
    /// <summary>
    /// Captured when a charge starts, so the shot goes to this target even if another one becomes
    /// closest during the charge.
    /// </summary>
    private Collider2D rememberTarget;

    public List<DropItem> bullets = new List<DropItem>();

    public  override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if(copy)
        {
            ArcherEntity copyEntity = copy.GetComponent<ArcherEntity>();
            if(copyEntity)
            {
                // The bullet entries are copied into a new list, so adding or removing entries on
                // one archer leaves the other archer's list unchanged.
                bullets = new List<DropItem>(copyEntity.bullets.ToArray());
                bulletCount = copyEntity.bulletCount;
                bulletDegreeRange = copyEntity.bulletDegreeRange;
                prepareTime = copyEntity.prepareTime;
                cdTime = copyEntity.cdTime;
                storageTime = copyEntity.storageTime;
                storageSizeExtent = copyEntity.storageSizeExtent;
                headToTarget = copyEntity.headToTarget;
                headRotateSpeed = copyEntity.headRotateSpeed;
                useShootEffect = copyEntity.useShootEffect;
                bulletDetectTerrainTime = copyEntity.bulletDetectTerrainTime;
    shootDelayTime = copyEntity.shootDelayTime;

                // Radius and offset are copied only when both archers have a range and this
                // archer's range has a CircleCollider2D.
                if(range && copyEntity.range && range.GetComponent<CircleCollider2D>())
                {
                    range.GetComponent<CircleCollider2D>().radius = copyEntity.range.GetComponent<CircleCollider2D>().radius;
                    range.transform.localPosition = copyEntity.range.transform.localPosition;
                }
            }
            // Rebuilds the counters and the wait object from the copied times; until it runs, the
            // old durations stay in effect.
            Init();
        }
    }

    public override void Init()
    {
        base.Init();

        // Cached so every shot reuses one wait object; a later change to shootDelayTime has no
        // effect until Init runs again.
        shootWaitSecond = new WaitForSeconds(shootDelayTime);

        prepareDuration = new Counter(prepareTime);
        prepareDuration.Clamp();

        cdDuration = new Counter(cdTime);
        cdDuration.Clamp();
        // Sets the cooldown's elapsed value to its length, so the first charge after preparation
        // does not wait a full cooldown.
        cdDuration.duration = cdDuration.length;

        storageDuration = new Counter(storageTime);
        storageDuration.Clamp();

        if(bodyGameObject == null)
            bodyGameObject = gameObject;

        if(archerGameObject == null)
            archerGameObject = gameObject;

        // The scale is read at call time and becomes the rest size. Example: scale (1, 1, 1) with
        // storageSizeExtent 1.3 gives enlargeSize (1.3, 1.3, 1), with z kept unchanged.
        originalSize = bodyGameObject.transform.localScale;
        enlargeSize = bodyGameObject.transform.localScale * storageSizeExtent;
        enlargeSize.z = originalSize.z;

        if(bulletSpawnAt == null)
            bulletSpawnAt = gameObject;
    }

    public void Reset()
    {
        // Only the cooldown restarts; the prepare and storage counters keep their state.
        if(cdDuration != null)
            cdDuration.Reset();
    }

    public void Reprepare()
    {
        if(inStorage)
        {
            // Moves the cooldown near its end so that it expires 0.1 s before storageTime has
            // passed from now. Example: cdTime 3 and storageTime 1 give an elapsed value of 2.1,
            // which leaves 0.9 s.
            cdDuration.duration = cdDuration.length - storageTime + 0.1f;
        }
    }

    private IEnumerator _Shoot(Collider2D target)
    {
        yield return shootWaitSecond;
        // The target may have been destroyed during the delay; in that case no bullets spawn.
        if(!target)
            yield break;

        Vector3 direction = target.transform.position - transform.position;
        direction.z = 0;
        direction = direction.normalized;
        // Bullets travel along their local up axis, so 90 is subtracted from the atan2 angle to
        // turn up toward the target. Example: a target straight to the right gives atan2 0, so the
        // bullet is rotated -90 and its up axis points right.
        float degree = Mathf.Atan2(direction.y, direction.x) * 180f / Mathf.PI - 90;

        float delta = bulletDegreeRange;
        float sDegree = degree;

        // Several bullets are spread evenly across bulletDegreeRange, centred on the aim. Example:
        // 3 bullets over 90 degrees start at aim - 45 and step by 45, giving aim - 45, aim and aim
        // + 45.
        if(bulletCount > 1)
        {
            sDegree -= bulletDegreeRange * 0.5f;
            delta = bulletDegreeRange / (bulletCount - 1);
        }

        for(int i = 0; i < bulletCount;i++)
        {
            GameObject bullet = DropItem.Pick(bullets);
            // Returns the swollen body to its rest scale, because UpdateArcher stops driving the
            // scale once the charge has ended.
            bodyGameObject.gameObject.transform.localScale = originalSize;

            if(bullet)
            {
                // The bullet is spawned under the segment root, not under the archer.
                GameObject newBullet = Instantiate(bullet, ProcedureSegment.GetSegmentRoot(transform));
                newBullet.transform.position = bulletSpawnAt.transform.position;
                newBullet.transform.localScale = bullet.transform.localScale;
                newBullet.transform.localEulerAngles = new Vector3(0, 0, sDegree);

                if(newBullet.GetComponent<ProjectileEntity>())
                {
                    newBullet.GetComponent<ProjectileEntity>().SetTarget(target.gameObject);
                    newBullet.GetComponent<ProjectileEntity>().detectTerrain = bulletDetectTerrainTime;
                }

                // The angle advances only when a bullet was picked, so a null pick leaves its slot
                // to the next bullet.
                sDegree += delta;
                lastGeneratedBullet = newBullet;
            }
        }
    }

    public virtual void Shoot(Collider2D target)
    {
        StartCoroutine(_Shoot(target));
        if(useShootEffect)
            iTween.PunchScale(bodyGameObject.gameObject, punchScale, 1.0f);
        // OnShoot fires right away, before the bullets appear after shootDelayTime.
        EventDelegate.Execute(OnShoot);
    }

    public virtual void UpdateArcher()
    {
        if(range && !disabled)
        {
            Collider2D closestTarget = range.GetClosestTarget();

            if(closestTarget)
            {
                // Preparation time builds up only while some target is in range.
                prepareDuration.Tick(Time.deltaTime);
            }
            else if(hasTarget)
            {
                hasTarget = false;
                EventDelegate.Execute(OnLeaved);
            }

            // Once prepareDuration has expired, this gate stays open until Init builds a new
            // counter.
            if(!prepareDuration.IsExpired())
                return;

            cdDuration.Tick(Time.deltaTime);

            // A charge starts only when the cooldown has expired and a target is present; the
            // cooldown keeps ticking while the charge runs.
            if(cdDuration.IsExpired() && closestTarget)
            {
                rememberTarget = closestTarget;
                cdDuration.Reset();
                storageDuration.Reset();

                // OnEntered fires for the first charge after a target comes into range.
                inStorage = true;
                if(!hasTarget)
                    EventDelegate.Execute(OnEntered);

                EventDelegate.Execute(OnPrepare);

                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_prepare, gameObject);
                hasTarget = true;
            }

            // Runs only while a charge is pending; the shot clears rememberTarget, so this block
            // stays idle until the next charge.
            if(!storageDuration.IsExpired() && rememberTarget)
            {
                storageDuration.Tick(Time.deltaTime);

                if(storageDuration.IsExpired())
                {
                    Shoot(rememberTarget);
                    MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_fire, false, gameObject);
                    rememberTarget = null;
                    inStorage = false;

                }

                float percent = storageDuration.Percent();
                // Each frame the body moves 20% of the way toward a scale set between rest and
                // enlarged by the charge progress, so it swells as the charge builds.
                bodyGameObject.gameObject.transform.localScale = Vector3.Lerp(bodyGameObject.gameObject.transform.localScale, Vector3.Lerp(originalSize, enlargeSize, percent), 0.2f);
            } 
        }
    }

    void OnDestroy()
    {
        // Stops a pending _Shoot so that no bullets spawn after the archer is gone.
        StopAllCoroutines();
        bullets.Clear();
        bullets = null;
        OnEntered.Clear();
        OnEntered = null;
        OnLeaved.Clear();
        OnLeaved = null;
        OnShoot.Clear();
        OnShoot = null;
        OnPrepare.Clear();
        OnPrepare = null;
    }

	// Update is called once per frame
	void Update () {

        UpdateArcher();
        if(disabled)
        {
            // While disabled, the body eases back toward its rest scale by 20% of the remaining
            // gap each frame.
            bodyGameObject.gameObject.transform.localScale =Vector3.Lerp(bodyGameObject.gameObject.transform.localScale, originalSize, 0.2f);
        }
	}
}
