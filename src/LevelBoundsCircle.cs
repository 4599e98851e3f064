using UnityEngine;

/// <summary>
/// A simple circular boundary, radius is positive and the object that this script is attached is the center 
/// unless gizmos are to be used, then it should be further back to be visible
/// </summary>
public class LevelBoundsCircle : LevelBounds
{
    // The level layout has box colliders that need to be off the screen even on 21:9 resolutions when an evac has been called
    // meaning that the bounds need to be at least sqrt(4^2 + 7^2) * 0.5 + some margin for error
    public float radius;

    public override bool localContains(Vector2 localPoint)
    {
        return localPoint.magnitude <= radius;
    }

    public override Vector2 getClosestPointLocal(Vector2 localPoint, out float distance)
    {
        float currentRadius = localPoint.magnitude;
        distance = Mathf.Abs(radius - currentRadius);

        return (currentRadius == 0 ? Vector2.right * radius : localPoint.normalized * radius);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireSphere(Vector3.zero, radius);
    }
}
