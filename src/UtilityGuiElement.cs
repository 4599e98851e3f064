/*
 * Draws a utility's reload bar and ammo count in screen pixels. The constructor sizes a picture at
 * 6% of screen width, placed a_position.x in from the right edge, with its height taken from the
 * texture's aspect ratio, and builds a white label style scaled to screen height. show draws the
 * background at full width, then the foreground cropped to reload progress, then the current and
 * maximum ammo text.
 */
using System;
using UnityEngine;

/// <summary>
/// Utility GuiElement.
/// </summary>
public class UtilityGuiElement
{
    private Texture2D m_reloadTexture;
    private Texture2D m_reloadBgTexture;
    private Rect m_reloadRect;
    private float m_reloadPictureWidth;
    private float m_reloadPictureRatio;
    private Utility m_utility;
    private Rect m_reloadClip;
    private Vector2 m_position;
    private GUIStyle m_ammoLabelStyle;
    private Rect m_ammoLabelRect;

    /// <summary>
    /// Initializes a new Utility Element.
    /// </summary>
    /// <param name="a_utility">
    /// Utility Object.
    /// </param>
    /// <param name="a_position">
    /// position.
    /// </param>
    public UtilityGuiElement( Utility a_utility , Vector2 a_position )
    {
        m_utility= a_utility;
        // Texture coordinates for the foreground; show sets the width each call so only the
        // finished part of the image is drawn.
        m_reloadClip= new Rect( 0, 0, 0, 1 );
        m_reloadBgTexture= m_utility.m_bgPicture;
        m_reloadTexture= m_utility.m_uiPicture;

        m_reloadPictureWidth= Screen.width * 0.06f;
        // Example: at 1920 pixels wide the picture is 115.2 pixels wide and starts at 1804.8 -
        // a_position.x.
        m_position= new Vector2( Screen.width - m_reloadPictureWidth - a_position.x, a_position.y );

        // The ratio comes from the foreground texture, else the background; with neither it stays
        // 0.
        if ( m_reloadTexture != null ) {
            m_reloadPictureRatio= (float) m_reloadTexture.width / m_reloadTexture.height;
            m_reloadRect= new Rect( m_position.x, m_position.y, m_reloadPictureWidth, m_reloadPictureWidth / m_reloadPictureRatio );
        }
        else {
            if ( m_reloadBgTexture != null ) {
                m_reloadPictureRatio= (float) m_reloadBgTexture.width / m_reloadBgTexture.height;
                m_reloadRect= new Rect( m_position.x, m_position.y, m_reloadPictureWidth, m_reloadPictureWidth / m_reloadPictureRatio );
            }
        }

        m_ammoLabelStyle= new GUIStyle();
        m_ammoLabelStyle.normal.textColor= Color.white;
        m_ammoLabelStyle.font= (Font) Resources.Load( "Fonts/VERDANA" );
        // Font size is 20 at 1080 pixels high, rounded to nearest: 720 gives 13.33 + 0.5, floored
        // to 13.
        m_ammoLabelStyle.fontSize= ( int ) Math.Floor( 20 * ((float)Screen.height / 1080) + 0.5 );
        m_ammoLabelStyle.alignment= TextAnchor.UpperLeft;

        // Centres the 40 pixel label vertically on the picture.
        m_ammoLabelRect= new Rect( m_position.x - 30 , a_position.y + m_reloadPictureWidth / m_reloadPictureRatio / 2 - 20 , 200 , 40 );
        // A zero ratio makes the height infinite, so the label falls back to the top of the
        // picture.
        if ( float.IsInfinity( m_ammoLabelRect.y )) {
            m_ammoLabelRect.y= m_position.y;
        }
    }

    /// <summary>
    /// Shows the Gui for the Utility.
    /// </summary>
    public void show()
    {
        if ( m_reloadBgTexture != null ) {
            // The foreground draw narrows the shared rect, so the width is restored first.
            m_reloadRect.width= m_reloadPictureWidth;
            GUI.DrawTexture( m_reloadRect , m_reloadBgTexture );
        }

        if ( m_reloadTexture != null ) {
            // Fraction of reload done: a reload time of 2 with 0.5 remaining gives 0.75; when not
            // reloading it is full.
            float percentageLeft= (m_utility.isReloading()
                    ? 1 - m_utility.getRemainingReloadTime() / m_utility.getReloadTime() : 1);
            m_reloadRect.width= (float) Math.Round(m_reloadPictureWidth * percentageLeft);
            // Matching the texture-coordinate width to the drawn width crops the image instead of
            // squashing it.
            m_reloadClip.width= m_reloadRect.width / m_reloadPictureWidth;
            GUI.DrawTextureWithTexCoords( m_reloadRect , m_reloadTexture, m_reloadClip);
        }

        GuiHelper.printWithOutline( m_ammoLabelRect , m_utility.getCurrentAmmo() + " / " + m_utility.getMaxAmmo() , m_ammoLabelStyle );
    }
}
