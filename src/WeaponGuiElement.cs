using System;
using UnityEngine;


/// <summary>
/// Class for the GUI elements of a weapon.
/// </summary>
public class WeaponGuiElement
{
    private Texture2D m_reloadTexture;
    private Texture2D m_reloadBgTexture;
    private Rect m_reloadRect;
    private float m_reloadPictureWidth;
    private float m_reloadPictureRatio;
    private Weapon m_weapon;
    private Rect m_reloadClip;
    private Vector2 m_position;
    private GUIStyle m_ammoLabelStyle;
    private Rect m_ammoLabelRect;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_weapon">the weapon of this gui element</param>
    /// <param name="a_position">the position of this element on the display</param>
    public WeaponGuiElement(Weapon a_weapon, Vector2 a_position)
    {
        m_weapon = a_weapon;

        //Instantiate a clipping rect for the reload progress bar
        m_reloadClip = new Rect(0.0f, 0.0f, 0.0f, 1.0f);
        
        //Fill background and front texture of this element
        m_reloadBgTexture = m_weapon.BackgroundPicture;
        m_reloadTexture = m_weapon.UiPicture;

        //Set the position of this element to the specified position
        m_position = a_position;
        
        m_reloadPictureWidth = Screen.width * 0.06f;
        
        //Create the reload picture dimensions
        if (m_reloadTexture != null)
        {
            m_reloadPictureRatio = m_reloadTexture.width / (float)m_reloadTexture.height;

            m_reloadRect = new Rect(m_position.x, m_position.y,
                                    m_reloadPictureWidth, m_reloadPictureWidth / m_reloadPictureRatio);
        }
        else if (m_reloadBgTexture != null)
        {
            m_reloadPictureRatio = m_reloadBgTexture.width / (float)m_reloadBgTexture.height;

            m_reloadRect = new Rect(m_position.x, m_position.y,
                                    m_reloadPictureWidth, m_reloadPictureWidth / m_reloadPictureRatio);
        }
        

        //Create the ammo display meta data
        m_ammoLabelStyle = new GUIStyle();
        m_ammoLabelStyle.normal.textColor = Color.white;
        m_ammoLabelStyle.font = (Font)Resources.Load("Fonts/VERDANA");
        m_ammoLabelStyle.fontSize = (int)(Mathf.Floor(20 * (Screen.height/1080.0f) + 0.5f));
        m_ammoLabelStyle.alignment = TextAnchor.UpperLeft;

        m_ammoLabelRect = new Rect(m_position.x + m_reloadPictureWidth + 30, a_position.y + m_reloadPictureWidth / m_reloadPictureRatio / 2 - 20, 200, 40);
        if (Single.IsInfinity(m_ammoLabelRect.y)) m_ammoLabelRect.y = m_position.y;
    }

    /// <summary>
    /// Displays this GUI element.
    /// </summary>
    public void show()
    {
        //Always display the background texture fully
        if (m_reloadBgTexture != null)
        {
            m_reloadRect.width = m_reloadPictureWidth;
            GUI.DrawTexture(m_reloadRect, m_reloadBgTexture);
        }

        //If there is a foreground texture, it must be partly displayed due to the reloading procedure
        if (m_reloadTexture != null)
        {
            //determine whether or not this weapon is reloading
            float timeCompletion = m_weapon.IsReloading ? 1.0f - (m_weapon.ReloadEndTime - Time.time) / m_weapon.ReloadTime : 1.0f;

            //if the player pressed "R" but didn't complete reloading: only display part of the foreground texture
            m_reloadRect.width = Mathf.Round(m_reloadPictureWidth * timeCompletion);
            m_reloadClip.width = m_reloadRect.width / m_reloadPictureWidth;

            GUI.DrawTextureWithTexCoords(m_reloadRect, m_reloadTexture, m_reloadClip);
        }

        //Draw the ammo display
        GuiHelper.printWithOutline(m_ammoLabelRect, m_weapon.CurrentAmmo + " / " + m_weapon.MaxAmmo, m_ammoLabelStyle);
    }
}
