/*
 * Shows the splash scene for up to 13 seconds and then loads scene 1; the skip-intro option,
 * Space, Escape, Return or a left click loads it sooner.
 */
using UnityEngine;

public class SplashScript : MonoBehaviour
{
	private const float INTRO_TIME = 13.0f;
	private float m_endTime;

	private void Awake()
	{
		if (Options.SkipIntro){
			Application.LoadLevel(1);
		      
		}
		else
			m_endTime = Time.time + INTRO_TIME;
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space) || 
		    Input.GetKeyDown(KeyCode.Escape) || 
		    Input.GetKeyDown(KeyCode.Return) || 
		    Input.GetKeyDown(KeyCode.Mouse0) || 
		    Time.time > m_endTime)
		{
			Application.LoadLevel(1);
		}
	}
}
