/*
 * A vertical scroll bar driven by the mouse wheel and left mouse button, with all geometry given
 * in this transform's local space. Update turns wheel input, clicks and drags into writes to
 * ScrollPosition, which is clamped to 0..maxScroll. The setter then refreshes the thumb height,
 * the text and the listener. The thumb's top and bottom are kept as fractions of the bar height
 * measured down from its top, and they are written into material shader properties. The renderer
 * is switched off when hiding is enabled and there is nothing to scroll.
 */
using System;
using UnityEngine;

/**<summary>If the slider is not childed to a gameObject where it is in the middle, it can create some 
 * weird buggy behaviour.</summary>*/
public class ScrollBar : MonoBehaviour {
    public const string SCROLL_AXIS = "Mouse ScrollWheel";
    
    /// <summary>
    /// Called with the old and new position before the new one is stored, so reading ScrollPosition
    /// inside the listener still returns the old value.
    /// </summary>
    public delegate void scrollSetDel(ScrollBar scrollBar, float previousScroll, float newScroll);

    public string shaderPropertyTop;
    public string shaderPropertyBottom;

    [HideInInspector]
    public scrollSetDel scrollListener;
    /// <summary>
    /// Formatted with {0} as the raw float position and {1} as that position rounded to an int.
    /// </summary>
    public string scrollTextFormat = "{0}";
    [NonSerialized, HideInInspector]
    public Func<float, float> maxToHeightConv;
    public float m_scrollAreaSize = 0.5f;

    [HideInInspector]
    public Rect scrollWheelArea = new Rect(-10 + 0.5f, -5, 10, 10);

    [SerializeField, HideInInspector]
    private TextMesh scrollText;

    [SerializeField, HideInInspector]
    private Rect scrollArea;
    [SerializeField, HideInInspector]
    private Rect barArea = new Rect(-0.5f, -5, 1, 10);
    [SerializeField, HideInInspector]
    private float scrollHeight = 1;
    [SerializeField, HideInInspector]
    private float maxScroll = 10;
    [SerializeField, HideInInspector]
    private bool hideWhenNoScroll = false;


    private float scrollPosition = 0;
    private bool mouseIsDraging = false;
    private float mousePrevY;

    public float ScrollPosition {
        get { return scrollPosition; }
        set {
            // Clamping comes first, so the listener and text only ever see values in 0..maxScroll.
            value = Mathf.Clamp(value, 0, maxScroll);
            if (scrollPosition != value) {
                if (maxToHeightConv != null) {
                    scrollHeight = Mathf.Clamp01(maxToHeightConv(value));
                }
                if (scrollText != null) {
                    scrollText.text = string.Format(scrollTextFormat, value, Mathf.RoundToInt(value));
                }
                if (scrollListener != null) {
                    scrollListener(this, scrollPosition, value);
                }
                scrollPosition = value;
            }
            // Runs even when the value did not change, so assigning the current position re-pushes
            // the shader values.
            updateShaderProperties();
        }
    }

    public float MaxScroll {
        get { return maxScroll; }
        set {
            if (value < 0) {
                value = 0;
            }
            if (maxScroll != value) {
                // Clamped against the old, larger maximum, which still lets the new value through
                // unchanged.
                if (scrollPosition > value) {
                    ScrollPosition = value;
                }
                maxScroll = value;
                updateVisibillity();
            }
        }
    }

    public float ScrollHeight {
        get { return scrollHeight; }
        set {
            value = Mathf.Clamp01(value);
            if (scrollHeight != value) {
                scrollHeight = value;
                updateVisibillity();
            }
        }
    }

    public Rect BarArea {
        get { return barArea; }
        set {
            barArea = value;
        }
    }

    public bool HideWhenNoScroll {
        get { return hideWhenNoScroll; }
        set {
            // The XOR is true only when the flag actually changes.
            if (hideWhenNoScroll ^ value) {
                hideWhenNoScroll = value;
                updateVisibillity();
            }
        }
    }

    public TextMesh ScrollText {
        get { return scrollText; }
        set {
            if (value != null) {
                value.text = string.Format(scrollTextFormat, scrollPosition, Mathf.RoundToInt(scrollPosition));
            }
            scrollText = value;
        }
    }

    public void updateVisibillity(bool updateShaderProp = true) {
        // Hidden only when hiding is enabled and either the thumb fills the whole bar or there is
        // no range to scroll.
        setVisibillity(!(hideWhenNoScroll && (scrollHeight >= 1 || maxScroll <= 0)));
    }

    public void setVisibillity(bool visible, bool updateShaderProp = true) {
        if (renderer != null) {
            renderer.enabled = visible;
            // A hidden renderer is skipped, because updateShaderProperties ignores disabled
            // renderers anyway.
            if (updateShaderProp && visible) {
                updateShaderProperties();
            }
        }
    }

