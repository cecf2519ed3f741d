// Stand-in for NGUI's UICamera, written from this project's callers; not NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera that looks at UI; tells whether the pointer is over UI.
/// </summary>
public class UICamera : MonoBehaviour
{
    private static readonly List<UICamera> s_cameras = new List<UICamera>();

    /// <summary>
    /// The camera input goes through; the first UI camera enabled sets it when it is unset.
    /// </summary>
    public static Camera currentCamera;

    /// <summary>
    /// Whether Input.mousePosition points at a collider under a UI camera's root, seen through
    /// that camera.
    /// </summary>
    public static bool isOverUI
    {
        get
        {
            foreach (UICamera uc in s_cameras)
            {
                Camera cam = uc.GetComponent<Camera>();
                if (cam == null)
                {
                    continue;
                }
                RaycastHit hit;
                if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, cam.cullingMask)
                    && hit.collider.transform.root == uc.transform.root)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void OnEnable()
    {
        s_cameras.Add(this);
        if (currentCamera == null)
        {
            currentCamera = GetComponent<Camera>();
        }
    }

    private void OnDisable()
    {
        s_cameras.Remove(this);
    }

    private void OnDestroy()
    {
        s_cameras.Remove(this);
    }
}
