/*
 * Each frame, fits this RectTransform to the camera. It derives a display scale from the camera's
 * pixel size against the design size, resizes the rect, then scales the transform and places it
 * planeDistance in front of the camera with the camera's rotation. The full rect width is
 * published in the static FULL_WIDTH, which ScreenManager reads for slide distances, while the
 * rect itself is capped at SHRUNK_WIDTH. The min/max X and Y values give the visible area in local
 * units, and OnDrawGizmos outlines both the design area and these bounds. ExecuteInEditMode runs
 * the same work in the editor, where resizing depends on resizeInEditor.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ScreenScaler : MonoBehaviour {
	
	public static float FULL_WIDTH;
	public static float SHRUNK_WIDTH;
	
	public enum ScaleMode
	{
		
		Width,
		Height,
		Min,
		Max,
		Average,
	}
	
	public Camera targetCam;
	public bool resizeInEditor;
	public float planeDistance = 10f;
	public float desiredWidth = 1920f;
	public float desiredHeight = 1080f;
	public ScaleMode scaleMode = ScaleMode.Min;
	public float scaleRatio = 1;
	
	private float _screenScale = 1;
	public float screenScale {get{ return _screenScale; }}
	
	private float _pixelScale = 1;
	public float pixelScale {get{ return _pixelScale; }}
	
	public float maxY {get; private set;}
	public float minY {get; private set;}
	
	public float maxX {get; private set;}
	public float minX {get; private set;}
	
	// this is used to resize the root canvas to match the final display scaling 
	private float displayScale = 1f;
	public bool resizeAtRunTime = true;
	
	public TransparencySortMode cameraSortMode = TransparencySortMode.Orthographic;
	
	void Update ()
	{
		if(targetCam == null)
		{
			return;
		}
		
		targetCam.transparencySortMode = cameraSortMode;
		
		var camWidth = targetCam.pixelWidth;
		var camHeight = targetCam.pixelHeight;
		
		var perspHalfAngle = Mathf.Tan(targetCam.fieldOfView / 2.0f * Mathf.Deg2Rad);
		
		// Clamped so that displayScale, which is multiplied by this ratio, never becomes zero
		// before the divisions below.
		scaleRatio = Mathf.Max(0.001f, scaleRatio);
		
		// resize this canvas to fit the screen
		float displayWidth;
		float displayHeight;
		if((Application.isPlaying && resizeAtRunTime) ||
			(!Application.isPlaying && resizeInEditor))
		{
			displayWidth = camWidth;
			displayHeight = camHeight;
			
			// Example: a 1440x1080 camera against a 1920x1080 design gives ratios 0.75 and 1, so
			// Min picks 0.75, Max picks 1 and Average picks 0.875.
			var screenRatioW = camWidth / desiredWidth;
			var screenRatioH = camHeight / desiredHeight;
			if(scaleMode == ScaleMode.Width)
			{
				displayScale = screenRatioW;
			}
			else if(scaleMode == ScaleMode.Height)
			{
				displayScale = screenRatioH;
			}
			else if(scaleMode == ScaleMode.Min)
			{
				displayScale = Mathf.Min(screenRatioW, screenRatioH);
			}
			else if(scaleMode == ScaleMode.Max)
			{
				displayScale = Mathf.Max(screenRatioW, screenRatioH);
			}
			else if(scaleMode == ScaleMode.Average)
			{
				displayScale = (screenRatioW + screenRatioH) / 2f;
			}
			
			displayScale *= scaleRatio;
			
			var myRectTransform = transform as RectTransform;
			// Rect size is expressed in design units. With 1440 / 0.75 = 1920, FULL_WIDTH becomes
			// 1920 while the rect's own width is capped at 1000.
			var rectWidth = camWidth / displayScale;
			var rectHeight = camHeight / displayScale;
			
			FULL_WIDTH = rectWidth;
			SHRUNK_WIDTH = Mathf.Min(rectWidth, 1000);
			rectWidth = SHRUNK_WIDTH;
			myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectWidth);
			myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectHeight);
		}
		else
		{
			// without resizing, use the design size 1:1
			displayWidth = desiredWidth;
			displayHeight = desiredHeight;
			displayScale = 1;
		}
		
		// Half the camera height in rect units. screenScale then maps it to the world half-height
		// tan(fov/2) * planeDistance, so the rect's height fills the view at that distance.
		_pixelScale = camHeight / 2.0f;
		
		_pixelScale /= displayScale;
		
		// When resizing, the display size equals the camera size, so this is 1. When the design
		// size is kept instead, it shrinks content for a camera smaller than 1920x1080 and never
		// enlarges past 1.
		var perspScale = Mathf.Min(new float[]{camWidth/displayWidth, 
			camHeight/displayHeight,
			1f});
		_screenScale = perspScale * (perspHalfAngle * planeDistance) / _pixelScale;
		
		maxY = camHeight / 2f / displayScale / perspScale; // screen in world units at perspective of transform
		minY = -maxY;
		
		maxX = camWidth / 2f / displayScale / perspScale; // screen in world units at perspective of transform
		minX = -maxX;
		
		transform.localScale = _screenScale * Vector3.one;
		transform.position = targetCam.transform.position +
			targetCam.transform.forward * planeDistance;
		
		transform.rotation = targetCam.transform.rotation;
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		
		var x = desiredWidth / 2;
		var y = desiredHeight / 2;
		// cyan - area that gets scaled to fit the screen
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(new Vector3(-x, y, 0), new Vector3(x, y, 0));
		Gizmos.DrawLine(new Vector3(x, y, 0), new Vector3(x, -y, 0));
		Gizmos.DrawLine(new Vector3(x, -y, 0), new Vector3(-x, -y, 0));
		Gizmos.DrawLine(new Vector3(-x, -y, 0), new Vector3(-x, y, 0));
		
		// yellow outside - area extended due to aspect ratio
		x = maxX;
		y = maxY;
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(new Vector3(-x, y, 0), new Vector3(x, y, 0));
		Gizmos.DrawLine(new Vector3(x, y, 0), new Vector3(x, -y, 0));
		Gizmos.DrawLine(new Vector3(x, -y, 0), new Vector3(-x, -y, 0));
		Gizmos.DrawLine(new Vector3(-x, -y, 0), new Vector3(-x, y, 0));
	}
		
}
