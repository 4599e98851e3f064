/*
 * Resets key bindings to defaults, then refreshes the label of every SelectionButton that carries
 * a KeyRebinder.
 */
using UnityEngine;

public class RestoreDefaultKeybinds : MonoBehaviour
{
    public void onButtonClick(Button a_button)
    {
        Options.setDefaultKeyBindings();
        foreach (SelectionButton button in FindObjectsOfType<SelectionButton>())
			if (button.GetComponent<KeyRebinder> () != null) {
				button.GetComponent<KeyRebinder> ().updateButtonText ();
			}
    }
}
