/// <summary>
/// Nine layer names, Performance through GameUI, numbered 0 to 8 by default.
/// </summary>
public enum GameLayer
{
    Performance,
    GameDecorate,
    GameDecal,
    GameDevice,
    GameDeskEntity,
    GameFood,
    Creature3,
    GameParticle,
    GameUI,
}
