using UnityEngine;

/// <summary>
/// Shows the health of an entity on the NumberBar of its object (bar length and value text).
/// </summary>
public class EntityHealthBar : MonoBehaviour
{
    /// <summary>
    /// The entity whose health is shown.
    /// </summary>
    public DamageableEntity m_entity;

    private NumberBar m_bar;

    /// <summary>
    /// Copies the entity's health to the bar.
    /// </summary>
    public virtual void Update()
    {
        if (m_bar == null)
        {
            m_bar = this.GetOrAddComponent<NumberBar>();
        }
        if (m_entity == null)
        {
            return;
        }
        if (m_entity.getMaxHealth() > m_bar.MinValue)
        {
            m_bar.MaxValue = m_entity.getMaxHealth();
        }
        m_bar.CurrentValue = Mathf.Clamp(m_entity.getCurrentHealth(), m_bar.MinValue, m_bar.MaxValue);
    }
}
