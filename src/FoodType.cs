/// <summary>
/// Food kinds Cat, Dog and Both, plus the HitPoint, Refill and Invicible pickups.
/// </summary>
public enum FoodType
{
    Cat,
    Dog,
    Both,
    HitPoint,
    Refill,
    Invicible,
}
