/*
 * Button handler that swaps the in-game menu out for the options panel.
 */
using UnityEngine;

public class OptionsButtonScript : MonoBehaviour {

	public void onClickDown () {
		Main.getInstance().OptionsMenu.gameObject.SetActive(true);
		Main.getInstance().InGameMenu.gameObject.SetActive(false);
	}
}
