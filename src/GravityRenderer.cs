/*
 * Every frame, in the editor too, paints the 2D gravity field around the object into a new texture
 * on its shared material. Each pixel is mapped to a point in an area of 10 × lossyScale centred on
 * the transform. The pixel stores the clamped force x in red and force y in green.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GravityRenderer : MonoBehaviour
{

    public Vector2 resolution = new Vector2(100, 100);

    public const float maxForceX = 1;
    public const float maxForceY = 1;

    /// <summary>
    /// The texture made last, destroyed when the next one replaces it.
    /// </summary>
    private Texture2D tex;

    public void Update()
    {
        if (renderer == null || renderer.sharedMaterial == null || resolution.x <= 0|| resolution.y <= 0)
        {
            Debug.Log("nope");
            return;
        }
        // The array is row-major with index = y * width + x, which is the bottom-up row order
        // SetPixels expects.
        Color[] colors = new Color[(int)resolution.x * (int)resolution.y];

        for (var i = 0; i < colors.Length; i++)
        {
            colors[i] = this.getColorAt(i);
        }

        if (tex != null)
        {
            // Destroy is not allowed in edit mode, so the previous texture is freed with
            // DestroyImmediate before being replaced.
            DestroyImmediate(tex);
        }
        tex = new Texture2D((int)resolution.x, (int)resolution.y);
        tex.SetPixels(colors);
        tex.Apply();

        renderer.sharedMaterial.mainTexture = tex;
    }

    private Color getColorAt(int index)
    {
        return this.getColorAt(index % (int)resolution.x, index / (int)resolution.x);
    }

    private Color getColorAt(int x, int y)
    {
        // With resolution.x = 100, x = 0 maps to -0.5 and x = 99 to 0.49, times 10 * lossyScale.x;
        // rows use lossyScale.z, the object's depth axis.
        Vector2 position = new Vector2(10 * transform.lossyScale.x * ((x / resolution.x) - 0.5f),
                                       10 * transform.lossyScale.z * ((y / resolution.y) - 0.5f))
                           + (Vector2)transform.position;

        Vector2 force = GravityPoint.get2DForceFromAll(position, 15);

        // Maps [-1, 1] to [0, 1]: force.x = 0 gives red 0.5, +0.5 gives 0.75, and anything at or
        // below -1 gives 0.
        return new Color((Mathf.Clamp(force.x / maxForceX, -1, 1) + 1) / 2, (Mathf.Clamp(force.y / maxForceY, -1, 1) + 1) / 2, 0);
    }
}
