/*
 * Shows a boxed, radio-style list of the ControlMethod values and keeps the choice for
 * getControlMethod. setRect must be called first, because both rectangles start empty.
 */
using System;
using UnityEngine;

public class ControlMethodChooser : MonoBehaviour
{
	public enum ControlMethod {DirectControl, ClockWiseControl, FreeControl}
	private ControlMethod m_controlMethod;
	private Rect m_backgroundRect;
	private Rect m_movementRect;

	void Awake()
	{
		m_controlMethod = ControlMethod.FreeControl;
	}

	void OnGUI()
	{
		GUI.Box(m_backgroundRect, string.Empty);
		float cachedY = m_movementRect.y;
		GuiHelper.printWithOutline(m_movementRect, "Select movement method", null);
		int pos = 0;
		// The index in GetNames matches each member's default underlying value, so casting pos
		// gives back that member.
		foreach (string s in System.Enum.GetNames(typeof(ControlMethod)))
		{
			bool isChecked = (m_controlMethod == (ControlMethod) pos);
			m_movementRect.y += 20;
			// Only clicking an unchecked entry changes the choice; clicking the checked entry
			// leaves it selected.
			if (GUI.Toggle(m_movementRect, isChecked, s) && !isChecked)
			{
				m_controlMethod = (ControlMethod) pos;
			}
			++pos;
		}
		// Restores y so the next frame lays out the list from the header again.
		m_movementRect.y = cachedY;
	}

	public void setRect(Rect a_rect)
	{
		m_movementRect = new Rect(a_rect.x, a_rect.y, a_rect.width, 20);
		m_backgroundRect = new Rect(a_rect.x-2, a_rect.y-2, a_rect.width + 4, a_rect.height + 4);
	}

	public ControlMethod getControlMethod()
	{
		return m_controlMethod;
	}
}
