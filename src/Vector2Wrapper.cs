using UnityEngine;

/// <summary>
/// Provides Lua access to Vector2 object.
/// Lua has no overloading or nested types, so the methods created will look a little backwards.
/// </summary>
public class Vector2Wrapper
{

    private static Vector2Wrapper instance;
    private Vector2Wrapper()
    {

    }

    public static Vector2Wrapper getInstance()
    {
        if (instance == null)
        {
            instance = new Vector2Wrapper();
        }
        return instance;
    }

    /// <summary>
    /// Calculates the angle between two vectors
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns>The angle between two vectors</returns>
    public float Angle(Vector2 from, Vector2 to)
    {
        return Vector2.Angle(from, to);
    }

    /// <summary>
    /// Clamps a vector to a maximum length
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="maxLength"></param>
    /// <returns>A vector with length equal to or less than maxLength</returns>
    public Vector2 clampMagnitude(Vector2 vector, double maxLength)
    {
        return Vector2.ClampMagnitude(vector, (float)maxLength);
    }

    /// <summary>
    /// Calculates the distance between two vectors
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>The distance between two vectors</returns>
    public double Distance(Vector2 a, Vector2 b)
    {
        return Vector2.Distance(a, b);
    }

    /// <summary>
    /// Calculates the dot product between two vectors
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The dot product of the two vectors</returns>
    public double Dot(Vector2 lhs, Vector2 rhs)
    {
        return Vector2.Dot(lhs, rhs);
    }

    /// <summary>
    /// The -1 unit vector down for Vector2
    /// </summary>
    /// <returns>(0.00, -1.00)</returns>
    public Vector2 down()
    {
        return -Vector2.up;
    }

    /// <summary>
    /// Checks equality between two Vector2 objects
    /// </summary>
    /// <param name="objA"></param>
    /// <param name="objB"></param>
    /// <returns>[TRUE/FALSE]</returns>
    public bool Equals(Vector2 objA, Vector2 objB)
    {
        return objA.Equals(objB);
    }

    /// <summary>
    /// The epsilon value for a Vector2
    /// </summary>
    /// <returns>9.99999747378752E-06 </returns>
    public double kEpsilon()
    {
        return 9.999999747378752E-06;
    }

    /// <summary>
    /// The left unit vector for a Vector2
    /// </summary>
    /// <returns>(-1.00, 0.00)</returns>
    public Vector2 left()
    {
        return -Vector2.right;
    }

    /// <summary>
    /// Linearly interpolates between two vectors
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="t"></param>
    /// <returns>The interpolated vector</returns>
    public Vector2 Lerp(Vector2 from, Vector2 to, double t)
    {
        return Vector2.Lerp(from, to, (float)t);
    }

    /// <summary>
    /// The magnitude of a vector
    /// </summary>
    /// <param name="a"></param>
    /// <returns>The magnitude of the input argument</returns>
    public double Magnitude(Vector2 a)
    {
        return a.magnitude;
    }

    /// <summary>
    /// Returns the maximum value of each pair of components
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The maximum value in each dimension</returns>
    public Vector2 Max(Vector2 lhs, Vector2 rhs)
    {
        return Vector2.Max(lhs, rhs);
    }

    /// <summary>
    /// Returns the minimum value of each pair of components
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns>The minimum value in each dimension</returns>
    public Vector2 Min(Vector2 lhs, Vector2 rhs)
    {
        return Vector2.Min(lhs, rhs);
    }

    /// <summary>
    /// Moves a vector towards another vector
    /// </summary>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <param name="maxDistanceDelta"></param>
    /// <returns>The position that better equals the "target", by "maxDistanceDelta" units</returns>
    public Vector2 MoveTowards(Vector2 current, Vector2 target, double maxDistanceDelta)
    {
        return Vector2.MoveTowards(current, target, (float)maxDistanceDelta);
    }

    /// <summary>
    /// Normalizes a vector
    /// </summary>
    /// <param name="value"></param>
    /// <returns>A normalized vector of unit 1.00 in the direction of the input argument</returns>
    public Vector2 Normalize(Vector2 value)
    {
        return value.normalized;
    }

    /// <summary>
    /// The one unit vector for a Vector2
    /// </summary>
    /// <returns>(1.00, 1.00)</returns>
    public Vector2 one()
    {
        return Vector2.one;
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
    /// The right unit vector for a Vector2
    /// </summary>
    /// <returns>(1.00, 0.00)</returns>
    public Vector2 right()
    {
        return Vector2.right;
    }

    /// <summary>
    /// Scales a vector by another vector
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>The Vector2 's' where s.x = a.x*b.x and s.y = a.y*b.y</returns>
    public Vector2 Scale(Vector2 a, Vector2 b)
    {
        return Vector2.Scale(a, b);
    }

    /// <summary>
    /// The squared magnitude of a vector
    /// </summary>
    /// <param name="a"></param>
    /// <returns>The squared magnitude of the input argument</returns>
    public double SqrMagnitude(Vector2 a)
    {
        return Vector2.SqrMagnitude(a);
    }

    /// <summary>
    /// The up unit vector for a Vector2
    /// </summary>
    /// <returns>(0.00, 1.00)</returns>
    public Vector2 up()
    {
        return Vector2.up;
    }

    /// <summary>
    /// The zero vector for a Vector2
    /// </summary>
    /// <returns>(0.00, 0.00)</returns>
    public Vector2 zero()
    {
        return Vector2.zero;
    }

    public Vector2 New(double x, double y)
    {
        return new Vector2((float)x, (float)y);
    }

    /// <summary>
    /// Converts a vector3 to a vector2 with values
    /// </summary>
    /// <param name="a_vector3"></param>
    /// <returns></returns>
    public Vector2 NewFromVector3(Vector3 a_vector3)
    {
        return new Vector2(a_vector3.x, a_vector3.y);
    }

    ///Operator overloaders not supported in Lua
    #region Vector2Operators
    public Vector2 Add(Vector2 a, Vector2 b)
    {
        return a + b;
    }
    public Vector2 Subtract(Vector2 a, Vector2 b)
    {
        return a - b;
    }
    public Vector2 Multiply(Vector2 a, double multiplier)
    {
        return a * (float)multiplier;
    }
    public Vector3 ToVector3(Vector2 org)
    {
        return (Vector3)org;
    }
    #endregion
    #region Additional vector2 methods

    /// <summary>
    /// Returns a random vector from the unit sphere
    /// </summary>
    /// <returns>Vector2</returns>
    public Vector2 RandomInsideSphere(float radius)
    {
        return Random.insideUnitCircle*radius;
    }

    /// <summary>
    /// Returns a random vector on the surface of a sphere
    /// </summary>
    /// <returns>Vector2</returns>
    public Vector2 RandomOnSphere(float radius)
    {
        float alpha = Random.Range(0, 2.0f * Mathf.PI);
        return new Vector2(Mathf.Cos(alpha), Mathf.Sin(alpha)) * radius;
    }

    /// <summary>
    /// Changes the magnitude of the Vector2
    /// </summary>
    /// <returns>Vector2</returns>
    public Vector2 SetMagnitude(Vector2 vector, float length)
    {
        return vector.normalized * length;
    }
    #endregion
}
