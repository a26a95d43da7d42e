/*
 * Colours a UI graphic's vertices by height, blending from bottomColor at the lowest vertex to
 * topColor at the highest. It first scans the vertex stream for the vertical bounds, then rewrites
 * the colour of each vertex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;
    public Color32 bottomColor = Color.black;
 
    public override void ModifyMesh(VertexHelper helper)
    {
        if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }
 
        List<UIVertex> vertices = new List<UIVertex>();
        // The triangle stream repeats shared vertices, but here it is only used to find the
        // bounds. Colours are written per vertex index further down.
        helper.GetUIVertexStream(vertices);
 
        float bottomY = vertices[0].position.y;
        float topY = vertices[0].position.y;
 
        for (int i = 1; i < vertices.Count; i++)
        {
            float y = vertices[i].position.y;
            // The first vertex seeds both bounds, so a single y value can raise the top or lower
            // the bottom but never both.
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }
 
        var height = topY - bottomY;
 
        UIVertex vertex = new UIVertex();
        for (int i = 0; i < helper.currentVertCount; ++i)
        {
            helper.PopulateUIVertex(ref vertex, i);
            // Example: with bottomY 0 and topY 40, a vertex at y 10 gets t = 0.25, a quarter of
            // the way from bottomColor to topColor.
            vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - bottomY) / height);
            helper.SetUIVertex(vertex, i);
        }
    }
}
