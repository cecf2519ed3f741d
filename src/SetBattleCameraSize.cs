using Bow.Util;
using UnityEngine;

/// <summary>
/// Sets the battle camera size once, from the screen shape relative to 1.6:1, and copies it to the
/// effect camera.
/// </summary>
public class SetBattleCameraSize : MonoBehaviour
{
	private void Start()
	{
		this.m_camera = base.transform.GetComponent<Camera>();
		this.SetCameraSize(this.m_camera);
	}

	private void Update()
	{
	}

	private void SetCameraSize(Camera camera)
	{
		float scale = 0f;
		float baseAspect = 1.6f;
		float aspect = (float)Screen.width / Screen.height;
		camera.orthographicSize = 4f;
		// These listed resolutions keep size 4 unscaled.
		if ((Screen.width == 2048 && Screen.height == 1536) || (Screen.width == 960 && Screen.height == 640) || (Screen.width == 1024 && Screen.height == 768) || (Screen.width == 2732 && Screen.height == 2048))
		{
			scale = 1f;
			camera.orthographicSize /= scale;
			AppConfig.EffectCamera.GetComponent<Camera>().orthographicSize = camera.orthographicSize;
			return;
		}
		if (aspect < baseAspect)
		{
			// A narrower screen grows the size by the ratio to 1.6 and a wider one shrinks it, so
			// the visible width stays that of 1.6:1. Example: aspect 1.2 gives 4 * 1.333 = 5.33,
			// aspect 2.0 gives 4 / 1.25 = 3.2.
			scale = baseAspect / aspect;
			camera.orthographicSize *= scale;
			AppConfig.EffectCamera.GetComponent<Camera>().orthographicSize = camera.orthographicSize;
		}
		else
		{
			scale = aspect / baseAspect;
			camera.orthographicSize /= scale;
			AppConfig.EffectCamera.GetComponent<Camera>().orthographicSize = camera.orthographicSize;
		}
	}

	private Camera m_camera;
}
