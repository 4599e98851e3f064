/*
 * Shows a number both as rounded integer text and as a float parameter, named by shaderParameter,
 * on the renderer's material so a shader can draw it. The Number setter works only in play mode
 * and throws otherwise.
 */
using UnityEngine;

public class NumberBarShader : MonoBehaviour {
    [HideInInspector]
    [SerializeField]
    float number;
    public TextMesh numberText;
    public string shaderParameter = "_stat";

    public float Number
    {
        get
        {
            return number;
        }
        set
        {
            if (!Application.isPlaying)
            {
                throw new System.InvalidOperationException("Cannot set number in edit mode");
            }

            if (numberText != null)
            {
                // The text is rounded to the nearest whole number, while the shader receives the
                // unrounded value.
                numberText.text = Mathf.RoundToInt(value).ToString();
            }

            if (shaderParameter != null && renderer != null && renderer.material != null)
            {
                renderer.material.SetFloat(shaderParameter, value);
            }

            number = value;
        }
    }
}
