/// <summary>
/// Two terrain kinds, Enter (0) and Exit (1).
/// </summary>
public enum TerrainType
{
    Enter,
    Exit,
}
