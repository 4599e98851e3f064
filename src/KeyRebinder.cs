using System.Reflection;
using UnityEngine;

public class KeyRebinder : MonoBehaviour
{
	[HideInInspector]
	public string m_optionName;
	private PropertyInfo m_optionProp;
	private SelectionButton m_button;
	private int m_clickFrame; // the click that starts the listening is no binding

	void Awake()
	{
		m_optionProp = typeof(Options).GetProperty(m_optionName, BindingFlags.Static | BindingFlags.Public);
		m_button = GetComponent<SelectionButton>();
		updateButtonText();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			bindKey(KeyCode.LeftShift);
			this.enabled = false;
			updateButtonText();

			m_button.IsPressed = false;
			m_button.PressCooldown = Time.time + 0.1f; //so that it doesn't get fired instantly because of double clicking

			//save the option file after a key has been rebinded
			Options.saveOptionsFile();
		}
		else if (Input.GetKeyDown(KeyCode.RightShift))
		{
			bindKey(KeyCode.RightShift);
			this.enabled = false;
			updateButtonText();

			m_button.IsPressed = false;
			m_button.PressCooldown = Time.time + 0.1f; //so that it doesn't get fired instantly because of double clicking

			//save the option file after a key has been rebinded
			Options.saveOptionsFile();
		}
	}

	void OnGUI()
	{
		if (Event.current != null && Time.frameCount > m_clickFrame)
		{
			bool bindKey = false;

			if (Event.current.isKey)
			{
				if (Event.current.keyCode == KeyCode.Escape)
				{
					this.bindKey((KeyCode)m_optionProp.GetValue(null, null));
					bindKey = true;
				}
				else if (Event.current.keyCode == KeyCode.Backspace)//removes binding from key
				{
					m_optionProp.SetValue(null, KeyCode.None, null);
					bindKey = true;
				}
				else if (Event.current.keyCode != KeyCode.None)
				{
					this.bindKey(Event.current.keyCode);
					bindKey = true;
				}
			}

			if (Event.current.type == EventType.MouseDown)
			{
				switch (Event.current.button)
				{
					case 0:
						this.bindKey(KeyCode.Mouse0);
						bindKey = true;
						break;
					case 1:
						this.bindKey(KeyCode.Mouse1);
						bindKey = true;
						break;
					case 2:
						this.bindKey(KeyCode.Mouse2);
						bindKey = true;
						break;
					case 3:
						this.bindKey(KeyCode.Mouse3);
						bindKey = true;
						break;
					case 4:
						this.bindKey(KeyCode.Mouse4);
						bindKey = true;
						break;
				}
			}

			if (bindKey)
			{
				this.enabled = false;
				updateButtonText();

				m_button.IsPressed = false;
				m_button.PressCooldown = Time.time + 0.1f; //so that it doesn't get fired instantly because of double clicking

				//save the option file after a key has been rebinded
				Options.saveOptionsFile();
			}
		}
	}

	private void onButtonClick(Button a_button)
	{
		this.enabled = true;
		m_clickFrame = Time.frameCount;
	}

	public void updateButtonText()
	{
		if (m_button != null)
			m_button.ContentText = m_optionProp.GetValue(null, null).ToString();
	}

	private void bindKey(KeyCode a_key)
	{
		PropertyInfo[] props = typeof(Options).GetProperties(BindingFlags.Static | BindingFlags.Public);
		foreach (var prop in props)
		{
			if (prop.PropertyType == typeof(KeyCode))
			{
				if ((KeyCode)prop.GetValue(null, null) == a_key)
				{
					prop.SetValue(null, KeyCode.None, null);

					foreach (var button in FindObjectsOfType<SelectionButton>())
						if (button.GetComponent<KeyRebinder>() != null)
							button.GetComponent<KeyRebinder>().updateButtonText();
				}
			}
		}

		m_optionProp.SetValue(null, a_key, null);
	}
}
