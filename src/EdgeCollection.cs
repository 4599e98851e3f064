using UnityEngine;

/// <summary>
/// Holds the Edge type, a straight piece of a shape's outline, which shapes such as ShapedPlanet and
/// LinearShapedGravity hand out of their vertex collections.
/// </summary>
public static class EdgeCollection
{
    /// <summary>
    /// A straight edge from startPoint to endPoint, the index-th of its shape, with its length along the outline.
    /// </summary>
    public struct Edge
    {
        /// <summary>
        /// Where the edge starts.
        /// </summary>
        public Vector2 startPoint;

        /// <summary>
        /// Where the edge ends.
        /// </summary>
        public Vector2 endPoint;

        /// <summary>
        /// Position of the edge in its shape.
        /// </summary>
        public int index;

        /// <summary>
        /// Length of the edge.
        /// </summary>
        public float length;

        /// <summary>
        /// Creates an edge.
        /// </summary>
        public Edge(Vector2 a_startPoint, Vector2 a_endPoint, int a_index, float a_length)
        {
            startPoint = a_startPoint;
            endPoint = a_endPoint;
            index = a_index;
            length = a_length;
        }

        /// <summary>
        /// The point of the edge closest to the given position.
        /// </summary>
        public Vector2 getClosestPosition(Vector2 a_position)
        {
            float distanceAlongEdge;
            return getClosestPosition(a_position, out distanceAlongEdge);
        }

        /// <summary>
        /// The point of the edge closest to the given position; a_distanceAlongEdge is how far it lies from startPoint,
        /// measured in the edge's length.
        /// </summary>
        public Vector2 getClosestPosition(Vector2 a_position, out float a_distanceAlongEdge)
        {
            Vector2 direction = endPoint - startPoint;
            float squaredLength = direction.sqrMagnitude;
            float ratio = squaredLength == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(a_position - startPoint, direction) / squaredLength);
            a_distanceAlongEdge = ratio * length;
            return startPoint + direction * ratio;
        }
    }
}
