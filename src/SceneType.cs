/// <summary>
/// Four scene ids, Scene0 to Scene3, numbered 0 to 3 by default.
/// </summary>
public enum SceneType
{
    Scene0,
    Scene1,
    Scene2,
    Scene3,
}
