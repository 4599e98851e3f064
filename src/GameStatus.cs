/// <summary>
/// The stages of a match; a game mode starts NotStarted, counts down, plays (Started) and shows its result (Ended).
/// </summary>
public enum GameStatus
{
    NotStarted = 0,
    Started,
    Ended
}
