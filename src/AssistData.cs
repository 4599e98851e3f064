/// <summary>
/// The damage one player has dealt to another since the victim's last death; used for assists.
/// </summary>
public class AssistData
{
    private Player m_player;
    private float m_damage;

    /// <summary>
    /// Creates an entry for a player who damaged the owner of the list.
    /// </summary>
    public AssistData(Player a_inflicter, float a_damage)
    {
        m_player = a_inflicter;
        m_damage = a_damage;
    }

    /// <summary>
    /// The player who dealt the damage.
    /// </summary>
    public Player getPlayer()
    {
        return m_player;
    }

    /// <summary>
    /// Adds further damage from the same player.
    /// </summary>
    public void addDamage(float a_damage)
    {
        m_damage += a_damage;
    }
}
