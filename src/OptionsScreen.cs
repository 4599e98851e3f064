using UnityEngine;

/// <summary>
/// Holds an editable copy of the values in Options. Edits stay in this screen and reach Options
/// only when applySettings runs from the Apply button.
/// </summary>
public class OptionsScreen : MonoBehaviour
{
    private ComboBox m_aaComboBoxControl = new ComboBox();

    private Rect m_bounds;

    private GUIContent[] m_aaComboBox;
    private GUIContent[] m_windowModeComboBox;
    private GUIContent[] m_resolutionsComboBox;

    private GUIContent[] m_bloomComboBox;
    private GUIContent[] m_bloomIterationsComboBox;

    private ComboBox m_windowModeComboBoxControl = new ComboBox();
    private ComboBox m_resolutionsComboBoxControl = new ComboBox();
    private ComboBox m_bloomComboBoxControl = new ComboBox();
    private ComboBox m_bloomIterationsComboBoxControl = new ComboBox();

    private GUIStyle m_comboBoxStyle = new GUIStyle();
    
    private float m_sfxVolume;
    private bool m_sfxMuted;

    private float m_musicVolume;
    private bool m_musicMuted;

    private int m_aaQuality;

    private bool m_afEnabled;

    private int m_windowMode;

    private bool m_useNameplates;

    private bool m_confineMouse;

    private int m_resolution;
    private Resolution[] m_resolutionList;

    private int m_bloomQuality;
    private int m_bloomIterations;

    private bool m_useKillText;

    private void Awake()
    {
        //Sound options.
        m_sfxVolume = Options.SfxVolume;
        m_sfxMuted = Options.SfxMuted;

        //Music options.
        m_musicVolume = Options.MusicVolume;
        m_musicMuted = Options.MusicMuted;

        //Anti-alias options.
        m_aaQuality = Options.AntiAliasLevel;
        m_afEnabled = Options.AnisotrophicFiltering;

        //Window options.
        m_windowMode = Options.WindowMode;

        //Mouse options.
        m_confineMouse = Options.ConfineCursor;

        m_bloomQuality = Options.BloomQuality;
        m_bloomIterations = Options.BloomIterations;

        m_useKillText = Options.ShowKillText;

        m_useNameplates = Options.ShowNameplates;

        //Anti-Alias dropdown box content.
        m_aaComboBox = new GUIContent[4];
        // The selected index is Options.AntiAliasLevel itself. A stored value outside 0 to 3 has
        // no label for guiDropDown to show.
        m_aaComboBox[0] = new GUIContent("0x Anti-Alias");
        m_aaComboBox[1] = new GUIContent("2x Anti-Alias");
        m_aaComboBox[2] = new GUIContent("4x Anti-Alias");
        m_aaComboBox[3] = new GUIContent("8x Anti-Alias");

        //Window mode dropdown box content.
        m_windowModeComboBox = new GUIContent[3];
        // The array index is the value stored in Options.WindowMode, so the slots must keep this
        // order. showGui treats index 1 as fullscreen.
        m_windowModeComboBox[2] = new GUIContent("Borderless Window Mode");
        m_windowModeComboBox[0] = new GUIContent("Windowed Mode");
        m_windowModeComboBox[1] = new GUIContent("Fullscreen Mode");

        //Bloom dropdown box content
        m_bloomComboBox = new GUIContent[3];
        m_bloomComboBox[0] = new GUIContent("Off");
        m_bloomComboBox[1] = new GUIContent("Low");
        m_bloomComboBox[2] = new GUIContent("High");

        m_bloomIterationsComboBox = new GUIContent[4];
        // The stored value is the index, one below the count in the label. A stored 0 shows as
        // "Low (1)".
        m_bloomIterationsComboBox[0] = new GUIContent("Low (1)");
        m_bloomIterationsComboBox[1] = new GUIContent("Medium (2)");
        m_bloomIterationsComboBox[2] = new GUIContent("High (3)");
        m_bloomIterationsComboBox[3] = new GUIContent("Godlike (4)");

        // Entries line up one to one with m_resolutionList. The dropdown index is used directly as
        // an index into that array in applySettings.
        m_resolutionsComboBox = new GUIContent[Screen.resolutions.Length];
        m_resolutionList = Screen.resolutions;

        for (int i = 0; i < m_resolutionList.Length; i++)
        {
            m_resolutionsComboBox[i] = new GUIContent(m_resolutionList[i].width + "x" + m_resolutionList[i].height);

            // Screen.width/height is the game window's size, while currentResolution is the
            // display's. One entry can carry both tags. Entries of the same size with different
            // refresh rates each get the tag, and the selection is set once for each of them.
            if (Screen.width == m_resolutionList[i].width && Screen.height == m_resolutionList[i].height)
            {
                //Set index to the one that is currently being used.
                m_resolutionsComboBoxControl.setSelectedItemIndex(i);

                //Inform that this is the current resolution in use.
                m_resolutionsComboBox[i].text += " (Current Resolution)";
            }

            if (Screen.currentResolution.width == m_resolutionList[i].width &&
                Screen.currentResolution.height == m_resolutionList[i].height)
            {
                m_resolutionsComboBox[i].text += " (Screen Resolution)";
            }
        }

        //Set which anti aliasing level is currently being used.
        m_aaComboBoxControl.setSelectedItemIndex(m_aaQuality);

        //Set which window mode is being used.
        m_windowModeComboBoxControl.setSelectedItemIndex(m_windowMode);

        // Open the bloom dropdowns on the stored values, which must be valid indexes into their
        // arrays.
        m_bloomComboBoxControl.setSelectedItemIndex(m_bloomQuality);
        m_bloomIterationsComboBoxControl.setSelectedItemIndex(m_bloomIterations);

        //Visual style for drop down box and button that lists resolutions.
        m_comboBoxStyle.normal.textColor = Color.white;
        m_comboBoxStyle.onHover.background =
            m_comboBoxStyle.hover.background = new Texture2D(2, 2);
        m_comboBoxStyle.padding.left =
            m_comboBoxStyle.padding.right =
            m_comboBoxStyle.padding.top =
            m_comboBoxStyle.padding.bottom = 4;
    }

