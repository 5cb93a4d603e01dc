/*
 * A collectible that applies its effect when eaten, unless it is already disabled or the player is
 * dead, and then disables and destroys itself. HitPoint heals one point, Refill restores to the
 * limit, and Invicible calls Boost.
 */
using UnityEngine;

public class Pickup : Food
{
    public int parameter;
    void Awake()
    {
        GameLayerSet.SetLayer(gameObject, GameLayer.GameFood);
    }
    public override void OnEat(Header header)
    {
        if (disabled)
        {
            return;
        }
        if(MonoSingleton<Player>.GetInstance().isDead)
        {
            return;
        }
        Debug.Log("DLC Eat " + gameObject.name);
        if(type == FoodType.HitPoint)
        {
            MonoSingleton<Player>.GetInstance().Recover(1, gameObject);
        }
        if(type == FoodType.Refill)
        {
            // Raises max hit points to the limit first, so the heal by the limit that follows
            // fills them.
            MonoSingleton<Player>.GetInstance().maxHitPoint = MonoSingleton<Player>.GetInstance().maxHitPointLimit;
            MonoSingleton<Player>.GetInstance().Recover(MonoSingleton<Player>.GetInstance().maxHitPointLimit, gameObject);
        }
        if(type == FoodType.Invicible)
        {
            MonoSingleton<Player>.GetInstance().Boost();
        }
        // Set before Destroy, which removes the object only at the end of the frame, so a second
        // OnEat in the same frame returns early.
        disabled = true;
        Destroy(gameObject);
    }
}
