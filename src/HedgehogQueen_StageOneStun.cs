/*
 * Holds the queen still for stunTime seconds. Entry restores her damage acceptance angle, makes
 * the body kinematic with zero velocity, marks the hp bar hittable and turns her to face the
 * player's locked header. The update counts the time down and calls UnStun when it crosses zero,
 * and exit marks the hp bar unhittable again.
 */
using UnityEngine;

public class HedgehogQueen_StageOneStun : State<HedgehogQueen_StageOneStun>
{
    float time;
    bool identified;

    public override void OnEnter (BaseState prev)
    {
        identified = false;
        time = manager.GetComponent<HedgehogQueen>().stunTime;
        manager.GetComponent<HedgehogQueen>().acceptDamageEntity.frontDegree = manager.GetComponent<HedgehogQueen>().defaultAcceptDegree;
        manager.GetComponent<HedgehogQueen>().body.bodyType = RigidbodyType2D.Kinematic;
        manager.GetComponent<HedgehogQueen>().body.velocity = Vector2.zero;

        if (manager.GetComponent<HedgehogQueen>().hpBar)
        {
            manager.GetComponent<HedgehogQueen>().hpBar.SetHitable(true);
        }

		manager.GetComponentInChildren<FlipFace>().FaceTo(MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position);
    }

    public override void OnUpdate ()
    {
        // The time > 0 guard makes UnStun fire once, and a stunTime of zero or less never calls
        // it.
        if (time > 0)
        {
            time -= Time.deltaTime;
        
            if (time <= 0)
            {
                manager.GetComponent<HedgehogQueen>().UnStun();
            }
        }
    }

    public override void OnExit (BaseState next)
    {
        if (manager.GetComponent<HedgehogQueen>().hpBar)
        {
            manager.GetComponent<HedgehogQueen>().hpBar.SetHitable(false);
        }
    }
}
