/*
 * Keeps a static registry of gravity points and sums the pull each exerts on a body at a given
 * position and mass, in 2D or 3D. Points join the registry in Start and OnEnable and leave it in
 * OnDisable, so the static sums only see enabled components. Each point turns distance and mass
 * into a magnitude capped at maxPull, and the terrain-limited overloads cap the combined pull of
 * points flagged terrainLimit before adding the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/** Class is used for applying gravity to a body. 
 */
public class GravityPoint : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and created lazily; being a HashSet, it keeps a point once even
    /// though Start and OnEnable both add it.
    /// </summary>
    private static HashSet<GravityPoint> points;

    public bool terrainLimit;
    public float maxPull = 1000;
    public float strength;
    public float innerRadius;
    public float shift;
    public float sharpnessFactor = 1;

    #region Static functions

    /** Get the 2D force from all the GravityPoints which are currently loaded in the scene
     */
    public static Vector2 get2DForceFromAll(Vector2 position, float mass)
    {

        if (points == null)
        {
            return Vector2.zero;
        }

        Vector2 forceSum = Vector2.zero;

        foreach ( GravityPoint p in points )
        {
            // A point that throws is logged and skipped, so one faulty point does not stop the
            // others from being summed.
            try
            {
                if (p.enabled)
                {
                    forceSum += p.get2DForce(position, mass);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        return forceSum;
    }

    /** Gets the 2D force from all the current gravity points there are in the scene.
     *
     *  Terrain limit limits the force which makes gravity point without terrainLimit active negotiate the gravity made 
     *  by terrainLimit gravitypoints.
     */
    public static Vector2 get2DForceFromAll(Vector2 position, float mass, float terrainLimit)
    {
        if (terrainLimit < 0)
        {
            throw new ArgumentException("Terrain limit cannot be negative", "terrainLimit");
        }

        if (points == null)
        {
            return Vector2.zero;
        }

        Vector2 forceSum = Vector2.zero;
        Vector2 terrainForceSum = Vector2.zero;

        foreach( GravityPoint p in points)
        {
            try
            {
                if (p.enabled)
                {
                    if (p.terrainLimit)
                    {
                        terrainForceSum += p.get2DForce(position, mass);
                    }
                    else {
                        forceSum += p.get2DForce(position, mass);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        // Only the terrain-limited sum is clamped: with terrainLimit 5 and a terrain sum of length
        // 8, it is scaled to length 5 with its direction kept, while other points' forces pass
        // through unclamped.
        if (terrainForceSum.magnitude > terrainLimit)
        {
            terrainForceSum.Normalize();
            terrainForceSum *= terrainLimit;
        }
        return forceSum + terrainForceSum;
    }

    protected virtual float getGravityMagnitude(float distance, float mass)
    {
        // Inside innerRadius the pull is always maxPull, which also avoids dividing by zero when
        // distance equals innerRadius.
        if (distance <= innerRadius)
        {
            return maxPull;
        }

        // Example with strength 10, mass 2, innerRadius 1, sharpnessFactor 1, shift 1: at distance
        // 5 this gives 20 / 4 - 1 = 4, at distance 21 it gives 0, and at 41 it gives -0.5.
        float magnitude = (strength * mass) / ((distance - innerRadius) * sharpnessFactor) - shift;

        // Capped at maxPull, and a value whose sign is opposite to the mass's sign becomes 0, so
        // the -0.5 above gives no pull rather than a push.
        return (magnitude > maxPull)
               ? maxPull
                : (Math.Sign(mass) * magnitude < 0)
                   ? 0
                   : magnitude;
    }

    public virtual Vector2 get2DForce(Vector2 position, float mass)
    {
        // Points from the body toward this point, so a positive magnitude pulls the body in; the
        // Vector2 cast drops the z component.
        Vector2 direction = (Vector2)this.transform.position - position;
        
        return direction.normalized * this.getGravityMagnitude(direction.magnitude, mass);
    }

    public static Vector3 get3DForceFromAll(Vector3 position, float mass)
    {

        if (points == null)
        {
            return Vector2.zero;
        }

        Vector3 forceSum = Vector3.zero;

        foreach (GravityPoint p in points)
        {
            try
            {
                if (p.enabled)
                {
                    forceSum += p.get3DForce(position, mass);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        return forceSum;
    }

    public static Vector3 get3DForceFromAll(Vector3 position, float mass, float terrainLimit)
    {
        if (terrainLimit < 0)
        {
            throw new ArgumentException("Terrain limit cannot be negative", "terrainLimit");
        }

        if (points == null)
        {
            return Vector2.zero;
        }

        Vector3 forceSum = Vector3.zero;
        Vector3 terrainForceSum = Vector3.zero;

        foreach (GravityPoint p in points)
        {
            try
            {
                if (p.enabled)
                {
                    if (p.terrainLimit)
                    {
                        terrainForceSum += p.get3DForce(position, mass);
                    }
                    else
                    {
                        forceSum += p.get3DForce(position, mass);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        if (terrainForceSum.magnitude > terrainLimit)
        {
            terrainForceSum.Normalize();
            terrainForceSum *= terrainLimit;
        }
        return forceSum + terrainForceSum;
    }

    public virtual Vector3 get3DForce(Vector3 position, float mass)
    {
        Vector3 direction = this.transform.position - position;
        return direction.normalized * this.getGravityMagnitude(direction.magnitude, mass);
    }

    #endregion

    #region Unity

    public void Start()
    {
        if (points == null)
        {
            points = new HashSet<GravityPoint>();
        }
        points.Add(this);
    }

    public void OnEnable()
    {
        if (points == null)
        {
            points = new HashSet<GravityPoint>();
        }
        points.Add(this);
    }

    public void OnDisable()
    {
        if (points != null)
        {
            points.Remove(this);
        }
    }

    public static int Count()
    {
        return (points == null) ? 0 : points.Count;
    }

    public virtual void OnDrawGizmosSelected()
    {

        Gizmos.color = Color.red;
        // Both spheres use a fixed mass of 13, so they show the radii only for a body of that
        // mass.
        Gizmos.DrawWireSphere(this.transform.position, this.getInnerRadius(13));
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(this.transform.position, this.getOuterRadius(13));
    }

    public virtual void drawGizmosForBody(GravityBody gb)
    {

        // Uses the 3D distance and the body's current mass, and draws only when there is pull,
        // coloured from green at no pull to red at maxPull.
        float magnitude = getGravityMagnitude(Vector3.Distance(this.transform.position, gb.transform.position), gb.getCurrentMass());

        if (magnitude > 0)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = Color.Lerp(Color.green, Color.red, magnitude / maxPull);
            Gizmos.DrawLine(transform.InverseTransformPoint(gb.transform.position), new Vector3());
        }
    }

    public static IEnumerable<GravityPoint> getGravityPoints()
    {
        return (points == null) ? new GravityPoint[] {}: points;
    }

    protected virtual float getInnerRadius(float mass)
    {
        // Distance at which the formula first reaches maxPull, found by setting it equal to
        // maxPull and solving for distance; with the example values it is 20 / 1001 + 1.
        return strength * mass / (sharpnessFactor * (shift + maxPull)) + innerRadius;
    }

    protected virtual float getOuterRadius(float mass)
    {
        // Distance at which the formula falls to zero; with the example values it is 20 / 1 + 1 =
        // 21, matching the zero pull at distance 21.
        return strength * mass / (sharpnessFactor * shift) + innerRadius;
    }
    #endregion
}
