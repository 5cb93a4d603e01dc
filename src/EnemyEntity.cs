/*
 * Tracks an enemy's hit points and how it reacts to the player. Contact through a 2D trigger or
 * collision runs the OnColliderPlayer callbacks and, while the enemy is enabled and alive, hurts
 * the player and runs OnHitPlayer. Hurt lowers realHitPoint, updates the hit-point bar and
 * off-screen indicator that Start created, and on reaching zero runs OnDead, changes the corpse's
 * layer or collider and disables the component. CheckDead destroys the object; OnDestroy then
 * spawns the death particle and drops only if the enemy had died, and removes the UI objects.
 * Focus and UnFocus show or hide the bar and drive the attack tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyEntity : CopyableBase
{
    /// <summary>
    /// Prefab spawned at the corpse in OnDestroy after a death. There it is replaced by the spawned
    /// instance, which the drop group then uses as its position.
    /// </summary>
    public GameObject particle;
    public List<EventDelegate> OnDead = new List<EventDelegate>();
    public List<EventDelegate> OnHitPlayer = new List<EventDelegate>();
    /// <summary>
    /// Runs on every contact with an object carrying Header, even after the enemy is disabled or
    /// dead.
    /// </summary>
    public List<EventDelegate> OnColliderPlayer = new List<EventDelegate>();
    /// <summary>
    /// Damage dealt to the player on contact. A value of zero or less turns contact damage off.
    /// </summary>
    public int damage = 1;
    /// <summary>
    /// minDropCount and maxDropCount are passed unchanged to DropGroup.Drop as the count range.
    /// </summary>
    public int minDropCount = 1;
    public int maxDropCount = 5;
    public List<DropItem> dropList = new List<DropItem>();
    /// <summary>
    /// Maximum hit points; realHitPoint holds the current value. Awake seeds realHitPoint from this
    /// only while it is still zero, so a value already set by Copy is kept.
    /// </summary>
    public int hitPoint = 5;
    [HideInInspector]
    public int realHitPoint;
    public bool showHpBar;
    /// <summary>
    /// When false, Start creates the bar and indicator inactive, and they stay hidden until
    /// ShowHpBar is called.
    /// </summary>
    public bool showHpBarInAwake = true;
    public float hpBarWidth = 1f;
    public float hpBarHeight = 2f;
    public bool showKeyIcon;
    public float keyIconHeight = 1f;
    [HideInInspector]
    public HitpointBar hpBar;
    /// <summary>
    /// When false, Hurt changes hit points only for calls made with ignore set, such as
    /// DeadImmediate.
    /// </summary>
    public bool hitable = true;
    public bool showOutScreenIndicator;
    public float outScreenScaleRatio = 1f;
    [HideInInspector]
    public OutScreenIndicator indicator;
    /// <summary>
    /// CheckDead destroys the object only when this is set.
    /// </summary>
    public bool destructOnDead = true;
    public string SE_enemy_dead;
    public string SE_enemy_hit;
    /// <summary>
    /// Copies settings from another object's EnemyEntity and resets realHitPoint to the copied
    /// hitPoint, so the copy starts at full health. The drop list becomes a new list holding the
    /// same items, so adding to one list does not change the other. Callbacks, hitable, bar sizes,
    /// scale ratio, particle and sound names are not copied.
    /// </summary>
    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if (copy)
        {
            EnemyEntity entity = copy.GetComponent<EnemyEntity>();
            if (entity)
            {
                damage = entity.damage;
                minDropCount = entity.minDropCount;
                maxDropCount = entity.maxDropCount;
                dropList = new List<DropItem>(entity.dropList.ToArray());
                hitPoint = entity.hitPoint;
                realHitPoint = hitPoint;
                showHpBar = entity.showHpBar;
                showHpBarInAwake = entity.showHpBarInAwake;
                showKeyIcon = entity.showKeyIcon;
                keyIconHeight = entity.keyIconHeight;
                showOutScreenIndicator = entity.showOutScreenIndicator;

                destructOnDead = entity.destructOnDead;
            }
        }
    }

    void Update()
    {
        // Hides an existing indicator once showOutScreenIndicator is turned off; nothing here
        // shows it again.
        if (!showOutScreenIndicator && indicator != null && indicator.gameObject.activeInHierarchy)
        {
            indicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the bar. While the enemy is alive, tutorialOnAttack is 0 and no tutorial is running,
    /// it also starts the attack tutorial pointed at this enemy.
    /// </summary>
    public void Focus()
    {
        if (hpBar && showHpBar)
        {
            hpBar.Enter();
            if (realHitPoint > 0 && Singleton<GameStatus>.GetInstance().tutorialOnAttack == 0 && !(MonoSingleton<TutorialManager>.GetInstance().inTutorial))
            {
                MonoSingleton<TutorialManager>.GetInstance().SwitchAttackTutorial(transform);
            }
        }
    }

    public void UnFocus()
    {
        if (hpBar && showHpBar)
        {
            hpBar.Leave();
            // Mirrors Focus, except that it removes the attack tutorial only while a tutorial is
            // running.
            if (realHitPoint > 0 && Singleton<GameStatus>.GetInstance().tutorialOnAttack == 0 && MonoSingleton<TutorialManager>.GetInstance().inTutorial)
            {
                MonoSingleton<TutorialManager>.GetInstance().UnSwitchAttackTutorial();
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Both physics callbacks route through DoHurt. GetComponent returns null when the other
        // object has no Header, and DoHurt then treats the contact as not being the player.
        DoHurt(collider.GetComponent<Header>());
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        DoHurt(collision.gameObject.GetComponent<Header>());
        CheckMiniGame();
    }

    void CheckMiniGame()
    {
        if (MonoSingleton<ProcedureManager>.GetInstance().looped && MonoSingleton<MiniGameManager>.GetInstance().IsInSkate() && GetComponent<Collider2D>())
        {
        }
    }

    /// <summary>
    /// OnColliderPlayer runs before the enabled and alive checks, so it still fires after death.
    /// Only the damage part depends on those checks.
    /// </summary>
    private void DoHurt(Header header)
    {
        if (header && OnColliderPlayer.Count > 0)
        {
            EventDelegate.Execute(OnColliderPlayer);
        }

        if (!enabled)
        {
            return;
        }

        if (realHitPoint <= 0)
        {
            return;
        }

        if (header && damage > 0)
        {
            // The direction passed points from the enemy to the header. For example, an enemy at
            // (0,0) and a header at (2,1) give (2,1). OnHitPlayer runs only when Player.Hurt
            // returns true.
            bool hitted = Player.GetInstance().Hurt(damage, header, header.transform.position - transform.position, gameObject);
            if (hitted && OnHitPlayer.Count > 0)
            {
                EventDelegate.Execute(OnHitPlayer);
            }
        }
    }

    public bool IsDead()
    {
        return realHitPoint <= 0;
    }

    public void Stand()
    {
        // Freezes the enemy: turns repulsion off, makes the body kinematic so forces stop moving
        // it, and zeroes its velocity.
        if (GetComponent<RepulseEntity>())
        {
            GetComponent<RepulseEntity>().enabled = false;
        }
        if (GetComponent<Rigidbody2D>())
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    public void DeadImmediate()
    {
        // Deals 999 with ignore set, so it bypasses hitable and plays no hit sound. An enemy with
        // more than 999 current hit points survives it.
        Hurt(999, true);
    }

    /// <summary>
    /// Damage applies only when hitable or ignore is set, and only while realHitPoint is positive.
    /// This means OnDead runs once and a corpse takes no more damage. Example: with 5 hit points, a
    /// hit of 2 leaves 3; a later hit of 4 leaves -1, and the enemy dies. The hit sound plays
    /// whenever ignore is false, even if no damage was applied.
    /// </summary>
    public void Hurt(int damage, bool ignore)
    {
        if (hitable || ignore)
        {
            if (realHitPoint > 0)
            {
                realHitPoint -= damage;
                if (hpBar)
                {
                    hpBar.SetHitpoint(realHitPoint);
                }
                if (indicator)
                {
                    indicator.HurtNotify();
                }
                // Any damage taken while tutorialOnAttack is 0 advances the tutorial and removes
                // the attack prompt.
                if (Singleton<GameStatus>.GetInstance().tutorialOnAttack == 0)
                {
                    MonoSingleton<TutorialManager>.GetInstance().ForwardStep();
                    MonoSingleton<TutorialManager>.GetInstance().UnSwitchAttackTutorial();
                }
                if (IsDead())
                {
                    EventDelegate.Execute(OnDead);
                    // For corpses that are not projectiles, casts a ray through the enemy's screen
                    // point into the Terrain and Default layers, up to 100 units.
                    if (GetComponent<ProjectileEntity>() == null)
                    {
                        Ray ray = MonoSingleton<CameraManager>.GetInstance().mainCamera.ScreenPointToRay(MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(transform.position));
                        int mask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Default"));
                        RaycastHit2D hitInfo = Physics2D.GetRayIntersection(ray, 100, mask);
                        // A solid Ferr2D_Path behind the corpse makes its collider disabled and a
                        // trigger. A miss, a trigger hit or any other solid hit moves the corpse
                        // to the OnlyTerrain layer instead.
                        if (hitInfo && hitInfo.collider && !hitInfo.collider.isTrigger)
                        {
                            if (hitInfo.collider.GetComponent<Ferr2D_Path>())
                            {
                                if (GetComponent<Collider2D>())
                                {
                                    GetComponent<Collider2D>().enabled = false;
                                    GetComponent<Collider2D>().isTrigger = true;
                                }
                            }
                            else
                            {
                                gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
                            }
                        }
                        else
                        {
                            gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
                        }
                    }
                    // The indicator is removed at death, while the hit-point bar stays until
                    // OnDestroy.
                    if (indicator)
                    {
                        GameObject.Destroy(indicator.gameObject);
                        indicator = null;
                    }
                    // Disabling the component makes DoHurt skip contact damage and stops Update.
                    enabled = false;
                }
            }
        }

        if (!ignore)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_enemy_hit, false, gameObject);
        }

    }

    public void Hurt(int damage)
    {
        Hurt(damage, false);
    }

    /// <summary>
    /// Destruction is left to callers of this method. OnDestroy then creates the particle and drops
    /// because realHitPoint is at or below zero.
    /// </summary>
    public void CheckDead()
    {
        if (IsDead() && destructOnDead)
        {
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// ShowHpBar and HideHpBar toggle the bar and the indicator together.
    /// </summary>
    public void ShowHpBar()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(true);
        }
        if (indicator)
        {
            indicator.gameObject.SetActive(true);
        }
    }

    public void HideHpBar()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(false);
        }
        if (indicator)
        {
            indicator.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        if (realHitPoint == 0)
        {
            realHitPoint = hitPoint;
        }
    }

    /// <summary>
    /// Both UI prefabs are loaded from Resources and placed under this transform's segment root
    /// rather than under the enemy. For that reason OnDestroy destroys them explicitly.
    /// </summary>
    void Start()
    {
        // One bar object serves both the hit points and the key icon, so it is created when either
        // is wanted. Init then receives both flags.
        if (showHpBar || showKeyIcon)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/UI/HitpointBar") as GameObject, ProcedureSegment.GetSegmentRoot(transform));
            hpBar = go.GetComponent<HitpointBar>();
            if (hpBar)
            {
                hpBar.Init(gameObject, hitPoint, hpBarHeight, hpBarWidth, hitable, showHpBar, showKeyIcon, keyIconHeight);
                hpBar.SetHitpoint(realHitPoint, true);
            }
            if (!showHpBarInAwake && hpBar)
            {
                hpBar.gameObject.SetActive(false);
            }
        }

        if (showOutScreenIndicator)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/UI/OutScreenIndicator") as GameObject, ProcedureSegment.GetSegmentRoot(transform));
            indicator = go.GetComponent<OutScreenIndicator>();
            if (indicator)
            {
                indicator.Init(gameObject);
                // Any Boss marks the indicator as a boss, and alwaysShow comes only from it. A DLC
                // boss also passes true as the second flag while it is not in stageTwo.
                var boss = GetComponent<Boss>();
                bool alwaysShow = boss != null ? boss.alwaysShow : false;
                indicator.SetIsBoss(boss != null, alwaysShow);
                if (boss != null && boss.isDLC)
                {
                    indicator.SetIsDLCBoss(boss.isDLC, !boss.stageTwo);
                }
                indicator.SetRatio(outScreenScaleRatio);
            }
            if (!showHpBarInAwake && indicator)
            {
                indicator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs on every destruction, but the particle, death sound and drops appear only when
    /// realHitPoint is at or below zero. An enemy removed while alive leaves nothing behind.
    /// </summary>
    void OnDestroy()
    {
        if (particle && realHitPoint <= 0)
        {
            GameObject particleInstance = GameObject.Instantiate(particle, ProcedureSegment.GetSegmentRoot(transform));
            particleInstance.transform.position = transform.position;
            particleInstance.transform.localScale = Vector3.one;
            particle = particleInstance;

            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_enemy_dead, gameObject);
        }
        if (dropList.Count > 0 && realHitPoint <= 0)
        {
            GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/System/DropGroup") as GameObject, ProcedureSegment.GetSegmentRoot(transform));
            // Uses the spawned particle's position when there is one; that particle was placed at
            // this transform's position just before.
            go.transform.position = particle == null ? transform.position : particle.transform.position;
            // Casts a ray through the corpse's screen point into the OnlySticker layer to find the
            // Sticker beneath it. Magnet stays false when nothing is hit.
            Ray ray = MonoSingleton<CameraManager>.GetInstance().mainCamera.ScreenPointToRay(MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(transform.position));
            int mask = 1 << LayerMask.NameToLayer("OnlySticker");
            RaycastHit2D hitInfo = Physics2D.GetRayIntersection(ray, 100, mask);
            bool magnet = false;
            if (hitInfo && hitInfo.collider)
            {
                Sticker sticker = hitInfo.collider.gameObject.GetComponent<Sticker>();
                // If the sticker under the corpse cannot take stickers and none within radius 3
                // can, the drops are made with the magnet flag.
                if (sticker && !sticker.canStick)
                {
                    //查找附近是否存在可贴贴纸
                    RaycastHit2D[] hitInfos = Physics2D.CircleCastAll(transform.position, 3, Vector2.zero, 0, 1 << LayerMask.NameToLayer("OnlySticker"));
                    bool found = false;
                    if (hitInfos != null)
                    {
                        for (int i = 0; i < hitInfos.Length; i++)
                        {
                            // Only trigger colliders count as nearby stickers. A zero-distance
                            // circle cast returns every collider overlapping the radius-3 circle.
                            if (hitInfos[i].collider && hitInfos[i].collider.isTrigger)
                            {
                                Sticker  findSticker = hitInfos[i].collider.gameObject.GetComponent<Sticker>();
                                if (findSticker && findSticker.canStick)
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                    if (!found)
                    {
                        magnet = true;
                    }
                }
            }
            go.GetComponent<DropGroup>().Drop(dropList, minDropCount, maxDropCount, magnet);
        }
        // Releases the callback and drop lists. The UI objects are destroyed because they live
        // outside this object's hierarchy.
        OnDead.Clear();
        OnHitPlayer.Clear();
        OnColliderPlayer.Clear();
        OnDead = null;
        OnHitPlayer = null;
        OnColliderPlayer = null;
        dropList.Clear();
        dropList = null;
        particle = null;
        if (hpBar)
        {
            Destroy(hpBar.gameObject);
            hpBar = null;
        }
        if (indicator)
        {
            Destroy(indicator.gameObject);
            indicator = null;
        }
    }
}
