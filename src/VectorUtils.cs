using UnityEngine;

/// <summary>
/// Contains some helper-functions for vectors
/// </summary>
public class VectorUtils
{
    /// <summary>
    /// Names of the axes
    /// </summary>
    public enum axis {x, y, z};

    /// <summary>
    /// Constuctor (dummy)
    /// </summary>
    public VectorUtils()
    {   }
    
    /// <summary>
    /// Returns a 2D Vector created from a Vector3 by deleting one of the coordinates
    /// </summary>
    /// <param name="vector">the vector to decrease the dimensions</param>
    /// <param name="axisToRemove">the axis to delete</param>
    /// <returns>a 2D Vector created by the given Vector3 with deleted dimension</returns>
    public static Vector2 decreaseDimension(Vector3 vector, axis axisToRemove)
    {
        // Removing x gives (y, z), removing y gives (x, z) and removing z gives (x, y); for
        // example, (1, 2, 3) with y removed becomes (1, 3).
        return new Vector2(
                        axisToRemove == axis.x ? vector.y : vector.x,
                        (axisToRemove == axis.z) ? vector.y : vector.z
                        );
    }
}
