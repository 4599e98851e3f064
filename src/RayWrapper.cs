using UnityEngine;

/// <summary>
/// Provides functionality for raycasting in Lua
/// </summary>
public class RayWrapper
{
    private static RayWrapper instance;
    private RayWrapper()
    {

    }

    public static RayWrapper getInstance()
    {
        if (instance == null)
        {
            instance = new RayWrapper();
        }
        return instance;
    }

    /// <summary>
    /// Creates a ray with the provided origin and direction
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    public Ray CreateRayWithDirection(Vector3 origin, Vector3 direction)
    {
        if (direction.Equals(Vector3.zero))
            throw new System.ArgumentException("Invalid direction");
        return new Ray(origin, direction);
    }

    /// <summary>
    /// Creates a ray with the provided origin and target
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public Ray CreateRayWithTarget(Vector3 origin, Vector3 target)
    {
        if (origin.Equals(target))
            throw new System.ArgumentException("Origin cannot be equal to target");
        return new Ray(origin, target - origin);
    }
    #region RaycastHit casts
    /// <summary>
    /// If the ray intersects the collider, provide a RaycaseHit. If the ray did not intersect, return null
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public RaycastHitWrapper RayIntersectsCollider(Ray ray, Collider collider, float distance)
    {
        RaycastHit hit;
        if (collider.Raycast(ray, out hit, distance))
        {
            return new RaycastHitWrapper(hit);
        }
        return null;
    }
    #endregion
}
