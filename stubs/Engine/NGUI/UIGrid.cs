// Stand-in for NGUI's UIGrid, written from this project's callers; not NGUI.
using UnityEngine;

/// <summary>
/// Lays its active children out in a row (or a column) of equal cells.
/// </summary>
public class UIGrid : MonoBehaviour
{
    /// <summary>
    /// Direction the children are laid out in.
    /// </summary>
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Direction of the row (set from the prefab).
    /// </summary>
    public Arrangement arrangement = Arrangement.Horizontal;

    /// <summary>
    /// Width of one cell (set from the prefab).
    /// </summary>
    public float cellWidth = 200f;

    /// <summary>
    /// Height of one cell (set from the prefab).
    /// </summary>
    public float cellHeight = 200f;

    /// <summary>
    /// Puts the active children, in child order, one cell apart from the grid's origin: to the
    /// right in a horizontal grid, downwards in a vertical one. Inactive children keep their place.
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
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(index * cellWidth, 0f, z)
                : new Vector3(0f, -index * cellHeight, z);
            index++;
        }
    }
}
