// Stand-in for NGUI's UIGrid, written from this project's callers; not NGUI.
using UnityEngine;

/// <summary>
/// Lays its active children out in a row of equal cells (the horizontal arrangement).
/// </summary>
public class UIGrid : MonoBehaviour
{
    /// <summary>
    /// Width of one cell (set from the prefab).
    /// </summary>
    public float cellWidth = 200f;

    /// <summary>
    /// Puts the active children, in child order, one cell apart to the right of the grid's
    /// origin. Inactive children keep their place.
    /// </summary>
    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(index++ * cellWidth, 0f, child.localPosition.z);
        }
    }
}