    public void Update() {
        // update scroling
        float wheelScroll = Input.GetAxis(SCROLL_AXIS);
        if (wheelScroll != 0) {
            if (mouseIsDraging || mouseIsOver(scrollWheelArea)) {
                // A positive wheel axis lowers the position, moving the view toward the top.
                ScrollPosition = scrollPosition - wheelScroll;
            }
        }

        // check if mouse over bar
        Vector2 localIntersection;
        if (mouseIsOver(barArea, out localIntersection)) {
            if (Input.GetMouseButtonDown(0)) {
                float top = relativeYToLocalY(getBarTop());
                float bottom = relativeYToLocalY(getBarBottom());

                // Local Y grows upward, so the thumb's top maps to the larger value; a click
                // inside the thumb starts a drag.
                if (localIntersection.y <= top && localIntersection.y >= bottom) {
                    mouseIsDraging = true;
                    mousePrevY = localIntersection.y;
                    gameObject.BroadcastMessage("onStartedScrolling", SendMessageOptions.DontRequireReceiver);
                } else {
                    // A click on the bar outside the thumb jumps straight there: with yMax 5,
                    // height 10 and maxScroll 10, a click at y 0 gives (5-0)/10*10 = 5.
                    ScrollPosition = (barArea.yMax - localIntersection.y) / barArea.height * maxScroll;
                }

            }
        }
        // update mouse dragging
        if (mouseIsDraging) {
            // Dragging continues while the mouse stays within the bar widened by m_scrollAreaSize
            // on each side.
            if (mouseIsOver(new Rect(barArea.x - m_scrollAreaSize, 
                                     barArea.y, 
                                     barArea.width + m_scrollAreaSize * 2, 
                                     barArea.height))) {
                float currentMousePos = localIntersection.y;
                // The scrollHeight < 1 check avoids dividing by zero when the thumb fills the bar.
                if (currentMousePos != mousePrevY && scrollHeight < 1) { 
                    // The thumb can travel (1-scrollHeight)*height local units, which spans
                    // maxScroll positions: with height 10, scrollHeight 0.5 and maxScroll 10,
                    // moving down 1 unit adds 2.
                    ScrollPosition += (mousePrevY - currentMousePos) * maxScroll / ((1 - scrollHeight) * barArea.height);
                    mousePrevY = currentMousePos;
                }
            } else {
                // Outside the widened area, dragging below the bar jumps to the end and dragging
                // above it jumps to the start.
                if (localIntersection.y < barArea.yMin) {
                    ScrollPosition = MaxScroll;
                } else if (localIntersection.y > barArea.yMax) {
                    ScrollPosition = 0;
                }
            }
            // Releasing the button ends the drag on the next frame in which it is checked.
            if (!Input.GetMouseButton(0)) {
                mouseIsDraging = false;
                gameObject.BroadcastMessage("onStoppedScrolling", SendMessageOptions.DontRequireReceiver);
            }
        }
    }


    public void OnDrawGizmosSelected() {
        // Uses local space so the outlines line up with the rects tested in Update.
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.color = Color.green;

        Gizmos.DrawWireCube(barArea.center, barArea.getSize());
        drawGizmoLineOnBar(getBarTop());
        drawGizmoLineOnBar(getBarBottom());


        Gizmos.color = Color.cyan;

        Gizmos.DrawWireCube(scrollWheelArea.center, scrollWheelArea.getSize());
    }

    private void drawGizmoLineOnBar(float relativeY) {
        Gizmos.DrawRay(new Vector3(barArea.xMin, relativeYToLocalY(relativeY), 0), Vector3.right * barArea.width);
    }

    private void updateShaderProperties() {
        if (renderer != null && renderer.enabled) {
            // In play mode the per-renderer material is edited; in edit mode the shared material
            // is used, so no material instance is created.
            Material mat = Application.isPlaying ? renderer.material : renderer.sharedMaterial;
            if (mat != null) {
                if (!string.IsNullOrEmpty(shaderPropertyTop)) {
                    mat.SetFloat(shaderPropertyTop, getBarTop());
                }
                if (!string.IsNullOrEmpty(shaderPropertyBottom)) {
                    mat.SetFloat(shaderPropertyBottom, getBarBottom());
                }
            }
        }
    }

    /// <summary>
    /// The result ranges from 0 to 1-scrollHeight: position 5, maxScroll 10 and scrollHeight 0.5
    /// give 0.25, with a bottom of 0.75. A maxScroll of 0 returns 0 so there is no division by
    /// zero.
    /// </summary>
    private float getBarTop() {
        if (maxScroll == 0) {
            return 0;
        } else {
            return scrollPosition * (1 - scrollHeight) / maxScroll;
        }
    }

    private float getBarBottom() {
        return getBarTop() + scrollHeight;
    }

    /// <summary>
    /// Relative 0 maps to yMax and 1 maps to yMin; with y -5 and height 10, 0.25 becomes 2.5.
    /// </summary>
    private float relativeYToLocalY(float relativeY) {
        return barArea.yMax - relativeY * barArea.height;
    }

    private bool mouseIsOver(Rect rect) {
        return GameMathHelper.getInstance().mouseIntersectsLocalRect(rect, transform);
    }

    private bool mouseIsOver(Rect rect, out Vector2 localIntersection) {
        return GameMathHelper.getInstance().mouseIntersectsLocalRect(rect, transform, out localIntersection);
    }
}
