using UnityEngine;

/// <summary>
/// Extension methods for the engine's value types and transforms.
/// </summary>
public static class UnityTypeExtender
{
    /// <summary>
    /// Width and height of the rect.
    /// </summary>
    public static Vector2 getSize(this Rect a_rect)
    {
        return new Vector2(a_rect.width, a_rect.height);
    }

    /// <summary>
    /// Sets the x of the local position, keeping y and z.
    /// </summary>
    public static void setLocalX(this Transform a_transform, float a_x)
    {
        Vector3 position = a_transform.localPosition;
        position.x = a_x;
        a_transform.localPosition = position;
    }

    /// <summary>
    /// Sets the y of the local position, keeping x and z.
    /// </summary>
    public static void setLocalY(this Transform a_transform, float a_y)
    {
        Vector3 position = a_transform.localPosition;
        position.y = a_y;
        a_transform.localPosition = position;
    }

    /// <summary>
    /// The world-space ray expressed in the transform's local space.
    /// </summary>
    public static Ray InverseTransformRay(this Transform a_transform, Ray a_ray)
    {
        Vector3 origin = a_transform.InverseTransformPoint(a_ray.origin);
        return new Ray(origin, a_transform.InverseTransformPoint(a_ray.origin + a_ray.direction) - origin);
    }
}
