/*
 * Lays out eight anchor transforms on the corners and edge midpoints of a rectangle centred on
 * this object, and scales them by the rectangle's width. Start sizes that rectangle from where the
 * parent camera's bottom-left screen corner falls in local space. Every setter that changes the
 * rectangle or the scale calls updatePoints, which repositions and rescales each assigned point.
 */
using UnityEngine;

public class ScreenInterface : MonoBehaviour {
    public const int NUMBER_OF_POINTS = 8;

    [SerializeField]
    private Transform[] relativePoints = new Transform[NUMBER_OF_POINTS];

    [System.NonSerialized]
    public Rect guiArea = new Rect(-10, -8, 16, 9);

    [SerializeField]
    private float maxScale = 1f;

    [SerializeField]
    private float relativeScale = 1f;

    public Rect GUIArea {
        get {
            return guiArea;
        }
        set {
            if(guiArea != value) {
                guiArea = value;
                updatePoints();
            }
        }
    }

    public Vector2 AreaSize {
        get { return guiArea.getSize(); }
        set {
            if (value != guiArea.getSize()) {
                // Centres the rectangle on the origin: a size of (16, 9) gives x = -8 and y =
                // -4.5.
                guiArea.x = -value.x / 2f;
                guiArea.y = -value.y / 2f;
                guiArea.width = value.x;
                guiArea.height = value.y;
                updatePoints();
            }
        }
    }

    public Vector2 HalfAreaSize {
        get { return guiArea.getSize() / 2; }
        set {
            if(value != HalfAreaSize) {
                // Same centring as AreaSize, built from half extents: (8, 4.5) gives the 16 by 9
                // area.
                guiArea.x = -value.x;
                guiArea.y = -value.y;
                guiArea.width = value.x * 2;
                guiArea.height = value.y * 2;
                updatePoints();
            }
        }
    }

    public float MaxScale {
        get { return maxScale; }
        set {
            if (maxScale != value) {
                maxScale = value;
                updatePoints();
            }
        }
    }

    public float RelativeScale {
        get { return relativeScale; }
        set {
            if (relativeScale != value) {
                relativeScale = value;
                updatePoints();
            }
        }
    }


    public void Start() {
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
        transform.localEulerAngles = Vector3.zero;

        var cam = ComponentExtender.GetComponentFromParent<Camera>(this);
        // Screen pixel (0, 0) is the bottom-left corner; its ray is turned into this transform's
        // local space before the helper computes its point.
        var ray = transform.InverseTransformRay(cam.ScreenPointToRay(Vector3.zero));
        var point = GameMathHelper.getInstance().rayIntersectionWithZeroZ(ray);
        // Negating that corner makes the area symmetric around the origin, so a corner at (-8,
        // -4.5) yields a half size of (8, 4.5).
        HalfAreaSize = -point;
    }


    public ReadOnlyArray<Transform> getRelativePoints() {
        return new ReadOnlyArray<Transform>(relativePoints);
    }

    public Transform getRelativePoint(int index) {
        return relativePoints[index];
    }

    public void setRelativePoint(int index, Transform relativePoint) {
        if (relativePoints[index] != relativePoint) {
            // Clearing a slot to null leaves the other points as they are. A new point is parented
            // here and all points are laid out again.
            if ((relativePoints[index] = relativePoint) != null) {
                relativePoint.parent = transform;
                updatePoints();
            }
        }
    }

    public void updatePoints() {
        for (int i = 0; i < NUMBER_OF_POINTS; ++i) {
            if (relativePoints[i] != null) {
                Vector2 position = Vector2.zero;
                // Indices 0, 3 and 5 sit on the left edge, 2, 4 and 7 on the right, and 1 and 6 at
                // x = 0. Indices 0 to 2 are on the top edge, 5 to 7 on the bottom, and 3 and 4 at
                // y = 0.
                if (i == 0 || i == 3 || i == 5) {
                    position.x = guiArea.xMin;
                } else if (i == 2 || i == 4 || i == 7) {
                    position.x = guiArea.xMax;
                }
                if (i < 3) {
                    position.y = guiArea.yMax;
                } else if (i > 4) {
                    position.y = guiArea.yMin;
                }
                relativePoints[i].localPosition = position;
                relativePoints[i].localEulerAngles = Vector3.zero;

                updateScaleForPoint(i);
            }
        }
    }

    public void updateScaleForPoint(int index) {
        if (relativePoints[index] != null) {
            // The uniform scale is relativeScale times the area width, capped at maxScale; a width
            // of 16 with relativeScale 0.05 gives 0.8.
            relativePoints[index].transform.localScale = Vector3.one * Mathf.Min(maxScale, relativeScale * guiArea.width);
        }
    }

    public void OnDrawGizmosSelected() {
        for (int i = 0; i < NUMBER_OF_POINTS; ++i) {
            if (relativePoints[i] != null) {
                Gizmos.matrix = relativePoints[i].localToWorldMatrix;
                // Draws each point's cross with only the arms that point into the area, so corner
                // 0 gets a rightward and a downward arm.
                Gizmos.DrawLine((i == 0 || i == 3 || i == 5) ? Vector3.zero : Vector3.left,
                    (i == 2 || i == 4 || i == 7) ? Vector3.zero : Vector3.right);
                Gizmos.DrawLine((i < 3) ? Vector3.zero : Vector3.up,
                    (i > 4) ? Vector3.zero : Vector3.down);
            }
        }
    }

}
