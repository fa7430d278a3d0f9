/*
 * Draws a UI polyline as one textured quad per consecutive pair of points, each quad thickness
 * wide and centred on its segment. AddLineQuad appends four vertices and two triangles, so each
 * quad's indices start four past the previous quad's. Separate quads leave joins unfilled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class SimpleLineRenderer : Graphic
{
	public override Texture mainTexture { get { return texture; } }
	
	public Texture texture;
	public List<Vector2> points;
	public float thickness = 10f;
	
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
		
		// not enough points set
		if(points.Count < 2)
		{
			return;
		}
		
		int nextTriIndex = 0;
		for(int i = 1; i < points.Count; i++)
		{
			AddLineQuad(vh, points[i-1], points[i], nextTriIndex);
			nextTriIndex += 4;
		}
	}

	void AddLineQuad(VertexHelper vh, Vector2 a, Vector2 b, int nextTriIndex)
	{
		// calculate the two points for both points on the segment
		Color32 col = color;
		
		var dir = (b - a).normalized;
		// Half the thickness goes to each side. Normalizing a zero-length segment yields zero, so
		// that quad collapses.
		var perp = new Vector2(-dir.y, dir.x) * thickness * 0.5f;
		vh.AddVert(a - perp, col, new Vector2(0, 0));
		vh.AddVert(a + perp, col, new Vector2(0, 1));
		vh.AddVert(b + perp, col, new Vector2(1, 1));
		vh.AddVert(b - perp, col, new Vector2(1, 0));
		
		var i = nextTriIndex;
		vh.AddTriangle(i, i+1, i+2);
		vh.AddTriangle(i+2, i+3, i);
	}
}
