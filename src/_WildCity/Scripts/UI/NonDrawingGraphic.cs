/*
 * A Graphic that draws no geometry and ignores material and vertex updates, so it can take
 * raycasts while rendering nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.Scripts.UI
{
    public class NonDrawingGraphic : Graphic
    {
        public override void SetMaterialDirty() { }
        public override void SetVerticesDirty() { }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
