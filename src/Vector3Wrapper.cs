using UnityEngine;

/// <summary>
/// Provides Lua access to Vector3 object.
/// Lua has no overloading or nested types, so the methods created will look a little backwards.
/// </summary>
public class Vector3Wrapper
{
    private static Vector3Wrapper instance;
    private Vector3Wrapper()
    {

    }

    public static Vector3Wrapper getInstance()
    {
        if (instance == null)
        {
            instance = new Vector3Wrapper();
        }
        return instance;
    }

    /// <summary>
    /// Calculates the angle between two vectors
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns>The angle between two vectors</returns>
    public float Angle(Vector3 from, Vector3 to)
    {
        return Vector3.Angle(from, to);
    }

    /// <summary>
    /// Gets the unit vector in the z direction for "behind"
    /// </summary>
    /// <returns></returns>
    public Vector3 back()
    {
        return Vector3.back;
    }

    /// <summary>
    /// Clamps a vector to a maximum length
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="maxLength"></param>
    /// <returns>A vector with length equal to or less than maxLength</returns>
    public Vector3 clampMagnitude(Vector3 vector, double maxLength)
    {
        return Vector3.ClampMagnitude(vector, (float)maxLength);
    }

    /// <summary>
    /// The cross product between two vectors
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The cross product of the two vectors</returns>
    public Vector3 cross(Vector3 lhs, Vector3 rhs)
    {
        return Vector3.Cross(lhs, rhs);
    }

