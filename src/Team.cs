/// <summary>
/// The teams an entity can belong to. Unteamed, NoTeam and None all name the same "no team" value, 0.
/// </summary>
public enum Team
{
    Unteamed = 0,
    NoTeam = 0,
    None = 0,
    Cube,
    Prism
}
