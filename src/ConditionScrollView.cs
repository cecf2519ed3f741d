using UnityEngine;

/// <summary>
/// Springs a scroll view back to where it started whenever its content is too small to scroll on
/// its movement axis.
/// </summary>
public class ConditionScrollView : MonoBehaviour
{
    UIScrollView sc;
    float length;
    Vector3 startPos;
    Vector3 constraint = Vector3.zero;
    Vector3 offset = Vector3.zero;
    Vector2 size;
    void Start()
    {
        sc = transform.GetComponent<UIScrollView>();
        sc.onDragFinished += DragFinished;
        sc.onMomentumMove += MomentumMove;
        // Captured once in Start, so later changes to the panel's position are not reflected in
        // the spring-back target.
        startPos = sc.gameObject.transform.localPosition;
        size = sc.panel.GetViewSize();
    }
    /// <summary>
    /// Nothing in this class calls this method, and it also logs every time it runs.
    /// </summary>
    void StoppedMoving()
    {
        Debug.Log("StopMove");
        float left = offset.x + size.x;
        if (sc.movement == UIScrollView.Movement.Horizontal)
        {
            if (!sc.shouldMoveHorizontally)
            {
                offset = Vector3.zero;
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (sc.movement == UIScrollView.Movement.Vertical)
        {
            if (!sc.shouldMoveVertically)
            {
                offset = Vector3.zero;
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
    }
    /// <summary>
    /// Checking during momentum too stops content that is too short from drifting away after it is
    /// released.
    /// </summary>
    void MomentumMove()
    {
        
        if (sc.movement == UIScrollView.Movement.Horizontal)
        {
            if (!sc.shouldMoveHorizontally)
            {
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (sc.movement == UIScrollView.Movement.Vertical)
        {
            if (!sc.shouldMoveVertically)
            {
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
    }
    void DragFinished()
    {

        if (sc.movement == UIScrollView.Movement.Horizontal)
        {
            if (!sc.shouldMoveHorizontally)
            {
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (sc.movement == UIScrollView.Movement.Vertical)
        {
            if (!sc.shouldMoveVertically)
            {
                SpringPanel.Begin(sc.gameObject, startPos, 13).strength = 8;
            }
        }
    }
 
}
