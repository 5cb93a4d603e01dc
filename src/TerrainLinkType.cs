/// <summary>
/// Four link kinds: entering or exiting, on the left or right.
/// </summary>
public enum TerrainLinkType
{
    EnterLeft,
    EnterRight,
    ExitLeft,
    ExitRight,
}
