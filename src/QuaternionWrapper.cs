using UnityEngine;

/// <summary>
/// Provides Lua access to Quaternion object.
/// Lua has no overloading or nested types, so the methods created will look a little backwards.
/// </summary>
public class QuaternionWrapper
{

    /// <summary>
    /// One shared instance, created on the first getInstance call; the private constructor prevents
    /// any others.
    /// </summary>
    private static QuaternionWrapper instance;
    private QuaternionWrapper()
    {

    }

    public static QuaternionWrapper getInstance()
    {
        if (instance == null)
        {
            instance = new QuaternionWrapper();
        }
        return instance;
    }

    /// <summary>
    /// The angle between two rotations.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public double Angle(Quaternion a, Quaternion b)
    {
        // Unity returns float; it is widened to double because Lua hands numbers over as doubles.
        return Quaternion.Angle(a, b);
    }

    /// <summary>
    /// Creates a rotation which rotates angle degrees around axis.
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="axis"></param>
    /// <returns></returns>
    public Quaternion AngleAxis(double angle, Vector3 axis)
    {
        // Narrowed to float, so precision beyond float range is lost, as in every double parameter
        // here.
        return Quaternion.AngleAxis((float)angle, axis);
    }

    /// <summary>
    /// The dot product between two rotations.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public double Dot(Quaternion a, Quaternion b)
    {
        return Quaternion.Dot(a, b);
    }

    /// <summary>
    /// Returns a rotation that rotates z degrees around the z axis, x degrees around the x axis, and y degrees around the y axis; applied in that order.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    public Quaternion EulerXYZ(float x, float y, float z)
    {
        return Quaternion.Euler(x, y, z);
    }
    /// <summary>
    /// Returns a rotation that rotates z degrees around the z axis, x degrees around the x axis, and y degrees around the y axis; applied in that order.
    /// </summary>
    /// <param name="euler"></param>
    /// <returns></returns>
    public Quaternion Euler(Vector3 euler)
    {
        return Quaternion.Euler(euler);
    }

    /// <summary>
    /// Creates a rotation which rotates from fromDirection to toDirection.
    /// </summary>
    /// <param name="fromDirection"></param>
    /// <param name="toDirection"></param>
    /// <returns></returns>
    public Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        return Quaternion.FromToRotation(fromDirection, toDirection);
    }

    /// <summary>
    /// Returns the Inverse of rotation.
    /// </summary>
    /// <param name="rotation"></param>
    /// <returns></returns>
    public Quaternion Inverse(Quaternion rotation)
    {
        return Quaternion.Inverse(rotation);
    }


    /// <summary>
    /// Interpolates linearly between from and to by t. 
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public Quaternion Lerp(Quaternion from, Quaternion to, double t)
    {
        return Quaternion.Lerp(from, to, (float)t);
    }

    /// <summary>
    /// Creates a rotation with the specified forward and upwards directions.
    /// </summary>
    /// <param name="forward"></param>
    /// <param name="upwards"></param>
    /// <returns></returns>
    public Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        // A zero vector in either argument yields the identity rotation instead of reaching Unity.
        // The check is exact, so a tiny nonzero vector still passes through.
        if (forward.Equals(Vector3.zero))
        {
            return Quaternion.identity;
        }
        else if (upwards.Equals(Vector3.zero))
        {
            return Quaternion.identity;
        }
        else
        {
            return Quaternion.LookRotation(forward, upwards);
        }
    }

    /// <summary>
    /// Rotates from towards to.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="maxDegreesDelta"></param>
    /// <returns></returns>
    public Quaternion RotateTowards(Quaternion from, Quaternion to, double maxDegreesDelta)
    {
        return Quaternion.RotateTowards(from, to, (float)maxDegreesDelta);
    }

    /// <summary>
    /// Spherically interpolates between a and b by t.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public Quaternion Slerp(Quaternion from, Quaternion to, float t)
    {
        // Takes float t where Lerp takes double; Unity clamps t to [0, 1] in both.
        return Quaternion.Slerp(from, to, t);
    }

    public Quaternion zero()
    {
        // Euler(0,0,0) is the identity (0,0,0,1), not the all-zero default struct (0,0,0,0), which
        // is not a valid rotation.
        return Quaternion.Euler(Vector3.zero); // for some reason raw Quaternions do not work
    }

    // Operators

    /// <summary>
    /// Are two quaternions equal to each other?
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public bool Equals(Quaternion a, Quaternion b)
    {
        // Unity's == compares by dot product within a small tolerance, not component by component.
        // q and -q encode the same rotation but compare unequal.
        return a == b;
    }

    /// <summary>
    /// Combines rotations lhs and rhs.
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns></returns>
    public Quaternion Multiply(Quaternion lhs, Quaternion rhs)
    {
        // Not commutative: the result applies rhs first, then lhs. Swapping the arguments
        // generally gives a different rotation.
        return lhs * rhs;
    }

    /// <summary>
    /// A random uniform rotation
    /// </summary>
    /// <returns></returns>
    public Quaternion RandomUniform()
    {
        return Random.rotationUniform;
    }

    /// <summary>
    /// A random non-uniform rotation
    /// </summary>
    /// <returns></returns>
    public Quaternion RandomNonUniform()
    {
        return Random.rotation;
    }
}
