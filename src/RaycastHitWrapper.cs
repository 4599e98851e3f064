using UnityEngine;

/// <summary>
/// Wraps RaycastHit to create a collection of points at which a ray hit a collider, and other information
/// </summary>
public class RaycastHitWrapper
{
    RaycastHit raycastHit;

    #region Constructors
    public RaycastHitWrapper(RaycastHit hit)
    {
        raycastHit = hit;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The barycentric coordinate of the triangle we hit
    /// </summary>
    public Vector3 barycentricCoordinate
    {
        get { return raycastHit.barycentricCoordinate; }
    }
    /// <summary>
    /// The collider we hit
    /// </summary>
    public Collider collider
    {
        get { return raycastHit.collider; }
    }
    /// <summary>
    /// The distance between the Ray's origin and the hit
    /// </summary>
    public float distance
    {
        get { return raycastHit.distance; }
    }
    /// <summary>
    /// The uv lightmap coordinate of the hit (if available)
    /// </summary>
    public Vector2 lightmapCoord
    {
        get { return raycastHit.lightmapCoord; }
    }
    /// <summary>
    /// The normal of the surface we hit
    /// </summary>
    public Vector3 normal
    {
        get { return raycastHit.normal; }
    }
    /// <summary>
    /// The location in world space of the ray hit
    /// </summary>
    public Vector3 point
    {
        get { return raycastHit.point; }
    }
    /// <summary>
    /// The rigidbody attached to the hit transform
    /// </summary>
    public Rigidbody rigidbody
    {
        get { return raycastHit.rigidbody; }
    }
    /// <summary>
    /// The uv texture coordinate of the collider we hit (if available)
    /// </summary>
    public Vector2 textureCoord
    {
        get { return raycastHit.textureCoord; }
    }
    /// <summary>
    /// The secondary uv texture coordinate of the collider we hit (if available)
    /// </summary>
    public Vector2 textureCoord2
    {
        get { return raycastHit.textureCoord2; }
    }
    /// <summary>
    /// The Transform attached to the Collider of the hit
    /// </summary>
    public Transform transform
    {
        get { return raycastHit.transform; }
    }
    /// <summary>
    /// The index of the triangle hit by the Ray
    /// </summary>
    public int triangleIndex
    {
        get { return raycastHit.triangleIndex; }
    }
    #endregion


}