    /// <summary>
    /// Sets the position of the menu on screen.
    /// </summary>
    /// <param name="a_bounds"></param>
    public void setBounds(Rect a_bounds)
    {
        m_bounds = a_bounds;
    }

    /// <summary>
    /// Renders GUI.
    /// </summary>
    public void showGui()
    {
        //Background box for the form.
        GUI.Box(m_bounds, string.Empty);

        //Set initial position and width/height for all controls.
        Rect rect = m_bounds;
        rect.x += 5;
        rect.y += 5;
        // Left column: half the width minus margins. For a 600-wide form that is 290.
        rect.width = m_bounds.width / 2 - 10;
        rect.height = 20;

        //Sound volume slider.
        m_sfxVolume = guiFloatSlider(rect, "Sound Volume", "Silent", "Deafening", m_sfxVolume);
        rect.y += 40;

        //Sound mute checkbox.
        m_sfxMuted = guiCheckBox(rect, "Mute Sound Effects", m_sfxMuted);
        rect.y += 30;

        //Music volume slider.
        m_musicVolume = guiFloatSlider(rect, "Music Volume", "Muted", "Dubstep", m_musicVolume);
        rect.y += 40;

        //Music mute checkbox.
        m_musicMuted = guiCheckBox(rect, "Mute Music", m_musicMuted);
        rect.y += 40;

        m_useNameplates = guiCheckBox(rect, "Use Nameplates", m_useNameplates);
        rect.y += 40;

        m_useKillText = guiCheckBox(rect, "Show Kill Popup", m_useKillText);
        rect.y += 40;

        //Window mode dropdown box.
        m_windowMode = guiDropDown(rect, m_windowModeComboBoxControl, "Window Mode", m_windowModeComboBox, m_comboBoxStyle);
        rect.y += 50;

        //Mouse confine checkbox.
        if (m_windowMode == 1)
        {
            //Disable the checkbox if we're in fullscreen mode and just set it to false.
            GUI.enabled = false;
            guiCheckBox(rect, "Confine Mouse Cursor", m_confineMouse);
            m_confineMouse = false;
            GUI.enabled = true;
        }
        else
        {
            m_confineMouse = guiCheckBox(rect, "Confine Mouse Cursor", m_confineMouse);
        }
        rect.y += 35;

        //Anti-alias dropdown.
        m_aaQuality = guiDropDown(rect, m_aaComboBoxControl, "Anti-Alias", m_aaComboBox, m_comboBoxStyle);
        rect.y += 50;

        m_bloomQuality = guiDropDown(rect, m_bloomComboBoxControl, "Bloom Quality", m_bloomComboBox, m_comboBoxStyle);
        rect.y += 50;

        m_bloomIterations = guiDropDown(rect, m_bloomIterationsComboBoxControl, "Bloom Iterations", m_bloomIterationsComboBox, m_comboBoxStyle);
        rect.y += 50;

        //Anisotropic filtering checkbox.
        rect.width = m_bounds.width / 2 - 10;
        rect.x = m_bounds.x + 5;
        m_afEnabled = guiCheckBox(rect, "Anisotropic Filtering", m_afEnabled);
        rect.y += 35;

        //Apply settings button.
        if (GUI.Button(new Rect(m_bounds.x + m_bounds.width / 2 + 5, m_bounds.y + m_bounds.height - 40, m_bounds.width / 2 - 10, 30), "Apply Changes"))
        {
            applySettings();
        }
    
        // Second column: back to the top, shifted right by one column width. With x = bounds.x + 5
        // and width 290, it starts at bounds.x + 295.
        rect.y = m_bounds.y + 5;
        rect.x += rect.width;

        //Resolution dropdown.
        m_resolution = guiDropDown(rect, m_resolutionsComboBoxControl, "Screen Resolution", m_resolutionsComboBox, m_comboBoxStyle);
    }

