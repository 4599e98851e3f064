using UnityEngine;

/// <summary>
/// A simple rectangular boundary, lengths are specified for the entire rectangle, half lengths are calculated
/// </summary>
public class LevelBoundsRectangle : LevelBounds
{
    public Vector2 halfSize;

    public Vector2 Size
    {
        get
        {
            return halfSize * 2;
        }

        set
        {
            halfSize = value * 0.5f;
        }
    }

    public override Vector2 getClosestPointLocal(Vector2 localPoint, out float distance)
    {

        // Check which side bot hside of the rect it is closer to
        if ((halfSize.x - (Mathf.Abs(localPoint.x))) < (halfSize.y - Mathf.Abs(localPoint.y)))
        {
            distance = halfSize.x - (Mathf.Abs(localPoint.x));
            return new Vector2(Mathf.Sign(localPoint.x) * halfSize.x, localPoint.y);
        }
        else
        {
            distance = halfSize.y - Mathf.Abs(localPoint.y);
            return new Vector2(localPoint.x, Mathf.Sign(localPoint.y) * halfSize.y);
        }
    }

    public override bool localContains(Vector2 localPoint)
    {
        return localPoint.x <= halfSize.x && localPoint.x >= -halfSize.x && localPoint.y <= halfSize.y && localPoint.y >= -halfSize.y;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, halfSize * 2);
    }
}
