using UnityEngine;

/// <summary>
/// A component that can take its shape from a mesh.
/// </summary>
public interface MeshImport
{
    /// <summary>
    /// Takes the shape from the given mesh.
    /// </summary>
    void importMesh(Mesh a_mesh);
}
