using UnityEngine;
using LuaInterface;

public class PhysicsWrapper
{
    private static PhysicsWrapper instance;
    private PhysicsWrapper()
    {

    }

    public static PhysicsWrapper getInstance()
    {
        if (instance == null)
        {
            instance = new PhysicsWrapper();
        }
        return instance;
    }

    /// <summary>
    /// Translates from layer name to layer number
    /// </summary>
    /// <param name="layerName"></param>
    /// <returns></returns>

    public int nameToLayer(string layerName)
    {
        return LayerMask.NameToLayer(layerName);
    }
    /// <summary>
    /// Perform a raycast with no layer filtering
    /// </summary>
    /// <param name="ray">The "ray" to cast</param>
    /// <param name="distance">The distance to cast</param>
    /// <returns></returns>
    public bool Raycast(
        Ray ray, 
        float distance = Mathf.Infinity
    )
    {
        return Physics.Raycast(ray, distance);
    }

    /// <summary>
    /// Perform a raycast with layer filtering
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="layerMask"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public bool RaycastLayer(
        Ray ray,
        int layerMask,
        float distance = Mathf.Infinity
    )
    {
        return Physics.Raycast(ray, distance, layerMask);
    }

    /// <summary>
    /// Perform a raycast filtering by layer name
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="layerName"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public bool RaycastLayerName(
        Ray ray,
        string layerName,
        float distance = Mathf.Infinity
    )
    {
        return Physics.Raycast(ray, distance, 1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Perform a raycast between two points
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public bool Linecast(Vector3 start, Vector3 end)
    {
        return Physics.Linecast(start, end);
    }

    /// <summary>
    /// Perform a raycast between two points and return the entire RaycastHit, if any
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public object LinecastInfo(Vector3 start, Vector3 end)
    {
        RaycastHit hit;
        return Physics.Linecast(start, end, out hit) ? (object)hit : null;
    }

    /// <summary>
    /// Perform a raycast between two points and return the entire RaycastHit, if any
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public object LinecastInfoLayer(Vector3 start, Vector3 end, int layerMask)
    {
        RaycastHit hit;
        return Physics.Linecast(start, end, out hit, layerMask) ? (object)hit : null;
    }


    /// <summary>
    /// Perform a raycast between two points and return the entire RaycastHit, if any
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public object LinecastInfoLayerName(Vector3 start, Vector3 end, string layerName)
    {
        RaycastHit hit;
        return Physics.Linecast(start, end, out hit, 1 << LayerMask.NameToLayer(layerName)) ? (object)hit : null;
    }

    /// <summary>
    /// Perform a raycast between two points with layer filtering
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public bool LinecastLayer(Vector3 start, Vector3 end, int layerMask)
    {
        return Physics.Linecast(start, end, layerMask);
    }


    /// <summary>
    /// Perform a raycast between two points filtering by layer name
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public bool LinecastLayerMask(Vector3 start, Vector3 end, string layerName)
    {
        return Physics.Linecast(start, end, 1 << LayerMask.NameToLayer(layerName));
    }
    /// <summary>
    /// Perform a raycast with no layer filtering and return all resultant RaycastHits
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public RaycastHit[] RaycastAll(
        Ray ray,
        float distance = Mathf.Infinity
    )
    {
        return Physics.RaycastAll(ray, distance);
    }

    /// <summary>
    /// Perform a raycast with layer filtering and return all resultant RaycastHits
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="layerMask"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public RaycastHit[] RaycastLayerAll(
        Ray ray,
        int layerMask,
        float distance = Mathf.Infinity
    )
    {
        return Physics.RaycastAll(ray, distance, layerMask);
    }

    /// <summary>
    /// Perform a raycast with name layer filtering and return all resultant RaycastHits
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="layerName"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public RaycastHit[] RaycastLayerNameAll(
        Ray ray,
        string layerName,
        float distance = Mathf.Infinity
    )
    {
        return Physics.RaycastAll(ray, distance, 1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Check if anything was within "radius" of "position" by all layers
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public bool SphereCast(Vector3 position, float radius)
    {
        return Physics.CheckSphere(position, radius);
    }

    /// <summary>
    /// Check if anything in a layer was within "radius" of "position"
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <param name="layerMask"></param>
    /// <returns></returns>
    public bool SphereCastLayer(Vector3 position, float radius, int layerMask)
    {
        return Physics.CheckSphere(position, radius, layerMask);
    }

    /// <summary>
    /// Check if anything in a layer (referenced by name) was within "radius" of "position"
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <param name="layerName"></param>
    /// <returns></returns>
    public bool SphereCastLayerName(Vector3 position, float radius, string layerName)
    {
        return Physics.CheckSphere(position, radius, 1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Returns all colliders overlapping with specified radius of a position and with any layer
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public Collider[] OverlapSphere(Vector3 position, float radius)
    {
        return Physics.OverlapSphere(position, radius);
    }

    /// <summary>
    /// Returns all colliders overlapping with specified radius of a position with provided layer
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <param name="layerMask"></param>
    /// <returns></returns>
    public Collider[] OverlapSphereLayer(Vector3 position, float radius, int layerMask)
    {
        return Physics.OverlapSphere(position, radius, layerMask);
    }

    /// <summary>
    /// Returns all colliders overlapping with specified radius of a position with provided layer name
    /// </summary>
    /// <param name="position"></param>
    /// <param name="radius"></param>
    /// <param name="layerName"></param>
    /// <returns></returns>
    public Collider[] OverlapSphereLayerName(Vector3 position, float radius, string layerName)
    {
        return Physics.OverlapSphere(position, radius, 1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Ignore collisions between two objects. Can be used (for example) when two colliders
    /// are intersecting but you don't want a collision to trigger, like in a BOMB! killer
    /// </summary>
    /// <param name="collider1"></param>
    /// <param name="collider2"></param>
    public void IgnoreCollision(Collider collider1, Collider collider2)
    {
        Physics.IgnoreCollision(collider1, collider2);
    }

    /// <summary>
    /// Ignores collisions between every object inside the table.
    /// </summary>
    /// <param name="table"></param>
    public void IgnoreCollisions(LuaTable table)
    {
        int objectIndex = 1;
        while (true)
        {
            object col = table[++objectIndex];
            if (col == null)
                break;
            for (int i = 1; i < objectIndex; i++)
                Physics.IgnoreCollision((Collider)col, (Collider)table[i]);

        }
    }

    /// <summary>
    /// Sets the rigidbody's collision detection
    /// </summary>
    /// <param name="rigidbody"></param>
    /// <param name="collisionMode"></param>
    public void SetCollisionDetectionMode(Rigidbody rigidbody, int collisionMode)
    {
        rigidbody.collisionDetectionMode = (CollisionDetectionMode)collisionMode;
    }
}
