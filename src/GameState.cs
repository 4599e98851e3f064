/// <summary>
/// Game state values shared with the lobby, such as the room property "gameMode".
/// </summary>
public static class GameState
{
    /// <summary>
    /// The game modes as stored in the room property "gameMode".
    /// </summary>
    public enum GameMode
    {
        DEATH_MATCH = 0,
        ORBITAL_WARFARE = 1
    }
}
