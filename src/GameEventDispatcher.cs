/*
 * Dispatches its configured GameEventType through GameEventSystem when Dispatch is called, and
 * does nothing for None. Copy takes the event type from another object's dispatcher.
 */
using UnityEngine;

public class GameEventDispatcher : CopyableBase
{
    public GameEventType dispatchOn = GameEventType.None;

    public void Dispatch()
    {
        if (dispatchOn != GameEventType.None)
        {

            Debug.Log("Dispatch Event " + dispatchOn);

            Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(dispatchOn));
        }
    }


    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);

        if (copy)
        {
            GameEventDispatcher dispatcher = copy.GetComponent<GameEventDispatcher>();

             if(dispatcher)
            {
                this.dispatchOn = dispatcher.dispatchOn;
            }
        }

    }
}
