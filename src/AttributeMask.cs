/// <summary>
/// Four stage bits with the values 2 to 16, which can be combined because the enum is marked Flags.
/// </summary>
[System.Flags]
public enum AttributeMask
{
    None = 0,
    Stage1 = 2,
    Stage2 = 4,
    Stage3 = 8,
    Stage4 = 16,
}
