// Stand-in for UnityEngine.TextMesh, GUIText and GUITexture (Unity 4), written from the game's callers.
// TextMesh also gives the screen lines of the 3D texts a person would see through Camera.main.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public float characterSize = 1;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public FontStyle fontStyle;
        public Color color = Color.white;

        // `Text "..." (x,y,w,h)` in top-left pixels; size estimated from characterSize, fontSize, lines and scale
        internal static IEnumerable<string> screenLines()
        {
            Camera cam = Camera.main;
            if (cam == null) yield break;
            foreach (Object o in Object.FindObjectsOfType(typeof(TextMesh)))
            {
                TextMesh t = (TextMesh)o;
                if (string.IsNullOrEmpty(t.text) || !t.gameObject.activeInHierarchy) continue;
                Renderer r = t.GetComponent<Renderer>();
                if (r != null && !r.enabled) continue;
                Transform tr = t.transform;
                Vector3 p = tr.position, s = cam.WorldToScreenPoint(p), scale = tr.lossyScale;
                if (s.z <= 0) continue;
                string[] lines = t.text.Split('\n');
                int n = 0;
                foreach (string l in lines) n = Math.Max(n, l.Length);
                float unit = t.characterSize * (t.fontSize > 0 ? t.fontSize : GUIStyle.DEFAULT_FONT_SIZE) / 10f;
                Vector3 sx = cam.WorldToScreenPoint(p + tr.right * (n * unit * GUIStyle.CHAR_WIDTH * scale.x));
                Vector3 sy = cam.WorldToScreenPoint(p + tr.up * (lines.Length * unit * scale.y));
                float w = new Vector2(sx.x - s.x, sx.y - s.y).magnitude, h = new Vector2(sy.x - s.x, sy.y - s.y).magnitude;
                int a = (int)t.anchor;
                yield return "Text \"" + GUI.esc(t.text) + "\" " + GUI.rect(s.x - a % 3 * w / 2, Screen.height - s.y - a / 3 * h / 2, w, h);
            }
        }
    }

    /// <summary>
    /// Both are empty here, where Unity's GUIText and GUITexture draw text and an image in screen
    /// space, and screenLines reports only TextMesh objects.
    /// </summary>
    public class GUIText : Behaviour { }
    public class GUITexture : Behaviour { }
}
