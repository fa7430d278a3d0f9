/*
 * Unless paused, scrolls the main texture offset each frame and swings the object between two
 * stored rotations on a sine cycle of spinTime seconds. Awake gives the renderer its own material
 * copy, so the offset changes stay on this object.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
	public Vector2 scrollSpeed = new Vector2(0, 0);
	public MeshRenderer meshRenderer;
	
	public Quaternion minRotation;
	public Quaternion maxRotation;
	public float spinTime = 2;
	
	public bool isPaused = false;
	
	public void Awake()
	{
		meshRenderer.material = Object.Instantiate(meshRenderer.material);
	}
	
	public void Update ()
	{
		if(meshRenderer.material == null)
		{
			return;
		}
		
		if(isPaused)
		{
			return;
		}
		
		var offset = meshRenderer.material.GetTextureOffset("_MainTex");
		offset += scrollSpeed * Time.smoothDeltaTime;
		// Wrapping with % keeps each component between -1 and 1.
		offset.x = offset.x % 1;
		offset.y = offset.y % 1;
		meshRenderer.material.SetTextureOffset("_MainTex", offset);
		
		// Over one spinTime, t goes 0.5, 1, 0.5, 0, 0.5; with spinTime 2 it reaches maxRotation at
		// 0.5 s.
		var t = 0.5f + 0.5f * Mathf.Sin(Time.time / spinTime * Mathf.PI * 2);
		transform.localRotation = Quaternion.Slerp(minRotation, maxRotation, t);
	}
	
	[MakeButton]
	public void SetMinRotation()
	{
		minRotation = transform.localRotation;
	}
	
	[MakeButton]
	public void SetMaxRotation()
	{
		maxRotation = transform.localRotation;
	}
}
