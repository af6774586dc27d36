// Stand-in for THUtils.UnityUtils (the studio's library is not here): number texts, range maps, random picks from
// AdvancedInspector ranges, layers and scrolling a ScrollRect to an item.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using AdvancedInspector;
using UnityEngine;
using UnityEngine.UI;

namespace THUtils
{
    public static class UnityUtils
    {
        // Unity's built-in layers and the ones the game's scenes name (the user layer numbers are the stand-in's choice).
        static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Reward_Box_Cam", 8 }
        };

        // Groups of three digits with an invariant ',' (1234567 -> "1,234,567").
        public static string ToStringWithThousandSeperator(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string ToStringWithThousandSeperator(this uint value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        // Linear, not clamped.
        public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
        }

        public static Vector3 Map(Vector3 value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return new Vector3(Map(value.x, fromMin, fromMax, toMin, toMax), Map(value.y, fromMin, fromMax, toMin, toMax), Map(value.z, fromMin, fromMax, toMin, toMax));
        }

        public static int RandomBetween(this RangeInt range, bool maxInclusive = false)
        {
            return Random.Range(range.min, maxInclusive ? range.max + 1 : range.max);
        }

        public static float RandomBetween(this RangeFloat range)
        {
            return Random.Range(range.min, range.max);
        }

        public static void SetLayer(GameObject gameObject, string layer, bool recursive)
        {
            int number;
            if (!Layers.TryGetValue(layer, out number))
            {
                Debug.LogError("SetLayer: unknown layer '" + layer + "'");
                return;
            }
            gameObject.layer = number;
            if (!recursive) return;
            foreach (Transform child in gameObject.transform) SetLayer(child.gameObject, layer, true);
        }

        // Moves the content so that the target ends offset units from the ScrollRect's pivot along each axis the
        // ScrollRect scrolls (x when horizontal, y when vertical); over duration seconds (unscaled time) when > 0.
        public static void ForceScrollTo(ScrollRect scroll, Transform target, float offset, float duration = 0f)
        {
            RectTransform content = scroll.content;
            Vector3 pivot = ToContentParent(content, scroll.transform.position);
            Vector3 item = ToContentParent(content, target.position);
            var delta = new Vector2(scroll.horizontal ? pivot.x + offset - item.x : 0f, scroll.vertical ? pivot.y + offset - item.y : 0f);
            Vector2 end = content.anchoredPosition + delta;
            if (duration <= 0f) content.anchoredPosition = end;
            else scroll.StartCoroutine(ScrollRoutine(content, content.anchoredPosition, end, duration));
        }

        static Vector3 ToContentParent(RectTransform content, Vector3 world)
        {
            return content.parent != null ? content.parent.InverseTransformPoint(world) : world;
        }

        static IEnumerator ScrollRoutine(RectTransform content, Vector2 start, Vector2 end, float duration)
        {
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                content.anchoredPosition = Vector2.Lerp(start, end, t / duration);
                yield return null;
            }
            content.anchoredPosition = end;
        }
    }
}
