/*
 * Stores an event type as an int, so GameEventType and SystemEventType values share one field.
 */
using UnityEngine;

public class GameEvent
{
    public int type;

    public GameEvent()
    {
    }

    public GameEvent(GameEventType _type)
    {
        type = (int)_type;
    }
    


    public GameEvent(SystemEventType _type)
    {
        type = (int)_type;
    }



}
