/*
 * Offers the scenes whose names start with "tp_" as target practice maps and, when Start is
 * pressed with one selected, starts a network server and loads it. setBounds must run before
 * showGui, since it lays out the description on the left half and the map list on the right half.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class TargetPracticeMenu : MonoBehaviour
{
    private Rect m_bounds;

    private List<string> m_tpLevels = new List<string>();

    private Rect m_levelListRect;

    private Rect m_leftColumnRect;

    private string m_selectedLevel;

    public TargetPracticeMenu() : base()
    {
    }

    private void Awake()
    {
        string[] scenes = FindObjectOfType<ReadSceneNames>().m_scenes;

        foreach (string scene in scenes.Where(x => x.StartsWith("tp_")))
        {
            m_tpLevels.Add(scene);
        }

        // The first matching scene is preselected; with none, m_selectedLevel stays null and Start
        // does nothing.
        if (m_tpLevels.Count > 0)
        {
            m_selectedLevel = m_tpLevels[0];
        }
    }

    public void setBounds(Rect a_bounds)
    {
        m_bounds = a_bounds;

        // Each half loses 20 pixels, so an 800-wide bounds gives 380-wide list buttons starting
        // 405 to the right of bounds.x.
        float width = a_bounds.width / 2 - 20;

        //Level list for all the single player levels.
        m_levelListRect = new Rect(a_bounds.x + a_bounds.width / 2 + 5, a_bounds.y + 5, width, 20);
        
        m_leftColumnRect = m_bounds;
        m_leftColumnRect.x += 5;
        m_leftColumnRect.y += 5;
        m_leftColumnRect.width /= 2;
        m_leftColumnRect.height = 30;
    }

    public void showGui()
    {
        //Background for the form.
        GUI.Box(m_bounds, string.Empty);
        
        GuiHelper.printWithOutline(m_leftColumnRect, 
            "In target practice you race against the clock to kill " +
            "all the targets that are available on the level. Test your #MLG360{NoScope} skills in this mode!");

        Rect buttonRect = m_leftColumnRect;
        buttonRect.y += 60;
        buttonRect.x += 20;
        buttonRect.width /= 3;

        if (GUI.Button(buttonRect, "Start") && !string.IsNullOrEmpty(m_selectedLevel))
        {
            Network.InitializeServer(0, 1337, false);

            string[] scenes = FindObjectOfType<ReadSceneNames>().m_scenes;

            // The level prefix is the selected scene's index in the full scene list, not in the
            // tp_ list; if the scene is absent, no prefix is set.
            for (int i = 0; i < scenes.Length; i++)
            {
                if (scenes[i] == m_selectedLevel)
                {
                    Network.SetLevelPrefix(i);
                    break;
                }
            }

            Application.LoadLevel(m_selectedLevel);
        }

        // Each button moves the list rect down 20 pixels, so its starting y is saved and restored
        // to keep the list from drifting on later frames.
        float previousY = m_levelListRect.y;
        GuiHelper.printWithOutline(m_levelListRect, "Select Map");

        foreach (string tpLevel in m_tpLevels)
        {
            m_levelListRect.y += 20;

            if (GUI.Button(m_levelListRect, (tpLevel == m_selectedLevel ? "-> " : "")  + tpLevel))
            {
                m_selectedLevel = tpLevel;
            }
        }

        m_levelListRect.y = previousY;
    }
}
