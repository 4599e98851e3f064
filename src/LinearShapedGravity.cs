/*
 * Gravity source shaped as 2D line segments, each joining two local-space vertices. A force query
 * moves the position into local space, sums the force of every edge and turns the sum back into a
 * world direction. An edge pulls only points on its side facing away from the local origin. The
 * pull points toward the line through the edge, and past an end only where smoothEdges allows it.
 * The editor members keep the vertexes, edges and cached edge lengths in step with each other.
 * importMesh builds the edges from the triangles around the mesh vertex nearest the origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class LinearShapedGravity : LinearGravityPoint, MeshImport
{
    [HideInInspector]
    [SerializeField]
    private Vector2[] vertexes;
    /// <summary>
    /// Flat pairs of indices: edge i joins vertexes[edges[2i]] and vertexes[edges[2i+1]], so the
    /// length must stay even.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int[] edges;
    /// <summary>
    /// Entry 2i belongs to the start of edge i and 2i+1 to its end; a null array or a missing entry
    /// counts as smooth.
    /// </summary>
    public bool[] smoothEdges;
    /// <summary>
    /// Cached length of each edge. getEdges counts edges by this array, so it must be rebuilt
    /// whenever edges change.
    /// </summary>
    private float[] magnitudes;

    #region Unity
    public override Vector2 get2DForce(Vector2 position, float mass)
    {
        if (edges != null)
        {
            // TransformDirection below ignores scale and position, so the force is computed in
            // local units and only rotated back to world space.
            position = transform.InverseTransformPoint(position);
            Vector2 forceSum = Vector2.zero;

            foreach (EdgeCollection.Edge edge in this.getEdges() )
            {
                forceSum += this.get2DForce(position, mass, edge);
            }

            return transform.TransformDirection( forceSum );

        } else {
            return Vector2.zero;
        }
    }

    public override Vector3 get3DForce(Vector3 position, float mass)
    {
        if (edges != null)
        {
            position = transform.InverseTransformPoint(position);
            Vector3 forceSum = Vector3.zero;

            foreach (EdgeCollection.Edge edge in this.getEdges())
            {
                forceSum += this.get3DForce(position, mass, edge);
            }

            return transform.TransformDirection(forceSum);

        }
        else
        {
            return Vector3.zero;
        }
    }


    public override void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        this.drawGizmo();
    }

    public override void drawGizmosForBody(GravityBody gb)
    {
        if (edges != null)
        {
            if (magnitudes == null)
            {
                calculateMagnitudes();
            }
            Gizmos.matrix = transform.localToWorldMatrix;

            Vector3 position = transform.InverseTransformPoint( gb.transform.position );

            foreach (EdgeCollection.Edge edge in this.getEdges())
            {

                // The foot lies on the infinite line through the edge, so for end regions the
                // gizmo line can end beyond the segment.
                Vector3 normalPosition = getClosestPointOnLine(edge.startPoint, edge.endPoint, (Vector2)position);

                float mass = gb.getCurrentMass();
                float magnitude = this.get2DForce(position, mass, edge).magnitude;
                if (magnitude > 0)
                {
                    // Colour moves from blue toward red as the force nears mass * innerStrength.
                    Gizmos.color = Color.Lerp(Color.blue, Color.red, magnitude / (mass * innerStrength));
                    Gizmos.DrawLine(position, normalPosition);

                }
            }

        }
    }
    #endregion

    #region Private
    public virtual Vector2 get2DForce(Vector2 localPosition, float mass, EdgeCollection.Edge edge)
    {
        // Points on the origin's side of the edge line get no pull from this edge.
        if ( !this.pointIsAboveNormal(localPosition, edge) ) {
            return Vector2.zero;
        } else {

            Vector2 direction = (edge.endPoint - edge.startPoint).normalized;
            
            
            float distanceAlongEdge = Vector2.Dot( localPosition - edge.startPoint, direction);
            // Example: edge (0,1)-(2,1), position (1,3): direction (1,0), distanceAlongEdge 1,
            // foot (1,1), normalVector (0,-2).
            Vector2 normalPosition = edge.startPoint + distanceAlongEdge * direction;
            Vector2 normalVector = normalPosition - localPosition;
            Vector2 edgeNormal = new Vector2(-direction.y, direction.x);
            float distanceFromEdge = 0;

            if (distanceAlongEdge >= 0)
            {

                // Past the end: a sharp end gives no force; a smooth end keeps the overshoot and
                // measures the distance to the end vertex.
                if (distanceAlongEdge > edge.length)
                {
                    if ( !this.edgeVertexIsSmooth( edge.index * 2 + 1 ) )   {
                        return Vector2.zero;
                    } 
                    distanceAlongEdge -= edge.length;
                    distanceFromEdge = Vector2.Distance(localPosition, edge.endPoint);
                } else {
                    // Within the segment, the along-edge offset is zeroed so the multiplier below
                    // is 1 and the distance is perpendicular.
                    distanceAlongEdge = 0;
                    distanceFromEdge = normalVector.magnitude;
                }
            } else {
                // Before the start, distanceAlongEdge stays negative; Abs below handles the sign.
                if ( !this.edgeVertexIsSmooth(edge.index * 2) ) {
                    return Vector2.zero;
                } 
                distanceFromEdge = Vector2.Distance(localPosition, edge.startPoint);
            }

            /* Makes it so that the closer you are along the edge normal (perpendicular to the edge), the stronger force 
             * you will get. This will increment the gravity on outer edges. 
             */

            float normalForceMultiplier;
            if (distanceAlongEdge == 0)
            {
                normalForceMultiplier = 1f;
            }
            else
            {
                // Ratio of perpendicular offset to overshoot, capped at 1: a point 2 past the end
                // and 1 off the line gets 0.5, which fades the pull around corners.
                normalForceMultiplier = Mathf.Min(1, Mathf.Abs(Vector2.Dot(edgeNormal, localPosition - edge.startPoint) / distanceAlongEdge));
            }
            float maxGravityRadius = (innerRadius + outerRadius) / 2;

            // The direction always points at the foot on the infinite line, even in end regions.
            // The strength grows with edge length up to the mean of innerRadius and outerRadius.
            return normalVector.normalized
                   * this.getGravityMagnitude(distanceFromEdge, mass) 
                   * Mathf.Min(edge.length, maxGravityRadius)
                   * normalForceMultiplier;

        }
    }

    #region Misc functions

    public virtual Vector3 get3DForce(Vector3 localPosition, float mass, EdgeCollection.Edge edge)
    {
        // The Vector3 converts to Vector2, so z is dropped and the result has z = 0.
        return this.get2DForce(localPosition, mass, edge);
    }

    /// <summary>
    /// The projection is not clamped to the segment; a zero-length line gives a zero direction and
    /// returns lineStart.
    /// </summary>
    private static Vector2 getClosestPointOnLine(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        Vector2 direction = (lineEnd - lineStart).normalized;

        float distanceAlongLine = Vector2.Dot(point - lineStart, direction);

        return lineStart + direction * distanceAlongLine;
    }

    private static Vector3 getClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 direction = (lineEnd - lineStart).normalized;

        float distanceAlongLine = Vector3.Dot(point - lineStart, direction);

        return lineStart + direction * distanceAlongLine;
    }

    private bool pointIsAboveNormal(Vector2 localPosition, EdgeCollection.Edge edge)
    {
        Vector2 direction = (edge.endPoint - edge.startPoint).normalized;
        Vector2 normal = new Vector2(-direction.y, direction.x);

        // Flips the normal to point away from the local origin. Example: edge (0,1)-(2,1) keeps
        // (0,1), so (1,3) is above and (1,0) is not.
        if (Vector2.Dot(normal, edge.startPoint) < 0)
        {
            normal = -normal;
        }
        return Vector2.Dot(localPosition - edge.startPoint, normal) > 0;
    }

    private bool edgeVertexIsSmooth(int edgeVertex)
    {
        if (this.smoothEdges == null)
        {
            return true;
        }
        else if (this.smoothEdges.Length > edgeVertex)
        {
            return this.smoothEdges[edgeVertex];
        }
        else
        {
            return true;
        }
    }

    #endregion
    #endregion

    #region Editor
    /// <summary>
    /// Cached lengths must exist before getEdges is used by force queries.
    /// </summary>
    public void Awake()
    {
        this.calculateMagnitudes();
    }

    public int VertexCount
    {
        get { return (vertexes == null ? 0 : vertexes.Length); }
        // Negative counts throw. Shrinking first removes every edge touching a dropped index, then
        // truncates; growing pads with zero vectors.
        set
        {
            if (value < 0)
            {
                throw new ArgumentException();
            }
            else
            {
                if (vertexes == null)
                {
                    vertexes = new Vector2[value];
                } else {
                    if (vertexes.Length > value && edges != null)
                    {
                        this.removeEdgesWithVertexWithinRange(value, vertexes.Length, true);
                    }
                    Array.Resize(ref vertexes, value);
                }
            }
        }
    }

    public int EdgeCount
    {
        get { return (edges == null ? 0 : edges.Length / 2); }
        // New slots hold edge 0-0 with length 0 until setEdgeIDs fills them.
        set {
            if (edges == null)
            {
                edges = new int[value * 2];
            } else {
                Array.Resize(ref edges, value * 2);
            }

            if (magnitudes == null)
            {
                magnitudes = new float[value];
            } else {
                Array.Resize(ref magnitudes, value);
            }
        }
    }

    public Vector2 getVertex(int index)
    {
        return vertexes[index];
    }

    public void setVertex(Vector2 vertex, int index)
    {
        vertexes[index] = vertex;
        if (edges != null)
        {
            if (magnitudes == null)
            {
                calculateMagnitudes();
            }
            // Only edges that touch the moved vertex get their length recomputed.
            for (var i = 0; i < magnitudes.Length; i++)
            {
                if (edges[i * 2] == index || edges[i * 2 + 1] == index)
                {
                    magnitudes[i] = Vector2.Distance(vertexes[edges[i * 2]], vertexes[edges[i * 2 + 1]]);
                }
            }
        }
    }

    public Pair<int, int> getEdgeIDs(int index)
    {
        return new Pair<int, int>(edges[index * 2], edges[index * 2 + 1]);
    }

    public void setEdgeIDs(Pair<int, int> ids, int index)
    {
        // The edge index is range-checked, but the vertex ids are not.
        if (isWithinRange(index, 0, EdgeCount - 1))
        {
            if (magnitudes == null)
            {
                calculateMagnitudes();
            }
            edges[index * 2] = ids.first;
            edges[index * 2 + 1] = ids.second;
            magnitudes[index] = Vector2.Distance(vertexes[ids.first], vertexes[ids.second]);
        }
        else
        {
            throw new ArgumentException();
        }
    }

    public EdgeCollection.Edge getEdge(int index)
    {
        return new EdgeCollection.Edge(vertexes[edges[index * 2]], vertexes[edges[index * 2 + 1]], index, magnitudes[index]);
    }

    public IEnumerable<EdgeCollection.Edge> getEdges()
    {
        // Yields lazily, one Edge per cached length, using the current array contents.
        for (var i = 0; i < magnitudes.Length; i++)
        {
            yield return getEdge(i);
        }
    }

    

    public void drawGizmo()
    {
        if (edges != null)
        {
            if (magnitudes == null)
            {
                calculateMagnitudes();
            }
            for (var i = 0; i < magnitudes.Length; i++)
            {
                Gizmos.DrawLine(vertexes[edges[i * 2]], vertexes[edges[i * 2 + 1]]);
            }
        }
    }


    public void importMesh(Mesh mesh)
    {
        Vector3[] vertexes = mesh.vertices;
        int orgoIndex = -1;

        for (var i = 0; i < vertexes.Length; i++)
        {
            // The strict < keeps the first of several equally near vertices; an empty mesh leaves
            // -1.
            if (orgoIndex == -1 || vertexes[i].sqrMagnitude < vertexes[orgoIndex].sqrMagnitude)
            {
                orgoIndex = i;
            }
        }

        int[] triangles = mesh.triangles;
        List<int> edges = new List<int>(2 * triangles.Length / 3);

        for (var i = 0; i < triangles.Length; i += 3)
        {
            int crossingIndex = 0;
            // Finds where orgoIndex sits in the triangle; 3 means it is absent and the triangle is
            // skipped.
            for ( ; crossingIndex < 3 && triangles[i + crossingIndex] != orgoIndex; crossingIndex++)
            {
            }
            if (crossingIndex < 3)
            {

                // The two other corners become an edge in winding order. Example: triangle (5,0,7)
                // with orgoIndex 0 gives crossingIndex 1 and adds 5 then 7.
                edges.Add( triangles[i + ((crossingIndex == 0) ? 1: 0)] );
                edges.Add( triangles[i + ((crossingIndex == 2) ? 1 : 2)] );
            }
        }
        this.edges = edges.ToArray();

        var removeVertexes = new List<int>();
        var vertexList = new List<Vector2>();
        // Keeps only vertices that some edge uses, dropping z; the others, orgoIndex included, are
        // gathered in ascending order.
        for (var i = 0; i < vertexes.Length; i++)
        {
            if (this.edges.Contains(i))
            {
                vertexList.Add(vertexes[i]);
            }
            else
            {
                removeVertexes.Add(i);
            }
        }

        if (removeVertexes.Count > 0)
        {
            if (removeVertexes.Count > 1)
            {
                Debug.Log("Ignored " + removeVertexes.Count
                    + " vertexes. If there are no unnecessary in the mesh, only the origo vertex should be removed. "
                    + "There might be edges missing");
                Debug.Log("The index of the origo vertex is " + orgoIndex);
            }

            // fix edges
            for (var i = 0; i < this.edges.Length; i++)
            {
                // Finds the largest removed index below the edge's vertex and subtracts the count
                // of removed indices up to it. Example: removed [0,4], vertex 6 becomes 4 and
                // vertex 3 becomes 2.
                for (var j = removeVertexes.Count - 1; j >= 0; j--)
                {
                    if (removeVertexes[j] < this.edges[i])
                    {
                        this.edges[i] -= ( j + 1 );
                        break;
                    }
                }
            }
        }

        this.vertexes = vertexList.ToArray();
        this.calculateMagnitudes();
    }

    private void removeEdgesWithVertexWithinRange(int lowerID, int higherID, bool resize)
    {
        if (magnitudes == null)
        {
            calculateMagnitudes();
        }
        int sortID = 0;
        // Stable partition: edges with neither end in [lowerID, higherID] move to the front in
        // order, and sortID counts them.
        for (var i = 0; i<magnitudes.Length; i++)
        {
            if (!isWithinRange(edges[i * 2], lowerID, higherID)
                && !isWithinRange(edges[i * 2 + 1], lowerID, higherID))
            {
                swap(edges, i * 2, sortID * 2);
                swap(edges, i * 2 + 1, sortID * 2 + 1);
                swap(magnitudes, i, sortID++);
            }
        }
        // Without resize, the dropped edges stay at the tail and are still counted by EdgeCount.
        if (resize && magnitudes.Length != sortID)
        {
            Array.Resize(ref edges, sortID * 2);
            Array.Resize(ref magnitudes, sortID);
        }
    }

    #region Static functions
    private static bool isWithinRange(int value, int lowerRange, int higherRange)
    {
        return value <= higherRange && value >= lowerRange;
    }

    private static bool isWithinRange(Pair<int, int> value, int lowerRange, int higherRange)
    {
        return isWithinRange(value.first, lowerRange, higherRange) || isWithinRange(value.second, lowerRange, higherRange);
    }

    private static void swap<T>(T[] arr, int ind1, int ind2)
    {
        if (ind1 != ind2)
        {
            T container = arr[ind1];
            arr[ind1] = arr[ind2];
            arr[ind2] = container;
        }
    }

    private static int getIndexOfBest<T>(T[] arr, Func<T, T, bool> comparer)
    {
        if (arr == null)
        {
            throw new ArgumentNullException();
        }
        else if (arr.Length == 0)
        {
            throw new ArgumentException();
        }

        int index = -1;
        for (var i = 0; i < arr.Length; i++)
        {

            // comparer(currentBest, candidate) returning true makes the candidate the new best; a
            // null array throws ArgumentNullException and an empty one throws ArgumentException.
            if (index == -1 || comparer(arr[index], arr[i]))
            {
                index = i;
            }
        }

        return index;
    }
    #endregion

    private void calculateMagnitudes()
    {
        if (edges == null)
        {
            magnitudes = null;
        }
        else
        {

            // An odd length means a half-filled pair, so it is rejected before lengths are
            // computed.
            if (edges.Length % 2 != 0)
            {
                throw new InvalidOperationException("edge array has a odd length: " + edges.Length);
            }
            magnitudes = new float[edges.Length / 2];
            for (var i = 0; i < magnitudes.Length; i++)
            {
                magnitudes[i] = Vector2.Distance(vertexes[edges[i * 2]], vertexes[edges[i * 2 + 1]]);
            }
        }
    }
    #endregion
}
