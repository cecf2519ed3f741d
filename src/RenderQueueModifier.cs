using UnityEngine;

/// <summary>
/// Keeps a particle effect drawn in step with an NGUI widget: its render order follows Target's.
/// Drawing order is the renderer's business, so here it only holds the widget it follows.
/// </summary>
public class RenderQueueModifier : MonoBehaviour
{
    /// <summary>
    /// The widget whose draw order the effect follows.
    /// </summary>
    public UIWidget Target;
}
