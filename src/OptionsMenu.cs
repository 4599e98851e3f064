/*
 * Hiding the options panel, by Escape or any other route, brings the in-game menu back.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour {
	
	private void OnDisable () {
		Main.getInstance().InGameMenu.gameObject.SetActive(true);
	}
	
	// test for backbutton press
	private void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Main.getInstance().OptionsMenu.gameObject.SetActive(false);
		}
	}
}
