/*
 * Bakes vertex colors into a mesh by sampling a master texture at each vertex's UV, optionally
 * brightening higher vertices. It then replaces the UVs with a snow flag. Sampled colors are
 * cached in a static map keyed by pixel, shared across all meshes, with alpha set to the RGB
 * average. Because the UVs are overwritten, running this twice on one mesh samples the snow flags
 * instead of the original UVs.
 */
using System.Collections.Generic;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Scripts
{
    public class VertexColorUtility
    {
        private static Dictionary<Point, Color> _colorCash;

        public static void PrebakeVertexColor(Mesh sharedMesh, bool doGradient, bool meshUsesSnow)
        {
            var masterTexture = THUtils.ScriptableSingleton<MaterialSettings>.Instance.MasterTexture;
            var pixelColors = new Color32[sharedMesh.uv.Length];
            if (_colorCash == null)
            {
                _colorCash = new Dictionary<Point, Color>();
            }

            for (var i = 0; i < sharedMesh.uv.Length; i++)
            {
                // CeilToInt minus one turns a UV into a pixel index; for example, u 0.5 on a
                // 256-wide texture gives 127, and u 0 gives -1.
                var x = Mathf.CeilToInt(sharedMesh.uv[i].x*masterTexture.width) - 1;
                var y = Mathf.CeilToInt(sharedMesh.uv[i].y*masterTexture.height) - 1;
                var pos = new Point(x, y);
                if (!_colorCash.ContainsKey(pos))
                {
                    var color = masterTexture.GetPixel(x, y);
                    color.a = color.r * 0.3333333f + color.g * 0.3333333f + color.b * 0.3333333f;
                    _colorCash.Add(pos, color);
                }

                var value = 1f;
                if (doGradient)
                {
                    value = GetGradientFactor(sharedMesh.vertices[i]);
                }

                // Multiplying also scales alpha, and the cast to Color32 clamps every channel to
                // the 0 to 1 range before storing bytes.
                pixelColors[i] = (Color32)(_colorCash[pos] * value);
            }

            // This must come after sampling, since it replaces the UVs the loop above reads.
            BakeSnowIntoUv(sharedMesh, meshUsesSnow);

            sharedMesh.colors32 = pixelColors;
        }

        private static void BakeSnowIntoUv(Mesh sharedMesh, bool meshUsesSnow)
        {
            var vertexUvs = new Vector2[sharedMesh.vertexCount];
            for (var i = 0; i < sharedMesh.vertexCount; i++)
            {
                // A vertex gets snow only if its normal is within 25 degrees of straight up and
                // the mesh uses snow.
                var hasSnow = Vector3.Angle(sharedMesh.normals[i], Vector3.up) < 25 && meshUsesSnow;
                vertexUvs[i] = new Vector2(hasSnow ? 1 : 0, 0);
            }
            sharedMesh.uv = vertexUvs;
        }

    
        private static float GetGradientFactor(Vector3 vertexPosition)
        {
            // Height is capped at 4, so the factor is at most 1.4. For example, y 2 gives 1.2, and
            // a negative y gives less than 1 and darkens the color.
            return 1 + Mathf.Min(vertexPosition.y, 4) * 0.1f;
        }
    }
}