    /// <summary>
    /// Creates a slider that lets the value be between 0.0 and 1.0.
    /// </summary>
    /// <param name="a_dimension">Size and position of the slider.</param>
    /// <param name="a_label">Text above the slider.</param>
    /// <param name="a_leftText">Text under the left part of the slider.</param>
    /// <param name="a_rightText">Text under the right part of the slider.</param>
    /// <param name="a_value">Value that the slider represents (between 0.0 and 1.0).</param>
    /// <returns>Slider value.</returns>
    private float guiFloatSlider(Rect a_dimension, string a_label, string a_leftText, string a_rightText, float a_value)
    {
        //Text above the slider.
        GUI.Label(a_dimension, a_label);
        // Row one holds the title. Row two, 20 lower, holds the end labels and the slider.
        a_dimension.y += 20;

        //Left and right texts below slider.
        GUI.Label(new Rect(a_dimension.x, a_dimension.y, 100, 20), a_leftText);
        GUI.Label(new Rect(a_dimension.x + a_dimension.width - 100, a_dimension.y, 100, 20), a_rightText);

        //Make a slider to let the user choose a value between 0.0 and 1.0.
        a_value = GUI.HorizontalSlider(new Rect(a_dimension.x + 100,
            a_dimension.y + 5, a_dimension.width - 240, 20), a_value, 0.0f, 1.0f);

        //Text between the sliders showing current value.
        GUI.Label(new Rect(a_dimension.x + a_dimension.width / 2,
            a_dimension.y + 15, 100, 20), a_value.ToString());

        //Return the slider value.
        return a_value;
    }

    /// <summary>
    /// Creates a checkbox.
    /// </summary>
    /// <param name="a_dimension">Size and position of the checkbox.</param>
    /// <param name="a_label">Text next to the checkbox.</param>
    /// <param name="a_value">State of the checkbox.</param>
    /// <returns>State of the checkbox.</returns>
    private bool guiCheckBox(Rect a_dimension, string a_label, bool a_value)
    {
        return GUI.Toggle(a_dimension, a_value, a_label);
    }

    /// <summary>
    /// Creates a drop down box.
    /// </summary>
    /// <param name="a_dimension">Size and position of the drop down box.</param>
    /// <param name="a_comboBox">ComboBox containing index of selected item.</param>
    /// <param name="a_label">Label above the drop down.</param>
    /// <param name="a_content">Content of the drop down box.</param>
    /// <param name="a_dropDownStyle">Visual style of the drop down box.</param>
    /// <returns>Index of selected content.</returns>
    private int guiDropDown(Rect a_dimension, ComboBox a_comboBox, string a_label, GUIContent[] a_content,
        GUIStyle a_dropDownStyle)
    {
        //Text above the drop down box.
        GUI.Label(a_dimension, a_label);
        // The label spans the whole row, and the dropdown covers its right half. Width 290 puts
        // the box at x + 145 with width 145.
        a_dimension.width *= .5f;
        a_dimension.x += a_dimension.width;

        //Drop down box.
        return a_comboBox.list(a_dimension,
            a_content[a_comboBox.getSelectedItemIndex()].text, a_content, a_dropDownStyle);
    }

    /// <summary>
    /// Applies options current setting to Options class.
    /// </summary>
    private void applySettings()
    {
        //Sound options.
        Options.SfxVolume = m_sfxVolume;
        Options.SfxMuted = m_sfxMuted;

        //Music options.
        Options.MusicVolume = m_musicVolume;
        Options.MusicMuted = m_musicMuted;

        //Graphics options.
        Options.AntiAliasLevel = m_aaQuality;
        Options.AnisotrophicFiltering = m_afEnabled;

        Options.ShowNameplates = m_useNameplates;
        Options.ShowKillText = m_useKillText;

        //Window options.
        Options.WindowMode = m_windowMode;
        // In showGui the Apply button is handled before the resolution dropdown. This index is
        // therefore the one chosen in the previous GUI pass, and the resolution list must not be
        // empty.
        Options.CurrentResolution = m_resolutionList[m_resolution];

        //Mouse options.
        Options.ConfineCursor = m_confineMouse;

        Options.BloomQuality = m_bloomQuality;
        Options.BloomIterations = m_bloomIterations;

        // The order matters: all values are stored first, then graphics are applied, then the file
        // is saved.
        Options.applyGraphicsOptions();

        Options.saveOptionsFile();

        // This requires a MainMenu in the scene. FindObjectOfType returns null when none exists.
        FindObjectOfType<MainMenu>().recalculateBounds(m_resolutionList[m_resolution]);
    }
}
