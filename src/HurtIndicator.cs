using UnityEngine;

/// <summary>
/// Flashes the screen red when the local player takes damage: each hit adds to the hurt level (DAMAGE_FOR_FULL_FLASH
/// damage fills it), which fades out over FADE_TIME seconds.
/// </summary>
public class HurtIndicator : MonoBehaviour
{
    private const float DAMAGE_FOR_FULL_FLASH = 50;
    private const float FADE_TIME = 1;
    private const float MAX_ALPHA = 0.5f;

    private float m_hurtLevel;
    private Texture2D m_texture;

    /// <summary>
    /// Flashes for a_damage taken.
    /// </summary>
    public void addHurtLevel(float a_damage)
    {
        m_hurtLevel = Mathf.Clamp01(m_hurtLevel + a_damage / DAMAGE_FOR_FULL_FLASH);
    }

    private void Update()
    {
        m_hurtLevel = Mathf.Max(0, m_hurtLevel - Time.deltaTime / FADE_TIME);
    }

    private void OnGUI()
    {
        if (m_hurtLevel <= 0 || Event.current.type != EventType.Repaint)
        {
            return;
        }
        if (m_texture == null)
        {
            m_texture = new Texture2D(1, 1);
            m_texture.name = "HurtIndicator";
        }
        m_texture.SetPixel(0, 0, new Color(1, 0, 0, m_hurtLevel * MAX_ALPHA));
        m_texture.Apply();
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_texture);
    }
}
