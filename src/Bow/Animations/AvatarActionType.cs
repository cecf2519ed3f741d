namespace Bow.Animations
{
    /// <summary>
    /// The kinds of timed step an AvatarAction runs (each has its coroutine in AvatarAction's
    /// lookup list).
    /// </summary>
    public enum AvatarActionType
    {
        MoveBy = 0,
        ScaleAdd = 1,
        Callback = 2,
        AnimatorEffect = 3,
        AttackMoveBy = 4,
        CurveMoveBy = 5,
        GravityMoveBy = 6,
        AttackGravityBy = 7,
        RunArrowMoveBy = 8,
    }
}
