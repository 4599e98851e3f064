using UnityEngine;

/// <summary>
/// Angle and geometry helpers of the game (angles in radians, 0 = along +x, counter-clockwise).
/// Its public instance methods are registered to Lua as GameMathHelper.*.
/// </summary>
public class GameMathHelper
{
    /// <summary>
    /// Largest deviation, in radians, that distortDirection gives a direction of accuracy 0.
    /// </summary>
    public const float MAX_DISTORTION = Mathf.PI / 4;

    private static GameMathHelper m_instance;

    private GameMathHelper()
    {
    }

    /// <summary>
    /// The one instance.
    /// </summary>
    public static GameMathHelper getInstance()
    {
        return m_instance ?? (m_instance = new GameMathHelper());
    }

    /// <summary>
    /// Angle of the vector.
    /// </summary>
    public float getDirection(Vector2 a_vector)
    {
        return Mathf.Atan2(a_vector.y, a_vector.x);
    }

    /// <summary>
    /// Angle at which a_target is seen from a_origin.
    /// </summary>
    public float getDirectionBetween(Vector2 a_target, Vector2 a_origin)
    {
        return getDirection(a_target - a_origin);
    }

    /// <summary>
    /// Vector of the given angle and length.
    /// </summary>
    public Vector2 polarToCartesian(float a_angle, float a_length)
    {
        return new Vector2(Mathf.Cos(a_angle) * a_length, Mathf.Sin(a_angle) * a_length);
    }

    /// <summary>
    /// Turns the direction by a random angle: none at accuracy 1, up to MAX_DISTORTION either way at accuracy 0.
    /// </summary>
    public void distortDirection(ref float a_direction, float a_accuracy)
    {
        a_direction += distortion(Random.Range(-1.0f, 1.0f), a_accuracy);
    }

    /// <summary>
    /// As distortDirection, drawing the random angle from the given generator, so that equally seeded clients agree.
    /// </summary>
    public void distortDirectionWithSeed(ref float a_direction, float a_accuracy, System.Random a_random)
    {
        a_direction += distortion((float)(a_random.NextDouble() * 2.0 - 1.0), a_accuracy);
    }

    private static float distortion(float a_random, float a_accuracy)
    {
        return a_random * (1.0f - Mathf.Clamp01(a_accuracy)) * MAX_DISTORTION;
    }

    /// <summary>
    /// Where the ray crosses the plane z = 0 (the ray's origin if it runs parallel to it).
    /// </summary>
    public Vector3 rayIntersectionWithZeroZ(Ray a_ray)
    {
        if (a_ray.direction.z == 0)
            return new Vector3(a_ray.origin.x, a_ray.origin.y, 0);
        Vector3 hit = a_ray.origin - a_ray.direction * (a_ray.origin.z / a_ray.direction.z);
        return new Vector3(hit.x, hit.y, 0);
    }

    /// <summary>
    /// Whether the mouse points at the rect, given in the transform's local x/y plane.
    /// </summary>
    public bool mouseIntersectsLocalRect(Rect a_rect, Transform a_transform)
    {
        Vector2 localHit;
        return mouseIntersectsLocalRect(a_rect, a_transform, out localHit);
    }

    /// <summary>
    /// Whether the mouse points at the rect, given in the transform's local x/y plane; a_localHit is where the mouse
    /// ray crosses that plane. The ray comes from the camera the transform hangs under, else from the main camera.
    /// </summary>
    public bool mouseIntersectsLocalRect(Rect a_rect, Transform a_transform, out Vector2 a_localHit)
    {
        a_localHit = Vector2.zero;
        Camera camera = a_transform.GetComponentFromParent<Camera>();
        if (camera == null)
            camera = Camera.main;
        if (camera == null)
            return false;

        Ray ray = a_transform.InverseTransformRay(camera.ScreenPointToRay(Input.mousePosition));
        if (ray.direction.z == 0 || ray.origin.z / ray.direction.z > 0)
            return false;

        a_localHit = rayIntersectionWithZeroZ(ray);
        return a_rect.Contains(a_localHit);
    }

    /// <summary>
    /// Remainder of a_value / a_modulus that is never negative.
    /// </summary>
    public static int mod(int a_value, int a_modulus)
    {
        return ((a_value % a_modulus) + a_modulus) % a_modulus;
    }

    /// <summary>
    /// Remainder of a_value / a_modulus that is never negative.
    /// </summary>
    public static float mod(float a_value, float a_modulus)
    {
        return a_value - a_modulus * Mathf.Floor(a_value / a_modulus);
    }
}
