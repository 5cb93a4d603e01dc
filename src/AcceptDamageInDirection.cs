/*
 * Accepts a hit only from the allowed side. The angle between the reversed hit direction and the
 * facing axis is compared with frontDegree, and revert flips which side gets through. An accepted
 * hit stuns: AI is disabled, the EnemyEntity is switched off and hurt, and Update restores them
 * when the timer runs out. A blocked hit shows a block particle and plays a sound.
 */
using UnityEngine;

public class AcceptDamageInDirection : AcceptDamageEntity {
    public int frontDegree = 90;
    public bool revert = false;
    public float time = 1;
    private Counter stunDuration;
    public Face faceConfig;
    public GameObject stunPartilce;
    public GameObject blockParticle;
    private EnemyEntity enemyEntity;
    /// <summary>
    /// Set by Stun and cleared by Update when stunDuration expires.
    /// </summary>
    private bool isInStun = false;
    public string SE_hitOutDirection;
    
    void Start () {
        // Built at Start, so changing time afterwards does not affect this timer.
        stunDuration = new Counter(time);
        if(stunPartilce){
            stunPartilce.gameObject.SetActive(false);
        }
        enemyEntity = this.GetComponent<EnemyEntity>();        
        if(faceConfig == null){
            faceConfig = this.GetComponent<Face>();
        }  
    }

    override public void Copy(CopyableBase copy){
        base.Copy(copy);
        if(copy){
            AcceptDamageInDirection cp = copy.GetComponent<AcceptDamageInDirection>();
            if(cp){
                this.frontDegree = cp.frontDegree; 
                this.time = cp.time;
                this.revert = cp.revert;
            }
        }
    }

    public void ApplyBlockParticle(Vector3 direction){
        if(this.blockParticle){
            Transform parent = this.transform;
            while(parent != null && parent.parent != null){
                parent = parent.transform.parent;
            }
            GameObject go = Instantiate(blockParticle , parent);
            // Unlike ApplyParticle, this ignores the collider offset.
            float radius = this.GetComponent<CircleCollider2D>() == null ? 0 : this.GetComponent<CircleCollider2D>().radius;
            go.transform.position = this.transform.position  +  radius * this.transform.localScale.y * direction.normalized;
            go.transform.localScale = Vector3.one;
        }
    }
        
    override public void Damage(Vector2 direction, float distance, GameObject from, int damge){
        if(enemyEntity && enemyEntity.IsDead()){
                return;
            }    
        Vector2 reverse =  direction * -1;
        // Angle in degrees, from 0 to 180. A hit travelling along -GetAxis() makes reverse equal
        // to the axis, giving degree 0.
        float degree = Mathf.Acos(Vector3.Dot(reverse.normalized , GetAxis())) * Mathf.Rad2Deg;
		// from must not be null, since it is dereferenced here.
		bool fromHeader = from.GetComponentInParent<Header>() != null;
        if(!revert)
        {
            // A hit whose source has no Header passes at any angle whenever frontDegree is
            // positive. With frontDegree 90, a Header hit at 45 degrees is accepted and one at 120
            // degrees is blocked.
            if(degree < frontDegree || (!fromHeader && frontDegree > 0))
            {
                this.Hurt(from , damge); 
                this.ApplyParticle(direction);
                FlipFace flipFace = this.GetComponent<FlipFace>();
                if(flipFace && enemyEntity && !enemyEntity.IsDead()){
                    flipFace.FaceTo(from.gameObject.transform.position);
                }
                base.Damage(direction , distance , from , damge);   
            }else{
                this.ApplyBlockParticle(direction);
                SoundManager.GetInstance().PlaySound(SE_hitOutDirection , this.gameObject);
            }
        }
        if(revert){
            // When reverted, the angle test is inverted: with frontDegree 90, a Header hit at 120
            // degrees passes and one at 45 is blocked. The non-Header rule stays the same.
            if(degree >= frontDegree  || (!fromHeader && frontDegree > 0))
            {
                this.Hurt(from , damge); 
                this.ApplyParticle(direction);
                FlipFace flipFace = this.GetComponent<FlipFace>();
                if(flipFace && enemyEntity && !enemyEntity.IsDead()){
                    flipFace.FaceTo(from.gameObject.transform.position);
                }
                base.Damage(direction , distance , from , damge);   
            }else{
                this.ApplyBlockParticle(direction);
                SoundManager.GetInstance().PlaySound(SE_hitOutDirection , this.gameObject);
            }
        }
        
    }

    /// <summary>
    /// Overridable hook; the default stuns.
    /// </summary>
    virtual public void Hurt(GameObject from, int damage){
        Stun(from , damage);
    }
    
    void Update () {
        if(isInStun){
            stunDuration.Tick(Time.deltaTime);
            // On expiry, AI comes back only if the enemy is still alive; then the enemy is
            // re-enabled and CheckDead runs.
            if(stunDuration.IsExpired()){
                isInStun = false;
                if(enemyEntity){
                    if(!enemyEntity.IsDead()){
                        this.EnableAI();
                    }
                    enemyEntity.enabled = true;
                    enemyEntity.CheckDead();
                }
                if(stunPartilce){
                    stunPartilce.gameObject.SetActive(false);
                }
            }
        }
    }

    public void Stun(GameObject from, int damage){        
        isInStun = true;
        this.stunDuration.Reset();
        this.DisableAI();
        if(stunPartilce){
            stunPartilce.gameObject.SetActive(true);
        }
        if(enemyEntity){
            enemyEntity.enabled = false;
            enemyEntity.Hurt(damage);
        }else{
            // Without an EnemyEntity, an accepted hit destroys the object outright.
            Destroy(this.gameObject);
        }
    }

    virtual public void UnHurt(){

    }

    /// <summary>
    /// Axis the reversed hit is measured against: DOWN gives up, UP gives -up, LEFT gives right and
    /// RIGHT gives -right. No Face, or any other value, falls back to up.
    /// </summary>
    Vector3 GetAxis(){
        if(faceConfig){
            if(faceConfig.faceAxis == AxisDirection.DOWN){
                return this.transform.up;
            }else if(faceConfig.faceAxis == AxisDirection.UP){
                return this.transform.up * -1;
            }else if(faceConfig.faceAxis == AxisDirection.LEFT){
                return this.transform.right;
            }else if(faceConfig.faceAxis == AxisDirection.RIGHT){
                return this.transform.right * -1;
            }
        }
        return this.transform.up;
    }
}
