/*
 * Knocks an object back when damaged and restores it after time seconds. Damage computes
 * impulseForce and calls Repulse, which stops the AI or projectile behaviour, makes the body
 * dynamic with that impulse, disables and hurts the EnemyEntity, and starts dropDuration.
 * UpdateRepulse runs every frame and waits for that counter to expire. It then destroys the
 * object, or restores the body type saved in Init and re-enables the enemy, or turns off its
 * collider if it died.
 */
using UnityEngine;

public class RepulseEntity : AcceptDamageEntity
{

    public float time = 1;
    public float force = 1;
    public GameObject repulseParticle;
    public string SE_onRepulse;

    protected bool isRepulsed;
    /// <summary>
    /// Captured in Init before any repulse, so UpdateRepulse can restore it.
    /// </summary>
    protected RigidbodyType2D defaultBodyType;
    protected EnemyEntity enemyEntity;

    protected Vector2 impulseForce = Vector2.zero;

    private Counter dropDuration;
    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if(copy)
        {
            RepulseEntity _copyEntity = copy.GetComponent<RepulseEntity>();
            if(_copyEntity)
            {
                time = _copyEntity.time;
                force = _copyEntity.force;
                repulseParticle = _copyEntity.repulseParticle;
            }
        }
    }
    public virtual void Init()
    {
        // Init must run before Damage or UpdateRepulse use the counter; Start calls it.
        dropDuration = new Counter(time);
        Rigidbody2D _rigidbody = GetComponent<Rigidbody2D>();
        if (_rigidbody != null)
        {
            defaultBodyType = _rigidbody.bodyType;
        }
        if (repulseParticle)
        {
            repulseParticle.gameObject.SetActive(false);
        }
        enemyEntity = GetComponent<EnemyEntity>();
    }
    public virtual void DoDestruct()
    {
        Destroy(gameObject);
    }
    public virtual void UpdateRepulse()
    {
        if (isRepulsed)
        {
            dropDuration.Tick(Time.deltaTime);
            if (dropDuration.IsExpired())
            {
                if (repulseParticle)
                {
                    repulseParticle.gameObject.SetActive(false);
                }
                // Dead enemies marked destructOnDead are destroyed instead of restored.
                if (enemyEntity && enemyEntity.IsDead() && enemyEntity.destructOnDead)
                {
                    DoDestruct();
                }
                else
                {
                    Rigidbody2D _rigidbody = GetComponent<Rigidbody2D>();
                    if (_rigidbody != null)
                    {
                        _rigidbody.bodyType = defaultBodyType;
                        _rigidbody.velocity = Vector2.zero;
                    }
                    isRepulsed = false;
                    dropDuration.Reset();
                    if (enemyEntity)
                    {
                        enemyEntity.enabled = true;
                        // The enemy was disabled during the repulse, so its death is checked again
                        // only now.
                        enemyEntity.CheckDead();
                        if (!enemyEntity.IsDead())
                        {
                            if (GetComponent<ProjectileEntity>())
                            {
                                EnableProjectile();
                            }
                            else
                            {
                                EnableAI();
                            }
                        }
                        else
                        {
                            // A dead, hitable enemy keeps its object but loses collision by
                            // becoming a disabled trigger.
                            if (enemyEntity.GetComponent<Collider2D>() && enemyEntity.hitable)
                            {
                                enemyEntity.GetComponent<Collider2D>().isTrigger = true;
                                enemyEntity.GetComponent<Collider2D>().enabled = false;
                            }
                        }
                    }
                    else
                    {
                        // Without an EnemyEntity the object is destroyed once the repulse ends.
                        DoDestruct();
                    }
                }
            }
        }
    }
    void Start()
    {
        Init();
    }
    void Update()
    {
        UpdateRepulse();
    }
    public override void Damage(Vector2 direction, float distance, GameObject from, int damage)
    {
        // Reads as "an enemy with more than 1 real hit point, or no enemy", so the base damage is
        // skipped for an enemy at 1 hit point or below.
        if(enemyEntity && enemyEntity.realHitPoint > 1 || !enemyEntity)
        {
            base.Damage(direction, distance, from, damage);
        }
        FlipFace _flip = GetComponent<FlipFace>();
        if(_flip && enemyEntity && !enemyEntity.IsDead())
        {
            _flip.FaceTo(from.gameObject.transform.position);
        }
        // Closer hits push harder: distance 0 to 4 maps to a factor of 5 down to 1, e.g. distance
        // 1 with force 1 gives an impulse of 4 * 1 * 2 = 8 against direction.
        float _preDistance = 5 - Mathf.Min(distance, 4);
        impulseForce = -direction.normalized  * _preDistance * force * 2;
        iTween.PunchRotation(gameObject, new Vector3(0, 0, distance), 1f);
        Repulse(from, damage);
        ApplyParticle(direction);
        ChangeColor();
    }

    public void DisableCollision ()
    {
        Rigidbody2D _rigidbody = GetComponent<Rigidbody2D>();
        if (_rigidbody != null)
        {
            // While the player is in hit-dead state the body keeps its dynamic motion, and only
            // the enemy collider is switched off.
            if (!MonoSingleton<Player>.GetInstance().IsInHitDead())
            {
                _rigidbody.bodyType = RigidbodyType2D.Kinematic;
                _rigidbody.velocity = Vector2.zero;
            }
            if (enemyEntity && enemyEntity.GetComponent<Collider2D>() && enemyEntity.hitable)
            {
                enemyEntity.GetComponent<Collider2D>().isTrigger = true;
                enemyEntity.GetComponent<Collider2D>().enabled = false;
            }
        }
    }
    public void EnableCollision ()
    {
    }
    public void Repulse (GameObject from, int damage)
    {
        if (GetComponent<ProjectileEntity>())
        {
            DisableProjectile();
        }
        else
        {
            DisableAI();
        }
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_onRepulse);
        Rigidbody2D _rigidbody = GetComponent<Rigidbody2D>();
        if(_rigidbody != null)
        {
            // An enemy already at zero real hit points, checked before the Hurt below, gets no
            // impulse unless it is a projectile.
            if(enemyEntity && enemyEntity.realHitPoint == 0 && !GetComponent<ProjectileEntity>())
            {
                
            }
            else
            {
                _rigidbody.bodyType = RigidbodyType2D.Dynamic;
                _rigidbody.AddForce(impulseForce, ForceMode2D.Impulse);
                // During hit-dead state the repulsed enemy flies on without collisions.
                if (MonoSingleton<Player>.GetInstance().IsInHitDead())
                {
                    DisableCollision();
                }
            }
            
            _rigidbody.gravityScale = 0;
        }
        
        isRepulsed = true;
        // Restarting the timer means repeated hits extend the repulse.
        dropDuration.Reset();
        if (enemyEntity)
        {
            (enemyEntity).enabled = false;
            enemyEntity.Hurt(damage);
        }
        if(repulseParticle)
        {
            repulseParticle.gameObject.SetActive(true);
        }
    }
}
