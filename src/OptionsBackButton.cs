/*
 * Button handler that returns from the options panel to the in-game menu.
 */
using UnityEngine;

public class OptionsBackButton : MonoBehaviour {

	public void onClickDown () {
		Main.getInstance().InGameMenu.gameObject.SetActive(true);
		Main.getInstance().OptionsMenu.gameObject.SetActive(false);
	}
}
