// Stand-in for the Spine runtime's Spine.AnimationState and Spine.Animation, written from this project's callers; not Spine.
namespace Spine
{
    /// <summary>
    /// A skeleton animation's length.
    /// </summary>
    public class Animation
    {
        /// <summary>
        /// Creates an animation of the given length in seconds.
        /// </summary>
        public Animation(float duration)
        {
            Duration = duration;
        }

        /// <summary>
        /// Length of one pass in seconds at time scale 1.
        /// </summary>
        public float Duration { get; private set; }
    }

    /// <summary>
    /// Plays one animation at a time on track 0 and tells when a pass of it completes.
    /// </summary>
    public class AnimationState
    {
        /// <summary>
        /// Handler of a completed pass; loopCount counts the passes completed so far.
        /// </summary>
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        private Animation m_current;
        private bool m_loop;
        private float m_time;
        private int m_plays;

        /// <summary>
        /// Raised when the animation reaches its end: once for a non-looping animation, at each
        /// loop end for a looping one. Handlers stay until they are removed.
        /// </summary>
        public event CompleteDelegate Complete;

        /// <summary>
        /// True once the current non-looping animation has reached its end (set before
        /// <see cref="Complete"/> is raised); false while an animation plays or loops.
        /// </summary>
        public bool AnimationOver { get; private set; }

        /// <summary>
        /// Starts animation from its beginning, replacing what was playing.
        /// </summary>
        internal void Play(Animation animation, bool loop)
        {
            m_current = animation;
            m_loop = loop;
            m_time = 0f;
            m_plays++;
            AnimationOver = false;
        }

        /// <summary>
        /// Advances the current animation by delta seconds (already scaled by the time scale) and
        /// raises <see cref="Complete"/> for each pass that ended.
        /// </summary>
        internal void Update(float delta)
        {
            if (m_current == null || AnimationOver)
            {
                return;
            }
            float duration = m_current.Duration;
            float before = m_time;
            m_time += delta;
            if (!m_loop)
            {
                if (m_time >= duration)
                {
                    AnimationOver = true;
                    RaiseComplete(1);
                }
                return;
            }
            if (duration <= 0f)
            {
                return;
            }
            int play = m_plays;
            int done = (int)(before / duration);
            int now = (int)(m_time / duration);
            for (int loop = done + 1; loop <= now && play == m_plays; loop++)
            {
                RaiseComplete(loop);
            }
        }

        private void RaiseComplete(int loopCount)
        {
            CompleteDelegate handler = Complete;
            if (handler != null)
            {
                handler(this, 0, loopCount);
            }
        }
    }
}
