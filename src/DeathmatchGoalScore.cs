/*
 * Keeps the attached TextMesh showing the Deathmatch score limit, retrying the lookup each frame
 * while the game mode is null.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class DeathmatchGoalScore : MonoBehaviour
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
			m_textMesh.text = m_gameMode.ScoreLimit.ToString();
		}
	}
	
	private void assignGameMode()
	{
		try {
			m_gameMode = (Deathmatch) ServerData.CurrentGameMode;
		} catch (InvalidCastException) {
			// A mode that is not a Deathmatch makes the cast throw, so the parent display is
			// hidden and this component removed.
			transform.parent.gameObject.SetActive(false);
			Destroy(this);
		}
	}
}
