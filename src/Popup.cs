/*
 * Shows a pop-up whose text goes into a TextMesh, and whose Show property switches the GameObject
 * on and off while firing onShow or onHide. In Awake, each button is registered with this
 * GameObject. Each alternative button also gets its array index as its id, which onButtonClick
 * uses to report the choice through onButtonClicked. Escape hides the pop-up and Return presses
 * the first alternative button.
 */
using UnityEngine;
using System;

public class Popup : MonoBehaviour {

    /**<summary>Is active only while the pop-up is not showing.</summary>*/
    public GameObject hideWhenShown;
    public Action<Popup> onShow;
    public Action<Popup> onHide;
    public Action<Popup, int> onButtonClicked;
    public bool closeAtButtonClicked = true;
    public bool canBeClosedWithEsc = true;

    public TextMesh textHolder;
    public Button closeButton;
    public Button[] alternativeButtons;


    public string ContainingText {
        get { return textHolder == null ? null : textHolder.text; }
        set {
            if (textHolder != null) {
                textHolder.text = value;
            }
        }
    }
    /// <summary>
    /// Acts only on a real change. hideWhenShown is flipped first and the callback runs before
    /// SetActive, so onShow sees the pop-up still inactive and onHide sees it still active.
    /// </summary>
    public virtual bool Show {
        get { return gameObject.activeInHierarchy; }
        set {
            if (value != gameObject.activeInHierarchy) {
                if (hideWhenShown != null) {
                    hideWhenShown.SetActive(!value);
                }
                var onFunc = value ? onShow : onHide;
                if (onFunc != null) {
                    onFunc(this);
                }
                gameObject.SetActive(value);
            }
        }
    }

    public void Awake() {
        if (alternativeButtons != null) {
            for (int i = 0; i < alternativeButtons.Length; ++i) {
                if (alternativeButtons[i] != null) {
                    // The id is the array index, which onButtonClick checks against the same slot
                    // to tell alternative buttons apart from others.
                    alternativeButtons[i].id = i;
                    alternativeButtons[i].addListener(gameObject);
                }
            }
        }
        if (closeButton != null) {
            closeButton.addListener(gameObject);
        }
    }

    public virtual void Update() {
        if (canBeClosedWithEsc && Input.GetKeyDown(KeyCode.Escape)) {
            Show = false;
        } else {
            // Return counts as a click on alternative button 0 and goes through the same path as a
            // mouse click.
            if (alternativeButtons.Length > 0 && Input.GetKeyDown(KeyCode.Return))
                onButtonClick(alternativeButtons[0]);
        }
    }

    public void setTextAndShow(string text) {
        ContainingText = text;
        Show = true;
    }

    public void setExpressionAndShow(string expression) {
        setTextAndShow(LanguageManager.Instance.getExpression(expression));
    }

    /// <summary>
    /// Button texts are matched by position, so the first extra string labels
    /// alternativeButtons[0].
    /// </summary>
    public void setTextsAndShow(string containingText, params string[] buttonTexts) {
        ContainingText = containingText;
        for (int i = 0; i < buttonTexts.Length; ++i) {
            if (alternativeButtons[i] != null) {
                alternativeButtons[i].ContentText = buttonTexts[i];
            }
        }
        Show = true;
    }

    public virtual void onButtonClick(Button button) {
        if (button != null) {
            // A button is an alternative only when its id is in range and that slot holds this
            // very button. For example, with two buttons, the one with id 1 in slot 1 fires
            // onButtonClicked(this, 1) and then hides the pop-up when closeAtButtonClicked is
            // true.
            if (button.id >= 0 && button.id < alternativeButtons.Length && alternativeButtons[button.id] == button) {
                if (onButtonClicked != null)
                    onButtonClicked(this, button.id);
                if (closeAtButtonClicked || button == closeButton) {
                    Show = false;
                }
            } else {
                // Any other button hides the pop-up only if it is the close button.
                if (button == closeButton) {
                    Show = false;
                }
            }
        }
    }
}
