/*
 * Springs a scroll view back to where it started whenever its content cannot scroll along its
 * movement axis. Start caches the scroll view, hooks the drag-finished and momentum callbacks, and
 * records the start position and view size. Both callbacks apply the same rule: for horizontal
 * movement a false shouldMoveHorizontally triggers the spring, vertical works the same way, and
 * other movement modes are left alone.
 */
using UnityEngine;

public class ConditionScrollView : MonoBehaviour
{
    UIScrollView scrollView;
    float length;
    Vector3 startPos;
    Vector3 constraint = Vector3.zero;
    Vector3 offset = Vector3.zero;
    Vector2 size;
    void Start()
    {
        scrollView = transform.GetComponent<UIScrollView>();
        scrollView.onDragFinished += DragFinished;
        scrollView.onMomentumMove += MomentumMove;
        // The start position is taken once, so the spring target never follows later moves of the
        // object.
        startPos = scrollView.gameObject.transform.localPosition;
        size = scrollView.panel.GetViewSize();
    }
    void StoppedMoving()
    {
        Debug.Log("StopMove");
        float left = offset.x + size.x;
        if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            if (!scrollView.shouldMoveHorizontally)
            {
                offset = Vector3.zero;
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            if (!scrollView.shouldMoveVertically)
            {
                offset = Vector3.zero;
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
    }
    void MomentumMove()
    {
        
        if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            if (!scrollView.shouldMoveHorizontally)
            {
                // Runs during momentum too, so the panel is pulled back while still coasting
                // rather than only after release.
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            if (!scrollView.shouldMoveVertically)
            {
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
    }
    void DragFinished()
    {

        if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            if (!scrollView.shouldMoveHorizontally)
            {
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
        else if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            if (!scrollView.shouldMoveVertically)
            {
                SpringPanel.Begin(scrollView.gameObject, startPos, 13).strength = 8;
            }
        }
    }
 
}
