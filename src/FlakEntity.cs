/*
 * A lobbed shell. SetTarget fixes a landing point and an apex, Update lifts the body to the apex
 * and drops it onto the landing point, and at landing it hides, activates area damage, plays
 * sounds, spawns a particle and runs OnDestruct. The object destroys itself after the damage
 * duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlakEntity : ProjectileEntity
{
    public List<EventDelegate> OnDestruct = new List<EventDelegate>();
    public float liftTime = 1f;
    public float dropTime = 1f;
    public GameObject hint;
    public GameObject body;
    public RangeDamage rangeDamage;
    Vector3 targetPos;
    Vector3 originalPos;
    Counter liftCounter;
    Counter dropCounter;
    bool inDrop;
    Vector3 middlePos;
    public GameObject particle;
    public string SE_bomb_explode;

    public override void SetTarget(GameObject target)
    {
        // Uses only the distance to the target, laid along the shell's own up axis. Example: a
        // shell at (0,0) facing up with a target at (3,4) lands at (0,5), with its apex at (0,20),
        // which is 20 units above launch at the landing x.
        Vector3 delta = target.transform.position - transform.position;
        delta.z = 0;
        float distance = delta.magnitude;
        targetPos = transform.position + transform.up * distance;
        middlePos = transform.position + Vector3.up * 20 + new Vector3(targetPos.x - transform.position.x, 0, 0);
        originalPos = transform.position;
        rangeDamage.transform.position = targetPos;
        hint.transform.position = targetPos;
    }

    void Awake()
    {
        liftCounter = new Counter(liftTime);
        liftCounter.Clamp();
        dropCounter = new Counter(dropTime);
        dropCounter.Clamp();
        inDrop = false;
        // Damage is copied into rangeDamage only here, so later changes to damage do not reach it.
        rangeDamage.damage = damage;
        hint.gameObject.SetActive(false);
        GameLayerSet.SetLayer(gameObject, GameLayer.GameUI);
    }

    IEnumerator _Destory()
    {
        yield return new WaitForSeconds(rangeDamage.durationTime);
        Destroy(gameObject);
    }

    void Update()
    {
        if (disabled)
        {
            return;
        }

        if (!inDrop)
        {
            liftCounter.Tick(Time.deltaTime);
            // Sine easing moves the body fast at launch and slows it near the apex. The landing
            // hint appears once 30% of the lift time has passed.
            body.transform.position = Vector3.Lerp(originalPos, middlePos, Mathf.Sin(liftCounter.Percent() * Mathf.PI / 2));
            if (liftCounter.Percent() > 0.3f && !hint.gameObject.activeSelf)
            {
                hint.gameObject.SetActive(true);
            }

            if (liftCounter.IsExpired())
            {
                inDrop = true;
            }
        }
        else
        {
            dropCounter.Tick(Time.deltaTime);
            // Cosine falls from 1 to 0, so the body starts at the apex and ends on the landing
            // point, gaining speed as it falls.
            body.transform.position = Vector3.Lerp(targetPos, middlePos, Mathf.Cos(dropCounter.Percent() * Mathf.PI / 2));

            if (dropCounter.IsExpired())
            {
                hint.gameObject.SetActive(false);
                body.gameObject.SetActive(false);
                rangeDamage.Activate();
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_bomb_explode, body.gameObject);
                MonoSingleton<SoundManager>.GetInstance().TriggerWarning();
                // Setting disabled stops further Update work while the coroutine waits
                // rangeDamage.durationTime before destroying the object.
                disabled = true;
                dropCounter.Reset(float.MaxValue);

                if (particle)
                {
                    GameObject particleInstance = GameObject.Instantiate(particle);
                    particleInstance.transform.parent = null;
                    particleInstance.transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
                    particleInstance.transform.localScale = Vector3.one;
                }
                particle = null;
                if (OnDestruct != null)
                {
                    EventDelegate.Execute(OnDestruct);
                }

                StartCoroutine(_Destory());
            }
        }
    }
}
