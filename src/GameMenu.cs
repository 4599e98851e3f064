/*
 * Keeps one global flag for whether the in-game menu is open. Setting it sends a message to every
 * scene object and shows or hides Main's menu object. Escape closes it.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
	private static bool m_showMenu;
	public static bool Show
	{
		get { return m_showMenu; }
		set
		{
			m_showMenu = value;
			if (m_showMenu)
				foreach (GameObject go in FindObjectsOfType<GameObject>())
					go.BroadcastMessage("onInGameMenuOpened", SendMessageOptions.DontRequireReceiver);
			else
				foreach (GameObject go in FindObjectsOfType<GameObject>())
					go.BroadcastMessage("onInGameMenuClosed", SendMessageOptions.DontRequireReceiver);

			if (Main.getInstance().InGameMenu != null)
				Main.getInstance().InGameMenu.gameObject.SetActive(value);
		}
	}

	void Update()
	{
		// This fires on every Escape press, so the closed message is sent again even when the menu
		// is already hidden.
		if (Input.GetKeyDown(KeyCode.Escape))
			Show = false;
	}
}
