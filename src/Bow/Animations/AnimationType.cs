namespace Bow.Animations
{
    /// <summary>
    /// Where AnimationManager puts an effect: UI and UIParticle under the UI root, Particle under
    /// the effect root, UISprite without a parent (the caller places it).
    /// </summary>
    public enum AnimationType
    {
        UI = 0,
        UIParticle = 1,
        Particle = 2,
        UISprite = 3,
    }
}
