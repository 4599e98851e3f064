using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the mesh collider of a shaped planet from its outline.
/// </summary>
public static class ColliderCreatorWindow
{
    /// <summary>
    /// Extrudes the planet's outline into a closed prism reaching a_depth in front of and behind the plane z = 0
    /// and sets it as the planet's mesh collider (added if missing).
    /// </summary>
    public static void createMeshForShape(ShapedPlanet a_planet, int a_depth)
    {
        int count = a_planet.Count;
        if (count < 3)
        {
            Debug.LogError("Cannot create a collider for " + a_planet.name + ": it has " + count + " vertexes", a_planet);
            return;
        }

        // Orient the outline counter-clockwise so that all faces point outwards.
        float area = 0;
        for (int i = 0; i < count; i++)
        {
            Vector2 a = a_planet.getPosition(i), b = a_planet.getPosition((i + 1) % count);
            area += a.x * b.y - b.x * a.y;
        }

        // Vertex 2i is in front (z = -depth), 2i+1 behind; the last two are the centres of the caps.
        Vector3[] vertices = new Vector3[count * 2 + 2];
        for (int i = 0; i < count; i++)
        {
            Vector2 p = a_planet.getPosition(area < 0 ? count - 1 - i : i);
            vertices[2 * i] = new Vector3(p.x, p.y, -a_depth);
            vertices[2 * i + 1] = new Vector3(p.x, p.y, a_depth);
        }
        int front = count * 2, back = front + 1;
        vertices[front] = new Vector3(0, 0, -a_depth);
        vertices[back] = new Vector3(0, 0, a_depth);

        List<int> triangles = new List<int>();
        for (int i = 0; i < count; i++)
        {
            int a = 2 * i, b = 2 * ((i + 1) % count);
            triangles.AddRange(new int[] { a, b, a + 1, b, b + 1, a + 1, front, b, a, back, a + 1, b + 1 });
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles.ToArray();

        MeshCollider meshCollider = a_planet.collider as MeshCollider;
        if (meshCollider == null)
            meshCollider = a_planet.gameObject.AddComponent<MeshCollider>();
        meshCollider.sharedMesh = mesh;
    }
}
