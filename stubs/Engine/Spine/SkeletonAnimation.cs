// Stand-in for the Spine runtime's SkeletonAnimation (with this game's PlayAnimation and GetAnimationByName), written from this project's callers; not Spine.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the skeleton's animations by name over the frames; the names and lengths come from
/// the prefab. Nothing is drawn.
/// </summary>
public class SkeletonAnimation : MonoBehaviour
{
    /// <summary>
    /// Animation name to length in seconds (set from the prefab).
    /// </summary>
    public Dictionary<string, float> animations = new Dictionary<string, float>();

    /// <summary>
    /// Speed of the animations; 2 plays them twice as fast.
    /// </summary>
    public float timeScale = 1f;

    /// <summary>
    /// The state that plays the animations and raises their Complete event.
    /// </summary>
    public Spine.AnimationState state = new Spine.AnimationState();

    private string m_shown;

    /// <summary>
    /// Gives the skeleton the renderer its callers reach through <c>renderer</c>, as Spine
    /// requires one.
    /// </summary>
    private void Awake()
    {
        if (GetComponent<Renderer>() == null)
        {
            gameObject.AddComponent<Renderer>();
        }
    }

    /// <summary>
    /// The animation of that name, or null when the skeleton has none.
    /// </summary>
    public Spine.Animation GetAnimationByName(string name)
    {
        float duration;
        if (animations == null || !animations.TryGetValue(name, out duration))
        {
            return null;
        }
        return new Spine.Animation(duration);
    }

    /// <summary>
    /// Plays the named animation from its beginning, looping or once. As nothing is drawn, a
    /// change of animation is written to the log.
    /// </summary>
    public void PlayAnimation(string name, bool loop = true)
    {
        Spine.Animation animation = GetAnimationByName(name);
        if (animation == null)
        {
            throw new ArgumentException("Animation not found: " + name + " on " + gameObject.name);
        }
        if (name != m_shown)
        {
            Debug.Log(gameObject.name + ": " + name);
            m_shown = name;
        }
        state.Play(animation, loop);
    }

    private void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
