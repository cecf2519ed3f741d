// Stand-in for NGUI's UIWidget, UILabel and UISprite, written from this project's callers; not NGUI.
using System;
using UnityEngine;

/// <summary>
/// A UI element with a tint, an alpha and a size in UI units. Nothing is drawn.
/// </summary>
public class UIWidget : MonoBehaviour
{
    /// <summary>
    /// Tint of the widget; its alpha channel is <see cref="alpha"/>.
    /// </summary>
    public Color color = Color.white;

    /// <summary>
    /// Width in UI units (set from the prefab).
    /// </summary>
    public int width = 100;

    /// <summary>
    /// Height in UI units (set from the prefab).
    /// </summary>
    public int height = 100;

    /// <summary>
    /// Opacity, 0 to 1; the alpha channel of <see cref="color"/>.
    /// </summary>
    public float alpha
    {
        get { return color.a; }
        set { color.a = Mathf.Clamp01(value); }
    }
}

/// <summary>
/// A widget that shows a text.
/// </summary>
public class UILabel : UIWidget
{
    /// <summary>
    /// The text shown.
    /// </summary>
    public string text = "";
}

/// <summary>
/// A widget that shows a sprite of an atlas by name; the stand-in has no atlas, only the name.
/// </summary>
public class UISprite : UIWidget
{
    private float m_fillAmount = 1f;

    /// <summary>
    /// Name of the sprite shown.
    /// </summary>
    public string spriteName;

    /// <summary>
    /// Part of the sprite shown when it is filled, 0 to 1.
    /// </summary>
    public float fillAmount
    {
        get { return m_fillAmount; }
        set { m_fillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// Puts the sprite on whole UI units. Without an atlas the sprite's own size is unknown, so
    /// the size stays as it is.
    /// </summary>
    public void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), p.z);
    }
}
