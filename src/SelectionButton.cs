/*
 * A Button that can toggle between pressed and idle, activating one set of objects and
 * deactivating the other. Clicks made before the time in PressCooldown are ignored. An accepted
 * click plays a sound, flips the state when toggling is allowed, and broadcasts the click message
 * to each listener. While the mouse is over it, a hover message is broadcast every frame.
 */
using UnityEngine;

public class SelectionButton : Button {
    public GameObject[] activeOnIdle;
    public GameObject[] activeOnPressed;
    public AudioClip unselectSound;

    public bool canBeToggled = true;

    /// <summary>
    /// Compared with Time.time, so it holds an absolute time, not a duration.
    /// </summary>
    public float PressCooldown { get; set; }

    [HideInInspector, SerializeField]
    private bool isPressed = false;

    public bool IsPressed {
        get { return isPressed; }
        set {
            if (isPressed != value) {
                if(activeOnIdle != null) {
                    foreach(var go in activeOnIdle) {
                        if (go != null) {
                            go.SetActive(!value);
                        }
                    }
                }
                if (activeOnPressed != null) {
                    foreach (var go in activeOnPressed) {
                        if (go != null) {
                            go.SetActive(value);
                        }
                    }
                }
                isPressed = value;
            }
        }
    }


    public override void Update() {
        checkMouseEvents();
        if (mouseIsOver()) {
            foreach (var go in buttonListeners) {
                if (go != null) {
                    // Sent on every frame the mouse stays over the button, not only when it
                    // enters.
                    go.BroadcastMessage(BUTTON_HOVER_EVENT_NAME, this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void onHoverEnter() {
        if(m_hoverSound != null) {
            playSound(m_hoverSound);
        }
    }

    public override void onClickDown() {
        if(Time.time < PressCooldown) {
            return;
        }
        // The unselect clip plays only when toggling is allowed, the button is currently pressed
        // and the clip is set; otherwise clickSound plays.
        playSound(canBeToggled && isPressed && unselectSound != null ? unselectSound : clickSound);
        if (canBeToggled) {
            IsPressed = !isPressed;
        }
        if(buttonListeners != null) {
            foreach(var go in buttonListeners) {
                if(go != null) {
                    go.BroadcastMessage(BUTTON_CLICK_EVENT_NAME, this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
