/*
 * A popup that counts down once shown and gives the negative answer by itself when time runs out.
 * Alternative buttons answer positively and the close button negatively.
 */
using System;
using UnityEngine;

public class TimedPopup : Popup
{
	public TextMesh m_revertMessageText;
	public Action<Popup> m_onPositiveAnswer;
	public Action<Popup> m_onNegativeAnswer;

	public override bool Show
	{
		get { return base.Show; }
		set
		{
			base.Show = value;

			if (value)
			{
				// Each opening restarts the countdown. For example, a popup opened at time 100
				// expires after 115.
				m_cancelTimeStamp = Time.time + m_cancelTime;
			}
		}
	}

	private float m_cancelTimeStamp;
	private float m_cancelTime = 15;

	public override void Update()
	{
		if (this.Show)
		{
			if (m_cancelTimeStamp < Time.time)
			{
				m_onNegativeAnswer(this);
				this.Show = false;
			}

			m_revertMessageText.text = string.Format("{0}", (int)Mathf.Round(m_cancelTimeStamp - Time.time));
		}
	}
	public override void onButtonClick(Button button)
	{
		if (button != null)
		{
			// Only a button stored at its own id counts as a positive answer.
			if (button.id >= 0 && button.id < alternativeButtons.Length && alternativeButtons[button.id] == button)
			{
				m_onPositiveAnswer(this);
				Show = false;
			}
			else if (button == closeButton)
			{
				m_onNegativeAnswer(this);
				Show = false;
			}
		}
	}
}
