/*
 * Shows or hides all child objects of this object as tutorial hints, showing them only for the
 * locally owned player and only while DisableTutorials is false.
 */
using UnityEngine;

public class PlayerTutorial : TutorialText {
    private void onPlayerEnabled(Player a_player) {
        enableTutorial(a_player.photonView.isMine && !DisableTutorials);
    }

    private void onPlayerDisabled(Player a_player) {
        enableTutorial(false);
    }
    
    public override void toggleTutorialText() {
        base.toggleTutorialText();

        // Expects the Player component on the direct parent object.
        GameObject parent = transform.parent.gameObject;
        Player player = parent.GetComponent<Player>();
        enableTutorial(player.photonView.isMine && !DisableTutorials);
    }

    private void enableTutorial(bool a_status) {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(a_status);
        }
    }
}
