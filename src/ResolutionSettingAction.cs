/*
 * Labels a button with the current resolution whenever enabled, and opens the resolution pop-up
 * when that button is clicked.
 */
using UnityEngine;

public class ResolutionSettingAction : MonoBehaviour {

    public Popup resolutionDropdown;
    public Button button;

    public void OnEnable() {
        if(button != null) {
            Resolution currentResolution = Options.CurrentResolution;
            // The label is rebuilt on each enable, so it shows the resolution current at that
            // moment.
            button.ContentText = string.Format(LanguageManager.Instance.getExpression("resolution_format"), currentResolution.width, currentResolution.height);
            button.addListener(gameObject);
        }
    }

    public void onButtonClick(Button clickedButton) {
        if(clickedButton != null && clickedButton == button) {
            resolutionDropdown.Show = true;
        }
    }
}
