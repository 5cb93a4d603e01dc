/*
 * Runs the king's move phase. A random path node is chosen, but the follower is held paused while
 * the shielded, rolled hedgehog plays the same sine wind-up as the escape state, with face
 * flipping off. When the wind-up ends, the path resumes at high speed and flipping is restored.
 * Each frame marks the enemy and hp bar unhittable, and once the node is reached the king
 * unshields and hands over to the attack state.
 */
using UnityEngine;

public class HedgehogKing_StageOneMove : State<HedgehogKing_StageOneMove>
{
    Counter prepareTime;
    Vector3 originalPos;
    float prepareDistance;

    bool isLeft;
    bool isRight;
    bool isUp;
    bool isDown;

    public override void OnEnter (BaseState prev)
    {
        manager.GetComponent<HedgehogKing>().pathEntity.enabled = true;
        manager.GetComponent<HedgehogKing>().pathEntity.MoveToRandomNode();
        // Paused right after the node is picked, so the body stays put during the wind-up; it is
        // unpaused only when prepareTime expires.
        manager.GetComponent<HedgehogKing>().pathEntity.paused = true;
        manager.GetComponent<HedgehogKing>().Shield();
        manager.GetComponent<Hedgehog>().Roll(true);
        prepareTime = new Counter(manager.GetComponent<HedgehogKing>().prepareTime);
        prepareTime.Clamp();
        originalPos = manager.transform.position;
        prepareDistance = manager.GetComponent<HedgehogKing>().prepareDistance;
		manager.GetComponentInChildren<FlipFace>().enabled = false;
    }

    public override void OnUpdate ()
    {
        // Hittability is forced off on every frame of this state, and the null checks let either
        // reference be missing.
        if (manager.GetComponent<HedgehogKing>().enemyEntity)
        {
            manager.GetComponent<HedgehogKing>().enemyEntity.hitable = false;
        }
        
        if (manager.GetComponent<HedgehogKing>().hpBar)
        {
            manager.GetComponent<HedgehogKing>().hpBar.SetHitable(false);
        }

        if (prepareTime.IsExpired())
        {
            // Arrival is only checked after the wind-up, so the attack state cannot start in the
            // middle of it.
            if (manager.GetComponent<HedgehogKing>().pathEntity.reached)
            {
                manager.GetComponent<HedgehogKing>().UnShield();
                manager.GoToState<HedgehogKing_StageOneAttack>();
                return;
            }
            else
            {
            	manager.GetComponent<HedgehogKing>().archerEntity.enabled = false;
            }
        }
        else
        {
            manager.GetComponent<Hedgehog>().Roll();
            prepareTime.Tick(Time.deltaTime);
            manager.transform.position = originalPos + manager.GetComponent<HedgehogKing>().pathEntity.GetReversedDirection() * prepareDistance * Mathf.Sin(Mathf.PI * prepareTime.Percent());

            if (prepareTime.IsExpired())
            {
                manager.GetComponent<HedgehogKing>().pathEntity.paused = false;
                manager.GetComponent<HedgehogKing>().HighSpeed(true);
                manager.GetComponentInChildren<FlipFace>().enabled = true;
            }
        }
    }

    public override void OnExit (BaseState next)
    {
		// Undoes what this state set up, so the next state starts with the archer on, the path
		// follower off, normal speed and the king facing the player's locked header.
		manager.GetComponent<HedgehogKing>().archerEntity.enabled = true;
        manager.GetComponent<HedgehogKing>().pathEntity.enabled = false;
        manager.GetComponent<HedgehogKing>().HighSpeed(false);
		manager.GetComponentInChildren<FlipFace>().FaceTo(MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position);
    }
}
