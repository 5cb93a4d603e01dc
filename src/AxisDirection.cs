/// <summary>
/// The four directions UP, DOWN, LEFT and RIGHT, valued 0 to 3 by default.
/// </summary>
public enum AxisDirection
{
    UP,
    DOWN,
    LEFT,
    RIGHT,
}
