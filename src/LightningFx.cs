using UnityEngine;

/// <summary>
/// A short lightning flash between two points, drawn as a line, that removes its GameObject when its time is up.
/// Created from Lua through LightningFxWrapper.
/// </summary>
public class LightningFx : MonoBehaviour
{
    /// <summary>Shortest length of a lightning whose end is chosen at random.</summary>
    public float m_minLength = 1.0f;
    /// <summary>Longest length of a lightning whose end is chosen at random.</summary>
    public float m_maxLength = 3.0f;
    /// <summary>Seconds the lightning is shown.</summary>
    public float m_lifeTime = 0.2f;
    /// <summary>Width of the line.</summary>
    public float m_width = 0.1f;

    private Vector3 m_startPosition;
    private Vector3 m_endPosition;
    private LineRenderer m_line;
    private float m_endTime;

    void Awake()
    {
        m_endTime = Time.time + m_lifeTime;
    }

    void Update()
    {
        if (Time.time >= m_endTime)
            Destroy(gameObject);
    }

    /// <summary>
    /// Sets where the lightning starts.
    /// </summary>
    public void setStartPosition(Vector3 a_position)
    {
        m_startPosition = a_position;
        updateLine();
    }

    /// <summary>
    /// Sets where the lightning ends.
    /// </summary>
    public void setEndPosition(Vector3 a_position)
    {
        m_endPosition = a_position;
        updateLine();
    }

    /// <summary>
    /// Shortest length of a lightning whose end is chosen at random.
    /// </summary>
    public float getMinLength()
    {
        return m_minLength;
    }

    /// <summary>
    /// Longest length of a lightning whose end is chosen at random.
    /// </summary>
    public float getMaxLength()
    {
        return m_maxLength;
    }

    private void updateLine()
    {
        if (m_line == null)
        {
            m_line = this.GetOrAddComponent<LineRenderer>();
            m_line.SetVertexCount(2);
            m_line.SetWidth(m_width, m_width);
        }
        m_line.SetPosition(0, m_startPosition);
        m_line.SetPosition(1, m_endPosition);
    }
}
