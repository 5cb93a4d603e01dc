/*
 * Enemy that pops out, can be hit for a while and hides again, as part of a HideGroup. Update runs
 * two phases: a show phase that fires OnAppear after showDelayTime, and a hide phase that destroys
 * the object after hideExistTime. Hit reports to the group and, unless the group signals a combo,
 * hides after the hurt reaction. A child bomb is detached so it outlives this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HideEntity : AIEntity
{
    private bool isShow;
    private bool isHide;
    private Counter showDealyCounter;
    private Counter hideDelayCounter;
    
    public List<EventDelegate> OnAppear = new List<EventDelegate>();
    public List<EventDelegate> OnLeave = new List<EventDelegate>();

    public float hideExistTime = 1.0f;
    public float showDelayTime = 1f;

    public string SE_on_show = "Play_Rat_Rnd";

    HitpointBar hpBar;

    float hurtTime = 0f;

    void Awake()
    {
        // Starts in the show phase, so OnAppear fires showDelayTime after spawn without any call
        // to Show.
        isShow = true;
        isHide = false;
        
        showDealyCounter = new Counter(showDelayTime);
        hideDelayCounter = new Counter(hideExistTime);

        // Needs an AcceptDamageInDirection child, or Awake throws; the hide waits its stun time so the hurt
        // reaction can play first.
        hurtTime = gameObject.GetComponentInChildren<AcceptDamageInDirection>().time;
    }

    public void Show()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_show, gameObject);
        showDealyCounter.Reset();
        isShow = true;
        isHide = false;
    }
    
    void Update()
    {
        if (hpBar == null)
        {
            hpBar = gameObject.GetComponentInChildren<HitpointBar>(true);
        }

        if (hpBar)
        {
            // The bar is visible only when neither phase is running.
            hpBar.gameObject.SetActive((!isShow && !isHide));
        }

        if (isShow)
        {
            showDealyCounter.Tick(Time.deltaTime);
            if (showDealyCounter.IsExpired())
            {
                showDealyCounter.Reset();
                isShow = false;
                EventDelegate.Execute(OnAppear);
            }
        }

        if (isHide)
        {
            hideDelayCounter.Tick(Time.deltaTime);
            if (hideDelayCounter.IsExpired())
            {
                Destroy(this.gameObject);
            }
        }
    }

    public void DiableCollision()
    {
        AcceptDamageEntity[] accept = gameObject.GetComponentsInChildren<AcceptDamageEntity>();
        if (accept != null)
        {
            for (int i = 0; i < accept.Length; i++)
            {
                // Damage receivers on bomb objects stay enabled.
                if (accept[i].GetComponent<BombEntity>() == null)
                {
                    accept[i].enabled = false;
                }
            }
        }
    }

    public void Hit()
    {
        // Needs a HideGroup parent and an AcceptDamageInDirection child; the last damage taken is
        // passed on to the group.
        gameObject.GetComponentInParent<HideGroup>().Eliminate(this);

        int damage = gameObject.GetComponentInChildren<AcceptDamageInDirection>().lastTimeDamage;
        bool combo = gameObject.GetComponentInParent<HideGroup>().Hurt(damage);

        if (gameObject.GetComponentInChildren<BombEntity>())
        {
            var bomb = gameObject.GetComponentInChildren<BombEntity>().transform;
            bomb.transform.Find("ActiveState").gameObject.SetActive(false);
            // The bomb's active state is switched off and it moves to the segment root, so it
            // isn't destroyed with this object.
            bomb.transform.parent = ProcedureSegment.GetSegmentRoot(this.transform);
        }

        // A combo result leaves the entity up and still hittable.
        if (!combo)
        {
            DiableCollision();
            StartCoroutine(_Hide());
        }
    }

    IEnumerator _Hide()
    {
        yield return new WaitForSeconds(hurtTime);
        Hide();
    }
    
    public void Hide()
    {
        if (GetComponentInChildren<EnemyEntity>())
        {
            GetComponentInChildren<EnemyEntity>().HideHpBar();
        }
        DiableCollision();
        GetComponent<Animator>().SetTrigger("Hide");

        if (gameObject.GetComponentInChildren<BombEntity>())
        {
            var bomb = gameObject.GetComponentInChildren<BombEntity>().transform;
            bomb.gameObject.SetActive(false);
        }

        EventDelegate.Execute(OnLeave);
        
        // Turned back on so Update runs the hide countdown and the destroy, even if the component
        // had been switched off.
        this.enabled = true;
        hideDelayCounter.Reset();
        
        isShow = false;
        isHide = true;
    }
}
