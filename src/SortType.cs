/// <summary>
/// Orderings: none, or by X, Y or clockwise, each also reversed.
/// </summary>
public enum SortType
{
    None,
    ByXPosition,
    ByXPositionReverse,
    ByYPosition,
    ByYPositionReverse,
    ByClockWise,
    ByClockWiseReverse,
}
