/*
 * Base for components that receive hits. Damage stores the amount and runs the OnDamage callbacks.
 * Virtual helpers switch AI, projectile or device components found on parent objects, tint the
 * sprite, or spawn a hit particle at the collider's edge. On destroy, the OnDestruct callbacks
 * run, and then both lists are emptied and set to null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AcceptDamageEntity : CopyableBase {
    [HideInInspector]
    public bool disable = false;

    public List<EventDelegate> OnDestruct = new List<EventDelegate>();
	public List<EventDelegate> OnDamage = new List<EventDelegate>();
    public GameObject hitParticle;

    [HideInInspector]
	public int priority = 1;
	[HideInInspector]
	public int lastTimeDamage = 0;

    /// <summary>
    /// The amount is stored before OnDamage runs, so those callbacks can read lastTimeDamage.
    /// </summary>
    public virtual void Damage(Vector2 direction, float distance, GameObject from, int damge){
        lastTimeDamage = damge;
		EventDelegate.Execute(OnDamage);
    }

    override public void Copy(CopyableBase copy){
        base.Copy(copy);
    }

	void OnDestroy(){
		if(this.OnDestruct != null){
			EventDelegate.Execute(this.OnDestruct);
		}
        this.OnDamage.Clear();
        this.OnDestruct.Clear();
        this.OnDamage = null;
        this.OnDestruct = null;
	}
    
    virtual public void EnableAI(){
        AIEntity[] aies;
        // Under a Creature, every AIEntity below that Creature is switched, siblings included;
        // otherwise only AIEntity components on this object and its parents are switched.
        if(GetComponentInParent<Creature>()){
            aies = GetComponentInParent<Creature>().GetComponentsInChildren<AIEntity>();
        }else{
            aies = GetComponentsInParent<AIEntity>();
        }
        
        if(aies != null){
            for(int i = 0 , len = aies.Length; i < len; ++i){
                aies[i].enabled = true;
            }
        }
    }

    virtual public void DisableProjectile(){
        ProjectileEntity pj = this.GetComponentInParent<ProjectileEntity>();
        if(pj){
            pj.disabled = true;
            SoundManager.GetInstance().PlaySound(pj.SE_projectileDisable , pj.gameObject);
        }        
    }

    virtual public void DisableDevice(){
        Device device = this.GetComponentInParent<Device>();
        if(device){
            device.enabled = false;
        }        
    }

    virtual public void EnableDevice(){
        Device device = this.GetComponentInParent<Device>();
        if(device){
            device.enabled = true;
        }        
    }

    virtual public void EnableProjectile(){
        ProjectileEntity pj = this.GetComponentInParent<ProjectileEntity>();
        if(pj){
            pj.disabled = false;
        }        
    }

    virtual public void DisableAI(){
        AIEntity[] aies;
        // With no EnemyEntity parent, linked AIs are turned off too.
        bool disableState = true;
        if(this.GetComponentInParent<EnemyEntity>())
        {
            disableState = this.GetComponentInParent<EnemyEntity>().hitable;
        }
        if(GetComponentInParent<Creature>()){
            aies = GetComponentInParent<Creature>().GetComponentsInChildren<AIEntity>();
        }else{
            aies = GetComponentsInParent<AIEntity>();
        }
        if(aies != null){
            for(int i = 0 , len = aies.Length; i < len; ++i){
                // A linked AI stays enabled only while the enemy is not hitable: hitable true
                // gives enabled false, and hitable false gives enabled true. Unlinked AIs are
                // always switched off.
                if(aies[i].linkWithHitable){
                    aies[i].enabled = !disableState;
                }else{
                    aies[i].enabled = false;
                }
            }
        }
    }

    virtual public void ChangeColor(){
        if(this.GetComponent<SpriteColorChange>()){
            this.GetComponent<SpriteColorChange>().Change();
        }        
    }

	virtual public void ApplyParticle(Vector3 direction){
        if(this.hitParticle){
            Transform parent = this.transform;
            // Climbs to the topmost transform, so the particle is parented there rather than to
            // this object.
            while(parent != null && parent.parent != null){
                parent = parent.transform.parent;
            }
            GameObject go = Instantiate(hitParticle , parent);
            CircleCollider2D cd = this.GetComponent<CircleCollider2D>();
            float radius = cd == null ? 0 : cd.radius;
            Vector2 offset = cd == null ? Vector2.zero : cd.offset;
            // Places the particle on the collider's rim toward the hit, using only the y scale.
            // E.g. radius 0.5, localScale.y 2 and direction (3,0) give position plus offset plus
            // (1,0,0).
            go.transform.position = this.transform.position + new Vector3(offset.x , offset.y , 0) +  radius * this.transform.localScale.y * direction.normalized;
            go.transform.localScale = Vector3.one;
        } 
    }
}
