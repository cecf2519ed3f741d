/// <summary>
/// The scene-switch cloud's animation; the name is the Animator state that is played.
/// </summary>
public enum CloudTag
{
    /// <summary>
    /// The cloud opens (and hides itself afterwards).
    /// </summary>
    Open = 0,

    /// <summary>
    /// The cloud closes over the screen.
    /// </summary>
    Closure = 1,
}
