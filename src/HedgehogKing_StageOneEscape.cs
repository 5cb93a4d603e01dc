/*
 * Drives the king's escape. On entry it sends the path follower toward its exit node at exit
 * speed, shields the king and rolls the hedgehog. Each frame it then plays a wind-up that pushes
 * the body back along the reversed path direction and returns it over prepareTime. When that
 * counter expires, the path is unpaused and high speed is switched on, and later frames disable
 * the archer component. Once the path follower reports the exit reached, the whole game object is
 * destroyed.
 */
using UnityEngine;

public class HedgehogKing_StageOneEscape : State<HedgehogKing_StageOneEscape>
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
        Debug.Log("HedgehogKing Escape");
        manager.GetComponent<HedgehogKing>().pathEntity.enabled = true;
        manager.GetComponent<HedgehogKing>().pathEntity.exitNode.canReach = true;
        manager.GetComponent<HedgehogKing>().pathEntity.speed = manager.GetComponent<HedgehogKing>().pathEntity.exitSpeed;
        manager.GetComponent<HedgehogKing>().pathEntity.MoveToExit(manager.GetComponent<HedgehogKing>().pathEntity.exitNode);
        manager.GetComponent<HedgehogKing>().Shield();
        manager.GetComponent<Hedgehog>().Roll();
        prepareTime = new Counter(manager.GetComponent<HedgehogKing>().prepareTime);
        prepareTime.Clamp();
        // originalPos anchors the wind-up, so each frame sets the position from it instead of
        // adding offsets that would pile up.
        originalPos = manager.transform.position;
        prepareDistance = manager.GetComponent<HedgehogKing>().prepareDistance;
        UpdateRollDirection();
    }

    /// <summary>
    /// Sorts the current path direction into a dominant axis, and a component must exceed 0.8 in
    /// magnitude to count, so a diagonal such as (0.7, 0.7) sets no flag and gives no spin. isUp is
    /// set for negative y and isDown for positive y.
    /// </summary>
    public void UpdateRollDirection()
    {
        Vector3 direction = manager.GetComponent<HedgehogKing>().pathEntity.GetDirection();
        isLeft = (direction.x < 0) && Mathf.Abs(direction.x) > 0.8f;
        isRight = (direction.x > 0) && Mathf.Abs(direction.x) > 0.8f;
        isUp = (direction.y < 0) && Mathf.Abs(direction.y) > 0.8f;
        isDown = (direction.y > 0) && Mathf.Abs(direction.y) > 0.8f;
    }

    /// <summary>
    /// Spins the enemy entity about z by spinSpeed times ratio degrees per second: left and up add
    /// angle, right and down subtract it. With spinSpeed 360 and ratio 0.5 at 60 fps, each frame
    /// turns 3 degrees.
    /// </summary>
    public void UpdateRoll(float ratio)
    {
        if (isLeft)
        {
            manager.GetComponent<HedgehogKing>().enemyEntity.transform.localEulerAngles += new Vector3(0f, 0f, Time.deltaTime * manager.GetComponent<HedgehogKing>().spinSpeed * ratio);
        }

        if (isRight)
        {
            manager.GetComponent<HedgehogKing>().enemyEntity.transform.localEulerAngles -= new Vector3(0f, 0f, Time.deltaTime * manager.GetComponent<HedgehogKing>().spinSpeed * ratio);
        }
        
        if (isUp)
        {
			manager.GetComponent<HedgehogKing>().enemyEntity.transform.localEulerAngles += new Vector3(0f, 0f, Time.deltaTime * manager.GetComponent<HedgehogKing>().spinSpeed * ratio);
        }

        if (isDown)
        {
			manager.GetComponent<HedgehogKing>().enemyEntity.transform.localEulerAngles -= new Vector3(0f, 0f, Time.deltaTime * manager.GetComponent<HedgehogKing>().spinSpeed * ratio);
        }
    }

    public override void OnUpdate ()
    {
        // The return stops the update from touching components after destruction has been
        // requested.
        if (manager.GetComponent<HedgehogKing>().pathEntity.reached)
        {
            Object.Destroy(manager.gameObject);
            return;
        }

        if (prepareTime.IsExpired())
        {
            manager.GetComponent<HedgehogKing>().archerEntity.enabled = false;
        }
        else
        {
            prepareTime.Tick(Time.deltaTime);
            // The offset follows sin(pi * Percent): it is zero when Percent is 0 or 1 and reaches
            // prepareDistance at 0.5, so with prepareDistance 1 the body sits one unit behind
            // originalPos at mid wind-up.
            manager.transform.position = originalPos + manager.GetComponent<HedgehogKing>().pathEntity.GetReversedDirection() * prepareDistance * Mathf.Sin(Mathf.PI * prepareTime.Percent());

            // Checked again after ticking, so the launch happens on the same frame the wind-up
            // ends rather than one frame later.
            if (prepareTime.IsExpired())
            {
                manager.GetComponent<HedgehogKing>().pathEntity.paused = false;
                manager.GetComponent<HedgehogKing>().HighSpeed(true);
            }
        }
    }

    public override void OnExit (BaseState next)
    {
    }
}
