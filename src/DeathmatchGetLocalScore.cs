/*
 * Shows a score on the attached TextMesh each frame once the current game mode is a Deathmatch;
 * any other mode hides the parent object and removes this component.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class DeathmatchGetLocalScore : MonoBehaviour
{
	private Deathmatch m_gameMode;
	private TextMesh m_textMesh;

	private void Awake()
	{
		m_textMesh = GetComponent<TextMesh>();
		assignGameMode();
	}

	private void Update()
	{
		if(m_gameMode == null)
		{
			assignGameMode();
		} 
		else if(m_gameMode != null)
		{
			// When the local player leads, the entry at index 1 of the score screen is shown
			// instead, or "--" if there is none.
			if(m_gameMode.getLeader() == m_gameMode.getLocalPlayer())
			{
				PlayerScore myScore = m_gameMode.m_scoreScreen.getScoreFromIndex(1);
				if(myScore != null)
				{
					m_textMesh.text = myScore.getStatInt(PlayerScore.Stat.Score).ToString();
				}
				else
				{
					m_textMesh.text = "--";
				}
			}
			else
			{
				m_textMesh.text = m_gameMode.getLocalPlayerScore().ToString();
			}
		}
	}

	private void assignGameMode()
	{
		try {
			m_gameMode = (Deathmatch) ServerData.CurrentGameMode;
		} catch (InvalidCastException) {
			transform.parent.gameObject.SetActive(false);
			Destroy(this);
		}
	}
}
