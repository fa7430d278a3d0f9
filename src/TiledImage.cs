using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws one quad whose UVs repeat the texture at its pixel size instead of stretching it.
/// </summary>
[AddComponentMenu("Sidewords/Tiled Image", 10)]
[RequireComponent(typeof(CanvasRenderer))]
public class TiledImage : MaskableGraphic 
{
	public override Texture mainTexture { get { return texture; } }
	
	public Texture2D texture;
	public Vector2 offset = new Vector2(0, 0);
	public Vector2 tileScale = new Vector2(1, 1);
	
	
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
		
		if(texture == null)
		{
			return;
		}
		
		// Re-create meshes
		// BottomLeft
		// TopLeft
		// TopRight
		// BottomRight
		
		var x0 = (0 - rectTransform.pivot.x) * rectTransform.rect.width;
		var y0 = (0 - rectTransform.pivot.y) * rectTransform.rect.height;
	   
		var x1 = (1 - rectTransform.pivot.x) * rectTransform.rect.width;
		var y1 = (1 - rectTransform.pivot.y) * rectTransform.rect.height;
		
		var dx = x1 - x0;
		var dy = y1 - y0;
		
		// the texture coordinate at the start of the X interval, will then be scaled and offset
		var texX0 = dx / texture.width;
		var texY0 = dy / texture.height;
		
		// shifter for offset in local space, off/tileWidth = fraction of tex
		var vertShiftX = offset.x / texX0;
		var vertShiftY = offset.y / texY0;
		
		// scale the tex coords
		texX0 *= tileScale.x;
		texY0 *= tileScale.y;
		
		var mVertices = new Vector3[]
		{
			new Vector3( x0, y0 ),
			new Vector3( x0, y1 ),
			new Vector3( x1, y1 ),
			new Vector3( x1, y0 )
		};
		
		var mUVs = new Vector2[]
		{
			new Vector2(vertShiftX, vertShiftY),
			new Vector2(vertShiftX, vertShiftY + texY0),
			new Vector2(vertShiftX + texX0, vertShiftY + texY0),
			new Vector2(vertShiftX + texX0, vertShiftY),
		};
		
		// Populate mesh
		var colr = (Color32) this.color;
		vh.AddVert( mVertices[0], colr, mUVs[0] );
		vh.AddVert( mVertices[1], colr, mUVs[1] );
		vh.AddVert( mVertices[2], colr, mUVs[2] );
		vh.AddVert( mVertices[3], colr, mUVs[3] );
		
		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(2, 3, 0);
	}
	
	/// <summary>
	/// Rebuilds the mesh when the owner's scale changes, since the UVs depend on rect size.
	/// </summary>
	public void OnOwnerScale()
	{
		SetVerticesDirty();
	}
}