    /// <summary>
    /// Calculates the distance between two vectors
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>The distance between two vectors</returns>
    public float Distance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a, b);
    }

    /// <summary>
    /// Calculates the dot product between two vectors
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The dot product of the two vectors</returns>
    public float Dot(Vector3 lhs, Vector3 rhs)
    {
        return Vector3.Dot(lhs, rhs);
    }

    /// <summary>
    /// The negative unit vector in the (0, -1, 0) direction
    /// </summary>
    /// <returns>Vector3(0, -1.0, 0)</returns>
    public Vector3 down()
    {
        return Vector3.down;
    }

    /// <summary>
    /// Checks equality between two Vector3 objects
    /// </summary>
    /// <param name="objA"></param>
    /// <param name="objB"></param>
    /// <returns>[TRUE/FALSE]</returns>
    public bool Equals(Vector3 objA, Vector3 objB)
    {
        return objA.Equals(objB);
    }

    /// <summary>
    /// Calculates the components of the first vector that is excluded from the second vector
    /// </summary>
    /// <param name="excludeThis"></param>
    /// <param name="fromThat"></param>
    /// <returns>Vector3 difference of the input arguments</returns>
    public Vector3 Exclude(Vector3 excludeThis, Vector3 fromThat)
    {
        return Vector3.Exclude(excludeThis, fromThat);
    }

    /// <summary>
    /// Gets the unit vector in the z direction for "forward"
    /// </summary>
    /// <returns></returns>
    public Vector3 forward()
    {
        return Vector3.forward;
    }

    /// <summary>
    /// Gets the epsilon value for Vector3, currently 0.00001F
    /// </summary>
    /// <returns></returns>
    public float kEpsilon()
    {
        return 0.00001F;
    }

    /// <summary>
    /// Gets the unit vector in the (-1, 0, 0) direction
    /// </summary>
    /// <returns></returns>
    public Vector3 left()
    {
        return Vector3.left;
    }

    /// <summary>
    /// Linearly interpolates between two vectors
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="t"></param>
    /// <returns>The interpolated vector</returns>
    public Vector3 Lerp(Vector3 from, Vector3 to, double t)
    {
        return Vector3.Lerp(from, to, (float)t);
    }

    /// <summary>
    /// The magnitude of a vector
    /// </summary>
    /// <param name="a"></param>
    /// <returns>The magnitude of the input argument</returns>
    public double Magnitude(Vector3 a)
    {
        return Vector3.Magnitude(a);
    }

    /// <summary>
    /// Returns the maximum value of each pair of components
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The maximum value in each dimension</returns>
    public Vector3 Max(Vector3 lhs, Vector3 rhs)
    {
        return Vector3.Max(lhs, rhs);
    }

    /// <summary>
    /// Returns the minimum value of each pair of components
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The minimum value in each dimension</returns>
    public Vector3 Min(Vector3 lhs, Vector3 rhs)
    {
        return Vector3.Min(lhs, rhs);
    }

    /// <summary>
    /// Moves a vector towards the target by a fixed amount
    /// </summary>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <param name="maxDistanceDelta"></param>
    /// <returns></returns>
    public Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        return Vector3.MoveTowards(current, target, maxDistanceDelta);
    }
    
    /// <summary>
    /// Normalizes a vector
    /// </summary>
    /// <param name="value"></param>
    /// <returns>A normalized vector of unit 1.00 in the direction of the input argument</returns>
    public Vector3 Normalize(Vector3 value)
    {
        return Vector3.Normalize(value);
    }

    /// <summary>
    /// The unit vector in the (1, 1, 1) direction
    /// </summary>
    /// <returns>Vector3(1.0, 1.0, 1.0)</returns>
    public Vector3 one()
    {
        return Vector3.one;
    }

    /// <summary>
    /// Makes two vectors orthonormal
    /// </summary>
    /// <param name="normal"></param>
    /// <param name="tangent"></param>
    public void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
    {
        Vector3.OrthoNormalize(ref normal, ref tangent);
    }

    /// <summary>
    /// Projects a vector on to another vector
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="onNormal"></param>
    /// <returns>The projection of "vector" onto "onNormal"</returns>
    public Vector3 Project(Vector3 vector, Vector3 onNormal)
    {
        return Vector3.Project(vector, onNormal);
    }

    /// <summary>
    /// Checks if two objects are equal
    /// </summary>
    /// <param name="objA"></param>
    /// <param name="objB"></param>
    /// <returns>[TRUE/FALSE]</returns>
    public bool ReferenceEquals(object objA, object objB)
    {
        return object.ReferenceEquals(objA, objB);
    }

    /// <summary>
    /// Reflects a vector off the plane defined by a normal
    /// </summary>
    /// <param name="inDirection"></param>
    /// <param name="inNormal"></param>
    /// <returns>A vector that has components that have been "bounced" off the given normal</returns>
    public Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
    {
        return Vector3.Reflect(inDirection, inNormal);
    }

    /// <summary>
    /// The unit vector in the (1.0, 0.0, 0.0) direction
    /// </summary>
    /// <returns></returns>
    public Vector3 right()
    {
        return Vector3.right;
    }

    /// <summary>
    /// Rotates a vector 'current' towards a target vector
    /// </summary>
    /// <param name="Current"></param>
    /// <param name="target"></param>
    /// <param name="maxRadiansDelta"></param>
    /// <param name="maxMagnitudeDelta"></param>
    /// <returns></returns>
    public Vector3 RotateTowards(Vector3 Current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        return Vector3.RotateTowards(Current, target, maxRadiansDelta, maxMagnitudeDelta);
    }

    /// <summary>
    /// Scales a vector by another vector
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>The Vector3 's' where s.x = a.x*b.x and s.y = a.y*b.y and s.z = a.z*b.z</returns>
    public Vector3 Scale(Vector3 a, Vector3 b)
    {
        return Vector3.Scale(a, b);
    }

    /// <summary>
    /// Spherically interpolates between two vectors
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public Vector3 Slerp(Vector3 from, Vector3 to, float t)
    {
        return Vector3.Slerp(from, to, t);
    }

    /// <summary>
    /// Compute average velocty to reach a target vector in 'smoothTime' amount
    /// </summary>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <param name="currentVelocity"></param>
    /// <param name="smoothTime"></param>
    /// <returns></returns>
    public Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
    {
        return Vector3.SmoothDamp(current, target, ref currentVelocity, smoothTime);
    }

    /// <summary>
    /// The squared magnitude of a vector
    /// </summary>
    /// <param name="a"></param>
    /// <returns>The squared magnitude of the input argument</returns>
    public double SqrMagnitude(Vector3 a)
    {
        return Vector3.SqrMagnitude(a);
    }

    /// <summary>
    /// The unit vector for (0.0, 1.0, 0.0)
    /// </summary>
    /// <returns></returns>
    public Vector3 up()
    {
        return Vector3.up;
    }

    /// <summary>
    /// Gets the zero vector
    /// </summary>
    /// <returns>Vector3(0.0, 0.0, 0.0)</returns>
    public Vector3 zero()
    {
        return Vector3.zero;
    }

    public Vector3 New(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    ///Operator overloaders not supported in Lua
    #region Vector3Operators
    public Vector3 Add(Vector3 a, Vector3 b)
    {
        return a + b;
    }
    public Vector3 Subtract(Vector3 a, Vector3 b)
    {
        return a - b;
    }
    public Vector3 Multiply(Vector3 a, float multiplier)
    {
        return a * multiplier;
    }
    public Vector2 DecreaseDimension(Vector3 org)
    {
        return (Vector2)org;
    }
    #endregion
    #region Additional vector3 methods

    /// <summary>
    /// Returns a random vector from the unit sphere
    /// </summary>
    /// <returns>Vector3</returns>
    public Vector3 RandomInsideSphere(float radius)
    {
        return Random.insideUnitSphere*radius;
    }

    /// <summary>
    /// Returns a random vector on the surface of a sphere
    /// </summary>
    /// <returns>Vector3</returns>
    public Vector3 RandomOnSphere(float radius)
    {
        return Random.onUnitSphere*radius;
    }

    /// <summary>
    /// Changes the magnitude of the Vector3
    /// </summary>
    /// <returns>Vector3</returns>
    public Vector3 SetMagnitude(Vector3 vector, float length)
    {
        return vector.normalized * length;
    }

    /// <summary>
    /// Returns the same Vector but negative
    /// </summary>
    /// <returns>Vector3</returns>
    public Vector3 Invert(Vector3 v)
    {
        return -v;
    }
    #endregion
}
