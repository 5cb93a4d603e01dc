/*
 * Waits idleTime seconds after setting the idle face, then hands control to BearBoss_Dash, which
 * starts the next dash, attack and stun cycle.
 */
using IXSANIX;
using UnityEngine;

public class BearBoss_Idle : State<BearBoss_Idle>
{
    private float time;

    public override void OnEnter(BaseState prev)
    {
        manager.GetComponent<BearBoss>().ChageFace(BearState.IDLE);

        time = manager.GetComponent<BearBoss>().idleTime; 
    }

    public override void OnUpdate()
    {
        time -= Time.deltaTime;
        if(time <= 0f) 
        {
            manager.GoToState<BearBoss_Dash>();
        }
    }

    public override void OnExit(BaseState next)
    {
        
    }
}
