/// <summary>
/// The seven bear states, IDLE through DEAD, numbered 0 to 6 by default.
/// </summary>
public enum BearState
{
    IDLE,
    PREPARE,
    DASH,
    ATTACK,
    STUN,
    HURT,
    DEAD,
}
