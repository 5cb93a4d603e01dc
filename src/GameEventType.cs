/// <summary>
/// Game event ids: None at 0, followed by three part events.
/// </summary>
public enum GameEventType
{
    None = 0,
    Part_Common_FlagDisappear,
    Part_Common_FlagDisappear_Instant,
    Part_L08_SmallBeeDead,
}
