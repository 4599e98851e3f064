using UnityEngine;

/// <summary>
/// A gravity point whose pull falls off linearly: mass * innerStrength within innerRadius, from mass * strength
/// at innerRadius down to nothing at outerRadius.
/// </summary>
public class LinearGravityPoint : GravityPoint
{
    /// <summary>
    /// The pull per mass inside innerRadius; mass * innerStrength is the strongest pull.
    /// </summary>
    public float innerStrength = 1;

    /// <summary>
    /// The distance at which the pull has fallen to zero.
    /// </summary>
    public float outerRadius = 10;

    protected override float getGravityMagnitude(float a_distance, float a_mass)
    {
        float magnitude;
        if (a_distance <= innerRadius)
            magnitude = a_mass * innerStrength;
        else if (a_distance >= outerRadius)
            magnitude = 0;
        else
            magnitude = a_mass * strength * (outerRadius - a_distance) / (outerRadius - innerRadius);
        return Mathf.Clamp(magnitude, -maxPull, maxPull);
    }
}
