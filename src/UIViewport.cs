/*
 * Fits the attached camera's viewport to the screen area spanned by two corner transforms, as seen
 * by a source camera. Start caches the attached camera and falls back to the main camera. Each
 * frame, LateUpdate projects both corners, builds a normalized rect and scales the orthographic
 * size to the rect's height. It disables the camera while the top-left corner object is inactive.
 */
using UnityEngine;

/// <summary>
/// Viewport Camera alignment is used for corner-based anchoring of screen-aligned objects when using a stretchy cropping camera
/// (when the camera stays the same size and the image gets cropped).
/// </summary>

	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("NGUI/UI/Viewport Camera")]
	public class UIViewport : MonoBehaviour
	{
		/// <summary>
		/// Camera that will be used to determine the viewport.
		/// </summary>

		public Camera sourceCamera;

		/// <summary>
		/// Where the top left corner will be interpreted to be.
		/// </summary>

		public Transform topLeft;
		
		/// <summary>
		/// Where the bottom right corner will be interpreted to be.
		/// </summary>

		public Transform bottomRight;

		/// <summary>
		/// This is most useful for cases where you add something to the corners of the full rect.
		/// Note that using this property assumes that the size of the rect does not change.
		/// </summary>

		public float fullSize = 1f;

		Camera mCam;

		void Start ()
		{
			mCam = GetComponent<Camera>();
			if (sourceCamera == null) sourceCamera = Camera.main;
		}

		void LateUpdate ()
		{
			if (topLeft != null && bottomRight != null)
			{
				if (topLeft.gameObject.activeInHierarchy)
				{
					Vector3 a = sourceCamera.WorldToScreenPoint(topLeft.position);
					Vector3 b = sourceCamera.WorldToScreenPoint(bottomRight.position);

					// Screen y grows upward, so the rect's bottom edge comes from the bottom-right
					// corner; e.g. on a 1000x500 screen with a=(100,400) and b=(600,100) the rect
					// is (0.1, 0.2, 0.5, 0.6).
					Rect rect = new Rect(a.x / Screen.width, b.y / Screen.height,
						(b.x - a.x) / Screen.width, (a.y - b.y) / Screen.height);

					float size = fullSize * rect.height;

					if (rect != mCam.rect) mCam.rect = rect;
					if (mCam.orthographicSize != size) mCam.orthographicSize = size;
					mCam.enabled = true;
				}
				else
				{
					mCam.enabled = false;
				}
			}
		}
	}
