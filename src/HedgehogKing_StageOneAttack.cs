/*
 * Runs the hedgehog king's stage-one shooting pause. The archer entity is enabled and reset on
 * entry and disabled on exit. After stopTime, plus any extensions, the state moves to
 * HedgehogKing_StageOneMove.
 */
using IXSANIX;
using UnityEngine;

public class HedgehogKing_StageOneAttack : State<HedgehogKing_StageOneAttack>
{
    private float time;
    private float hurtExtent;

    public override void OnEnter(BaseState prev)
    {
        // The king becomes hitable here only when it has an hp bar and no shield.
        if (manager.GetComponent<HedgehogKing>().hpBar && !manager.GetComponent<HedgehogKing>().inShield)
        {
            manager.GetComponent<HedgehogKing>().enemyEntity.hitable = true;
            manager.GetComponent<HedgehogKing>().hpBar.SetHitable(true);
        }
        manager.GetComponent<HedgehogKing>().archerEntity.enabled = true;
        manager.GetComponent<HedgehogKing>().archerEntity.Reset();
        time = manager.GetComponent<HedgehogKing>().stopTime;
        hurtExtent = manager.GetComponent<HedgehogKing>().hurtPrepareTime;
    }

    public override void OnUpdate()
    {
        time -= Time.deltaTime;
        // The count is chosen every frame, so a shield gained or lost mid-state changes it at
        // once.
        manager.GetComponent<HedgehogKing>().archerEntity.bulletCount = manager.GetComponent<HedgehogKing>().inShield ? manager.GetComponent<HedgehogKing>().bulletCountInShield : manager.GetComponent<HedgehogKing>().bulletCount;
        if (time < 0f)
        {
            manager.GoToState<HedgehogKing_StageOneMove>();
        }
    }

    public void Extend()
    {
        // Lengthens the stay; for example, 1 s left with a hurtPrepareTime of 0.5 becomes 1.5 s.
        time += hurtExtent;
    }

    public override void OnExit(BaseState next)
    {
        manager.GetComponent<HedgehogKing>().archerEntity.enabled = false;
    }
}
