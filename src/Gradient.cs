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

        var minY = vertexList[0].position.y;

        var maxY = vertexList[0].position.y;
        for (var i = 1; i < vertexList.Count; i++)
        {
            var y = vertexList[i].position.y;

            // The else-if is sound because minY and maxY start at the same value, and a value
            // cannot be both above the maximum and below the minimum.
            if (y > maxY)
                maxY = y;
            else if (y < minY)
                minY = y;
        }

        var uiElementHeight = maxY-minY;
		
		UIVertex v;
		v = new UIVertex();

        for (var i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref v, i);
            // A flat mesh has zero height, so the division gives NaN or infinity for the lerp
            // factor.
            v.color = Color32.Lerp(bottomColor, topColor, (v.position.y-minY)/uiElementHeight);
            helper.SetUIVertex(v, i);
        }
	}
}
