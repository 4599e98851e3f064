using System;
using UnityEngine;

/// <summary>
/// The button states and aim point of one player. The owner's own buttons are read from the keys set in Options
/// while its controls are enabled, and its aim is the mouse on the plane z = 0; the other clients receive them.
/// </summary>
public class PlayerInputs : Photon.MonoBehaviour
{
    /// <summary>
    /// The player's buttons: Fire1 fires the left weapon, Fire2 the right one, Fire3 the utility, GiveCore delivers cores.
    /// </summary>
    public enum Button
    {
        Fire1,
        Fire2,
        Fire3,
        GiveCore
    }

    /// <summary>
    /// Called with the button and its new state whenever a button changes.
    /// </summary>
    public Action<Button, bool> allListeners;

    private bool[] m_buttons = new bool[Enum.GetValues(typeof(Button)).Length];
    private Vector2 m_mousePosition;

    /// <summary>
    /// On the owner: sends the aim point to the other clients and reads the buttons while the controls are enabled.
    /// </summary>
    public void Update()
    {
        if (!photonView.isMine)
            return;

        if (Camera.main != null)
        {
            Vector2 aim = GameMathHelper.getInstance().rayIntersectionWithZeroZ(Camera.main.ScreenPointToRay(Input.mousePosition));
            if (aim != m_mousePosition)
            {
                m_mousePosition = aim;
                photonView.RPC("setMousePosition", PhotonTargets.Others, aim);
            }
        }

        UserControl control = GetComponent<UserControl>();
        if (control == null || control.enabled)
        {
            setButtonStatus(Button.Fire1, Input.GetKey(Options.PrimaryFire) || Input.GetKey(Options.AltPrimaryFire));
            setButtonStatus(Button.Fire2, Input.GetKey(Options.SecondaryFire) || Input.GetKey(Options.AltSecondaryFire));
            setButtonStatus(Button.Fire3, Input.GetKey(Options.UtilityKey) || Input.GetKey(Options.AltUtilityKey));
            setButtonStatus(Button.GiveCore, Input.GetKey(Options.UseKey) || Input.GetKey(Options.AltUseKey));
        }
    }

    /// <summary>
    /// Sets the state of a button and tells the listeners if it changed.
    /// </summary>
    public void setButtonStatus(Button a_button, bool a_down)
    {
        if (m_buttons[(int)a_button] != a_down)
        {
            m_buttons[(int)a_button] = a_down;
            if (allListeners != null)
                allListeners(a_button, a_down);
        }
    }

    /// <summary>
    /// Releases every button.
    /// </summary>
    public void clearButtonStatuses()
    {
        foreach (Button button in Enum.GetValues(typeof(Button)))
            setButtonStatus(button, false);
    }

    /// <summary>
    /// Whether the button is held down.
    /// </summary>
    public bool isButtonDown(Button a_button)
    {
        return m_buttons[(int)a_button];
    }

    /// <summary>
    /// The point the player aims at, in world coordinates.
    /// </summary>
    public Vector2 getMousePosition()
    {
        return m_mousePosition;
    }

    [RPC]
    private void setMousePosition(Vector2 a_position)
    {
        m_mousePosition = a_position;
    }
}
