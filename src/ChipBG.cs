/*
 * Draws a flat rectangle for a UI chip, with an optional strip along the bottom in a different
 * shade that reads as raised thickness. The mesh is rebuilt from the RectTransform's rect and
 * pivot, and OnOwnerScale marks the vertices dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Sidewords/Chip BG", 10)]
[RequireComponent (typeof(CanvasRenderer))]
public class ChipBG : MaskableGraphic
{
	/// <summary>
	/// This is static, so one value is shared by every chip, and each instance multiplies it by its
	/// own extrusionScale.
	/// </summary>
	public static float EXTRUSION_HEIGHT = 10f;

	public float extrusionScale = 1f;

	public override Texture mainTexture
	{
		get
		{
			return null;
		}
	}

	protected override void OnPopulateMesh (VertexHelper vh)
	{
		// Edges are in local coordinates relative to the pivot; for example, width 100 with pivot
		// x 0.5 gives l = -50 and r = 50.
		var l = (0f - rectTransform.pivot.x) * rectTransform.rect.width;
		var b = (0f - rectTransform.pivot.y) * rectTransform.rect.height;
		var r = (1f - rectTransform.pivot.x) * rectTransform.rect.width;
		var t = (1f - rectTransform.pivot.y) * rectTransform.rect.height;

		Color32 color32 = color;

		vh.Clear();

		int num = 0;
		float extrusion = EXTRUSION_HEIGHT * extrusionScale;

		// The top face starts extrusion units above the bottom edge, so the face and the strip
		// together fill the rect; at scale 1 and height 60, the face is 50 high and the strip 10.
		vh.AddVert(new Vector3(l, b + extrusion), color32, new Vector2(0f, 0f));
		vh.AddVert(new Vector3(l, t), color32, new Vector2(0f, 1f));
		vh.AddVert(new Vector3(r, t), color32, new Vector2(1f, 1f));
		vh.AddVert(new Vector3(r, b + extrusion), color32, new Vector2(1f, 0f));
		num = 0;
		vh.AddTriangle(num, num + 1, num + 2);
		vh.AddTriangle(num + 2, num + 3, num);

		// With zero extrusion only four vertices exist, so the second quad, indexed from 4, is
		// added only together with its own vertices.
		if (extrusion != 0f) {
			color32 = color.Multiply(0.85f);
			vh.AddVert(new Vector3(l, b), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(l, b + extrusion), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r, b + extrusion), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r, b), color32, new Vector2(1f, 0f));
			num = 4;
			vh.AddTriangle(num, num + 1, num + 2);
			vh.AddTriangle(num + 2, num + 3, num);
		}
	}

	public void OnOwnerScale ()
	{
		SetVerticesDirty();
	}
}
