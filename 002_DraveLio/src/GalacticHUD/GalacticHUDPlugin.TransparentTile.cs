using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// The Show tile in its transparent state (concept slot 5): the Show art with its icon
        /// disc and motif at the 0.7 alpha that transparent HUD parts are drawn with. Built from
        /// conceptShowPixels, so BuildConceptShow must run first.
        /// </summary>
        Texture2D BuildConceptTransparent()
        {
            Rect s = conceptShowRect;
            int w = (int)s.width, h = (int)s.height;
            var output = (Color32[])conceptShowPixels.Clone();
            var motif = new Rect(584f, 184f, 142f, 36f);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = new Vector2(s.x + x, s.y + y);
                    if ((p - new Vector2(654f, 130f)).sqrMagnitude < 43f * 43f || motif.Contains(p))
                    {
                        // Rows are stored bottom first, as BuildConceptShow wrote them.
                        int i = (h - 1 - y) * w + x;
                        output[i].a = (byte)(output[i].a * 0.7f);
                    }
                }
            conceptDisabledStates[5] = MakeDisabledArt(output, w, h, s);
            var art = new Texture2D(w, h, TextureFormat.RGBA32, false);
            art.SetPixels32(output);
            art.Apply(false, true);
            art.filterMode = FilterMode.Bilinear;
            art.wrapMode = TextureWrapMode.Clamp;
            art.hideFlags = HideFlags.HideAndDontSave;
            return art;
        }
    }
}
