/*
 * Binds a scroll bar to a public static property of Options, named by optionName and found through
 * reflection. Start looks the property up, copies its value into the scroll position and
 * subscribes to scrolling. After that, every scroll writes the new value back to the property.
 */
using UnityEngine;
using System.Reflection;

[RequireComponent(typeof(ScrollBar))]
public class ScrollOption : MonoBehaviour {
    [HideInInspector]
    public string optionName;
    public bool lerpZeroOne = false;
    private ScrollBar scroller;
    private PropertyInfo optionProperty;

    public void Start() {
        if (!string.IsNullOrEmpty(optionName)) {
            optionProperty = typeof(Options).GetProperty(optionName,
                BindingFlags.Public | BindingFlags.Static);
            if (optionProperty == null) {
                Debug.LogError("Could not find the property called " + optionName);
            } else if (!optionProperty.CanRead) {
                Debug.LogError("The option " + optionName + " cannot be read");
            } else if (!optionProperty.CanWrite) {
                Debug.LogError("The option " + optionName + " cannot be written");
            }
        }

        // The null check keeps the listener from being added twice if Start is called again.
        if (scroller == null) {
            scroller = GetComponent<ScrollBar>();
            setScrollFromOption();
            scroller.scrollListener += OnScroll;
        }
    }

    public void OnScroll(ScrollBar scrollBar, float previousValue, float newValue) {
        if (scrollBar == scroller) {
            // With lerpZeroOne the option is stored as a fraction: position 4 on a bar with
            // MaxScroll 10 becomes 0.4.
            setOption(lerpZeroOne ? newValue / scroller.MaxScroll : newValue);
        }
    }

    public void setOption(float value) {
        if (optionProperty != null) {
            optionProperty.SetValue(null, value, null);
        }
    }

    public void setScrollFromOption() {
        if (optionProperty != null) {
            // The property must hold a float, since its boxed value is cast straight to float;
            // lerpZeroOne scales that value back up to scroll units.
            float value = (float)optionProperty.GetValue(null, null);
            if (lerpZeroOne) {
                value *= scroller.MaxScroll;
            }
            scroller.ScrollPosition = value;
        }
    }

    private void onStoppedScrolling() {
        Options.saveOptionsFile();
    }
}
