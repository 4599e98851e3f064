/*
 * Fades the renderer material's "_color" between two colors over time. fadeToColor and fadeBetween
 * record the colors and the start and end times, and Update blends the colors each frame once the
 * start time has passed.
 */
using UnityEngine;

public class ImageColor : MonoBehaviour
{
	private float m_fadeTime;
	private Color m_fromColor;
	private Color m_targetColor;
	private float m_fadeStartTime; 
	private float m_fadeDoneTime;
	
	void Update()
	{
		// The blend factor runs from 0 to 1 over the fade: with m_fadeTime 2 and 0.5 seconds left,
		// it is 1 - 0.25 = 0.75.
		if(Time.time > m_fadeStartTime)
		{
			//this gives a smooth transition
			renderer.material.SetColor("_color", Color.Lerp(m_fromColor,m_targetColor,1-((m_fadeDoneTime-Time.time)/m_fadeTime)));
			if(Time.time >= m_fadeDoneTime)
				m_fadeStartTime = float.MaxValue; //the fade is done: the color stays until the next fade or setColor
		}
	}
	public void fadeToColor(Color a_color, float a_fadeTime)
	{
        
		m_fadeTime = a_fadeTime;
		// Starting from the material's current color lets the fade continue from wherever an
		// earlier fade or setColor left it.
		m_fromColor = renderer.material.GetColor("_color");
		m_targetColor = a_color;
		m_fadeStartTime = Time.time;
		m_fadeDoneTime = Time.time + m_fadeTime;
	}
	public void fadeBetween(Color a_startColor, Color a_endColor, float a_fadeTime, float a_fadeDelay = 0.0f)
	{
		m_fromColor = a_startColor;
		m_targetColor = a_endColor;
		m_fadeTime = a_fadeTime;
		// The delay shifts both times, so the blend factor is 0 when the delay ends.
		m_fadeDoneTime = Time.time + a_fadeTime + a_fadeDelay;
		m_fadeStartTime = Time.time + a_fadeDelay;
	}
	public void setColor(Color a_color)
	{

		renderer.material.SetColor("_color", a_color );
	}
	
}
