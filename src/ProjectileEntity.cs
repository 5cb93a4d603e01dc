/*
 * A damaging projectile that can be turned back on enemies. Setting disabled to true calls
 * OnDisabled and arms playerHited, after which DamageOnEnemy hurts the AcceptDamageEntity
 * components on a hit collider if damageOnEnemy is set. CheckGiant disables and repels the
 * projectile while the player is in hit-dead state.
 */
using UnityEngine;

public class ProjectileEntity : CopyableBase
{
	public int damage = 1;
    [HideInInspector]
    public float detectTerrain = 0.6f;
    private bool _disabled;
    /// <summary>
    /// Setting disabled back to false does not clear playerHited.
    /// </summary>
    public bool disabled
    {
        get
        {
            return _disabled;
        }
        set
        {
            _disabled = value;
            if(_disabled)
            {
                OnDisabled();
                playerHited = true;
            }
        }
    }
    public bool damageOnEnemy;
    private bool playerHited;

    public string SE_projectileDisable;
    public string SE_projectileHit;
    public string SE_projectileHitTerrain;

    public virtual void SetTarget(GameObject target)
    {

    }
    public virtual bool CheckGiant(Collider2D collider)
    {
        if(MonoSingleton<Player>.GetInstance().IsInHitDead() && !collider.isTrigger)
        {
            RepulseEntity _repulse = GetComponent<RepulseEntity>();
            disabled = true;
            // Points from the projectile to the header; RepulseEntity.Damage pushes along the
            // opposite, away from the header, and distance 3 gives it a factor of 5 - 3 = 2.
            Vector3 _direction = collider.GetComponent<Header>().transform.position - transform.position;
            if(_repulse)
            {
                _repulse.Damage(_direction, 3, gameObject, 1);
            }
            return true;
        }
        return false;
    }

    public virtual void OnDisabled()
    {
    }
    void Awake()
    {
        GameLayerSet.SetLayer(gameObject, GameLayer.GameDeskEntity);
    }

    public virtual void FireHitEvent(GameObject hit)
    {

    }
    public void DamageOnEnemy(Collider2D collider)
    {
        // Acts only once the projectile has been disabled, which is what sets playerHited.
        if(playerHited && damageOnEnemy && damage > 0)
        {
            AcceptDamageEntity[] _accepts = collider.GetComponentsInChildren<AcceptDamageEntity>();
            if (_accepts != null && _accepts.Length > 0)
            {
                bool _accepted = false;
                Vector3 _direction = transform.position - collider.transform.position;
                for (int i = 0; i < _accepts.Length; i++)
                {
                    if (_accepts[i].enabled)
                    {
                        _accepts[i].Damage(_direction, 4, gameObject, damage);
                        _accepted = true;
                    }
                }
                if (_accepted)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_projectileHit, gameObject);
                    FireHitEvent(collider.gameObject);
                    EnemyEntity _enemy = collider.GetComponentInChildren<EnemyEntity>();
                    if (_enemy && _enemy.hitable)
                    {
                        GameObject _hitted = Instantiate(Singleton<EffectLib>.GetInstance().greatPrototype);
                        _hitted.transform.parent = null;
                        _hitted.transform.position = transform.position;
                        _hitted.transform.localScale = Vector3.one;
                    }
                }
                // Destroyed whenever the collider carries any AcceptDamageEntity, even if none is
                // enabled and no damage is dealt.
                Destroy(gameObject);
            }
        }
    }
}
