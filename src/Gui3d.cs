using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the 3D HUD elements. An element is hidden (the renderers below it switched off) while ElementDisabled is set,
/// and, if it ran this Awake, while the static Disabled is set (in-game menu open, Siege match over). The score screens
/// override Awake, so they stay visible while the HUD is disabled.
/// </summary>
public class Gui3d : MonoBehaviour
{
    private bool m_elementDisabled;
    private bool m_followsDisabled;
    private List<Renderer> m_hiddenRenderers = new List<Renderer>();

    /// <summary>
    /// Hides all HUD elements that follow it while true.
    /// </summary>
    public static bool Disabled { get; set; }

    /// <summary>
    /// Whether this element is hidden: set to hide it on its own; also true while Disabled hides it.
    /// </summary>
    public bool ElementDisabled
    {
        get { return m_elementDisabled || (Disabled && m_followsDisabled); }
        set { m_elementDisabled = value; }
    }

    /// <summary>
    /// Makes this element follow Disabled.
    /// </summary>
    protected virtual void Awake()
    {
        m_followsDisabled = true;
    }

    /// <summary>
    /// Hides the element's renderers, or shows again those it hid.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (ElementDisabled)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                if (r.enabled)
                {
                    r.enabled = false;
                    m_hiddenRenderers.Add(r);
                }
            }
        }
        else if (m_hiddenRenderers.Count > 0)
        {
            foreach (Renderer r in m_hiddenRenderers)
            {
                if (r != null)
                {
                    r.enabled = true;
                }
            }
            m_hiddenRenderers.Clear();
        }
    }
}
