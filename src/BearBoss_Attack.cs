/*
 * Runs the bear boss's attack state. On entry it sets the PREPARE face and copies two countdowns
 * from the BearBoss component: one to the strike and one to leaving the state. Each frame both
 * count down, and the hint shows during the last 0.7 s before the strike. The strike fires once,
 * and when the second countdown ends control passes to BearBoss_Stun.
 */
using IXSANIX;
using UnityEngine;

public class BearBoss_Attack : State<BearBoss_Attack>
{     
    private float prepareTime;
    private float time;

    public override void OnEnter(BaseState prev)
    {
        manager.GetComponent<BearBoss>().ChageFace(BearState.PREPARE);
        prepareTime = manager.GetComponent<BearBoss>().attackPrepareTime;
        time = manager.GetComponent<BearBoss>().attackTime;
    }

    public override void OnUpdate()
    {
        prepareTime -= Time.deltaTime;
        time -= Time.deltaTime;
        // For example, with an attackPrepareTime of 1 s the hint appears after 0.3 s; once
        // prepareTime is parked at int.MaxValue below, this test stays false.
        if(prepareTime < 0.7f && manager.GetComponent<BearBoss>().hint)
        {
            manager.GetComponent<BearBoss>().hint.gameObject.SetActive(true);
        }
        if (prepareTime <= 0f)
        {
            // Pushing the countdown far out makes this block run only once per entry.
            prepareTime = int.MaxValue;
            manager.GetComponent<BearBoss>().ChageFace(BearState.ATTACK);

            MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_SpurPipe_Hit");
            if (manager.GetComponent<BearBoss>().attackParticle)
            {
                GameObject effect = manager.GetComponent<BearBoss>().attackParticle;
                effect.SetActive(true);
                if (effect)
                {
                    ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
                    if (particles != null)
                    {
                        for (int i = 0; i < particles.Length; i++)
                        {
                            // Stopping before playing restarts each child system from its
                            // beginning, even if it was still running.
                            particles[i].Stop(true);
                            particles[i].Play(true);
                        }
                    }
                }
            } 
            manager.GetComponent<BearBoss>().rangeDamage.Activate();
            if (manager.GetComponent<BearBoss>().hint)
            {
                manager.GetComponent<BearBoss>().hint.gameObject.SetActive(false);
            }

        }
        if(time <= 0f)
        {
            manager.GoToState<BearBoss_Stun>();
        }
    }

    public override void OnExit(BaseState next)
    {
        if (manager.GetComponent<BearBoss>().hint)
        {
            manager.GetComponent<BearBoss>().hint.gameObject.SetActive(false);
        }
    }
}
