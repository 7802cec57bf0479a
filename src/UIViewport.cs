using UnityEngine;

/// <summary>
/// This script insures that you can define area of UI screen you want some 3D object show.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		if(sourceCamera==null) sourceCamera = Camera.main;
	}

	// Process the event on every frame
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 topScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rect is normalized: x comes from the top-left marker and y from the
			// bottom-right, because screen y grows upward. Markers at (100,400) and (300,200) on
			// an 800x600 screen give (0.125, 0.333, 0.25, 0.333).
			Rect r = new Rect(topScreen.x / Screen.width, bottScreen.y / Screen.height,
				(bottScreen.x - topScreen.x) / Screen.width, (topScreen.y - bottScreen.y) / Screen.height);
			
			// Orthographic size follows the region height, so content keeps its proportion as the
			// region resizes.
			float s = fullSize * r.height;

			if (r != mCam.rect) mCam.rect = r;
			if (mCam.orthographicSize != s) mCam.orthographicSize = s;
		}
	}
}
