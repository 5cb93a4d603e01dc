/*
 * Holds the bear boss stunned for stunTime. Entry makes it hitable, marks the hp bar, swaps the
 * hit sound and shows the stun particle. Exit undoes this before Idle resumes.
 */
using IXSANIX;
using UnityEngine;

public class BearBoss_Stun : State<BearBoss_Stun>
{
    private float time;

    public override void OnEnter(BaseState prev)
    {
        manager.GetComponent<BearBoss>().ChageFace(BearState.STUN);

        time = manager.GetComponent<BearBoss>().stunTime;

        manager.GetComponent<BearBoss>().enemyEntity.hitable = true;
        manager.GetComponent<BearBoss>().enemyEntity.hpBar.SetHitable(true);
        manager.GetComponent<BearBoss>().enemyEntity.SE_enemy_hit = "Play_PA_Enemy";
        manager.GetComponent<BearBoss>().stunParticle.gameObject.SetActive(true);
    }

    public override void OnUpdate()
    {
        time -= Time.deltaTime;
        if(time <= 0f)
        {
            manager.GoToState<BearBoss_Idle>();
        }
    }
    
    /// <summary>
    /// Zeroing time makes the next OnUpdate move to BearBoss_Idle, ending the stun early.
    /// </summary>
    public void Finish()
    {
        time = 0f;
    }

    public override void OnExit(BaseState next)
    {
        // The hitable flag, the hp bar and the hit sound are restored only when stunParticle is
        // set.
        if(manager.GetComponent<BearBoss>().stunParticle)
        {
            manager.GetComponent<BearBoss>().enemyEntity.hitable = false;
            manager.GetComponent<BearBoss>().enemyEntity.hpBar.SetHitable(false);
            manager.GetComponent<BearBoss>().stunParticle.gameObject.SetActive(false);
            manager.GetComponent<BearBoss>().enemyEntity.SE_enemy_hit = "Play_PA_Enemy_Undead";
        }
    }
}
