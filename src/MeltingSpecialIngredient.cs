using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece that melts when it is mixed (chocolate in warm milk). The melting ingredient object
/// hands it the animations of its fallen pieces, which it keeps in the bowl and plays the melting
/// clip on once the mix has gone far enough.
/// </summary>
public class MeltingSpecialIngredient : SpecialIngredient
{
    public string m_MeltingAnimationName = string.Empty;

    /// <summary>
    /// Mixed ratio at which the piece has melted.
    /// </summary>
    [SerializeField]
    protected float m_MeltingMixedRatio = 0.5f;

    protected List<Animation> m_MeltingAnimations = new List<Animation>();

    protected bool m_HasMelt = false;

    public bool HasMelt
    {
        get { return m_HasMelt; }
    }

    /// <summary>
    /// Keeps the animation of a fallen piece: it is parented to this piece so it stays in the bowl
    /// when the ingredient object goes away.
    /// </summary>
    public void AddMeltingAnimation(Animation animation)
    {
        if (animation == null || m_MeltingAnimations.Contains(animation))
        {
            return;
        }

        animation.transform.parent = transform;
        m_MeltingAnimations.Add(animation);

        if (m_HasMelt)
        {
            PlayMelting(animation);
        }
    }

    public override void OnMixed(float ratio)
    {
        base.OnMixed(ratio);

        if (!m_HasMelt && m_MixedRatio >= m_MeltingMixedRatio)
        {
            m_HasMelt = true;
            foreach (Animation animation in m_MeltingAnimations)
            {
                PlayMelting(animation);
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        m_HasMelt = false;
        foreach (Animation animation in m_MeltingAnimations)
        {
            if (animation != null)
            {
                animation.Stop();
            }
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        foreach (Animation animation in m_MeltingAnimations)
        {
            if (animation != null)
            {
                animation.Stop();
            }
        }
        m_MeltingAnimations.Clear();
    }

    protected void PlayMelting(Animation animation)
    {
        if (animation != null && !string.IsNullOrEmpty(m_MeltingAnimationName) && animation.GetClip(m_MeltingAnimationName) != null)
        {
            animation.Play(m_MeltingAnimationName);
        }
    }
}
