/// <summary>
/// Twelve face states, Normal through Dead, numbered 0 to 11 by default.
/// </summary>
public enum HeaderFace
{
    Normal,
    Idle,
    Eat,
    Happy,
    Unhappy,
    Angry,
    Tired,
    Exhaust,
    Hit,
    Hurt,
    Lock,
    Dead,
}
