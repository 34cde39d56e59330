/*
 * Recolors each vertex of a UI graphic by its height, blending from bottomColor at the lowest
 * vertex to topColor at the highest. When the graphic rebuilds, ModifyMesh reads every vertex,
 * finds the vertical extent, then writes the blended colors back, replacing the colors the
 * vertices had.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 只支持垂直/水平方向
/// 在UI->Image或UI->Text上使用
/// </summary>

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;
    public Color32 bottomColor = Color.black;

    public UnityEngine.GradientColorKey[] colorKeys = new UnityEngine.GradientColorKey[]{};

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;

        int count = vh.currentVertCount;
        if (count == 0)
            return;

        List<UIVertex> vertices = new List<UIVertex>();
        for (int i = 0; i < count; i++)
        {
            UIVertex vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, i);
            vertices.Add(vertex);
        }

        // Both bounds start at the first vertex; else-if is enough because a value above top
        // cannot also be below bottom.
        float top = vertices[0].position.y, bottom = vertices[0].position.y;

        for (int i = 1; i < count; i++)
        {
            float y = vertices[i].position.y;
            if (y > top)
                top = y;
            else if (y < bottom)
                bottom = y;
        }

        float height = top - bottom;

        for (int i = 0; i < count; i++)
        {
            UIVertex vertex = vertices[i];
            // The fraction goes from 0 at the bottom to 1 at the top. For example, with bottom -10
            // and top 30, a vertex at 10 gets 20/40 = 0.5, halfway between the two colors.
            vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - bottom) / height);
            vh.SetUIVertex(vertex, i);
        }
    }
}
