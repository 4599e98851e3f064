using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kill feed of a match, on the game mode's object: the master reports each player death to all clients, which
/// show the last few kills in the top right corner for a few seconds (while Options.ShowKillText is on).
/// </summary>
public class FragScroller : Photon.MonoBehaviour
{
    private const int MAX_LINES = 5;
    private const float LINE_DURATION = 6;
    private const float LINE_HEIGHT = 22;
    private const float WIDTH = 400;

    private List<string> m_lines = new List<string>();
    private List<float> m_endTimes = new List<float>();
    private bool m_listening;
    private GUIStyle m_style = new GUIStyle();

    private void Awake()
    {
        if (PhotonNetwork.isMasterClient || PhotonNetwork.offlineMode)
        {
            DamageableEntity.onAnyLethal.AddLast(onEntityDeath);
            m_listening = true;
        }
        m_style.alignment = TextAnchor.UpperRight;
        m_style.normal.textColor = Color.white;
    }

    private void OnDestroy()
    {
        if (m_listening)
        {
            DamageableEntity.onAnyLethal.Remove(onEntityDeath);
        }
    }

    private void onEntityDeath(Player a_killer, DamageableEntity a_victim, string a_source)
    {
        if (a_victim is Player)
        {
            photonView.RPC("addFrag", PhotonTargets.All, a_killer == null ? string.Empty : a_killer.name, a_victim.name);
        }
    }

    /// <summary>
    /// Adds the line of one kill; an empty killer name (or the victim's own) is a death without a killer.
    /// </summary>
    [RPC]
    public void addFrag(string a_killerName, string a_victimName)
    {
        m_lines.Add(a_killerName.Length == 0 || a_killerName == a_victimName ? a_victimName + " died" : a_killerName + " killed " + a_victimName);
        m_endTimes.Add(Time.time + LINE_DURATION);
        if (m_lines.Count > MAX_LINES)
        {
            m_lines.RemoveAt(0);
            m_endTimes.RemoveAt(0);
        }
    }

    private void OnGUI()
    {
        while (m_endTimes.Count > 0 && m_endTimes[0] <= Time.time)
        {
            m_lines.RemoveAt(0);
            m_endTimes.RemoveAt(0);
        }
        if (!Options.ShowKillText)
        {
            return;
        }
        for (int i = 0; i < m_lines.Count; i++)
        {
            GuiHelper.printWithOutline(new Rect(Screen.width - WIDTH - 10, 10 + i * LINE_HEIGHT, WIDTH, LINE_HEIGHT), m_lines[i], m_style);
        }
    }
}
