using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;
	
	public override void ModifyMesh (VertexHelper helper)
	{
		if (!IsActive () || helper.currentVertCount == 0)
			return;
		
		List<UIVertex> vertexList = new List<UIVertex>();
		helper.GetUIVertexStream(vertexList);

        // Despite the names, "top" ends up as the smallest y and "bottom" as the largest.
        var top = vertexList[0].position.y;

        var bottom = vertexList[0].position.y;
        for (var i = 1; i < vertexList.Count; i++)
        {
            var y = vertexList[i].position.y;

            // The else-if is sound because top and bottom start at the same value, and a value
            // cannot be both above the maximum and below the minimum.
            if (y > bottom)
                bottom = y;
            else if (y < top)
                top = y;
        }

        var uiElementHeight = bottom-top;
		
		UIVertex v;
		v = new UIVertex();

        for (var i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref v, i);
            // A flat mesh has zero height, so the division gives NaN or infinity for the lerp
            // factor.
            v.color = Color32.Lerp(bottomColor, topColor, (v.position.y-top)/uiElementHeight);
            helper.SetUIVertex(v, i);
        }
	}
}
