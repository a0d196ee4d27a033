/*
 * Tap ingredient where each accepted tap plays a series of drop sounds and then locks input until
 * the particle animation reports that its add clip ended. That notification either re-enables
 * tapping or, after the last tap, moves the state on, so completion waits for the particles.
 */
using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

/// <summary>
/// Tap variant where each tap plays a particle drop; further taps are blocked until the particle
/// animation reports its add clip ended.
/// </summary>
public class TappableParticleIngredientObject : TappableIngredientObject
{
    [SerializeField]
    private int m_NumberOfParticlesPerTap;
	[SerializeField]
	private float m_SFXDelayBeforeFirstParticle;
	[SerializeField]
	private float m_SFXDelayBetweenParticles;
    [SerializeField]
    private AudioClip[] m_ParticleOrderedDropSFX;

    /// <summary>
    /// Cleared on each accepted tap and set again only from OnNotify, so taps during a drop are
    /// ignored.
    /// </summary>
    protected bool m_TapEnabled = true;

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is TappableIngredientParticleAnimation)
        {
            if (args is TappableIngredientParticleAnimation.eTappableIngredientParticleAnimationAction)
            {
                if ((TappableIngredientParticleAnimation.eTappableIngredientParticleAnimationAction)args == TappableIngredientParticleAnimation.eTappableIngredientParticleAnimationAction.AddAnimationEnded)
                {
                    if (IsAllTapDone())
                    {
                        // On the final tap the state change waits for the particles' add clip to
                        // end instead of happening in OnAllIngredientTapped.
                        UpdateToNextState(m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT);
                    }
                    else
                    {
                        // More taps remain, so input opens again only now that this drop's add
                        // clip has ended.
                        m_TapEnabled = true;
                    }
                }
            }
        }
    }

    protected override void OnIngredientTapped()
    {
        if (m_TapEnabled)
        {
            m_TapEnabled = false;

            base.OnIngredientTapped();

            if (m_ParticleOrderedDropSFX != null && m_ParticleOrderedDropSFX.Length > 0)
            {
                this.StartStoppableCoroutine(PlayDropSFX(), true);
            }
        }
    }

    protected override void OnIngredientsAdded()
    {
        // Only marks the animation's add step complete and skips the base handling.
        if (m_IngredientAnimation != null)
        {
            m_IngredientAnimation.IsAddingCompleted = true;
        }
    }

    protected override void OnAllIngredientTapped()
    {
        // Unlike the base, no state change happens here; OnNotify performs it.
        IsActive = false;
        AddIngredientToContainer(false);

        StopPulsing();
    }

    IEnumerator PlayDropSFX()
    {
        // With 3 particles, a 0.2 s first delay, 0.1 s between and 2 clips, sounds play at 0.2,
        // 0.3 and 0.4 s using clips 0, 1 and 1; a zero delay skips that wait.
        for (var i = 0; i < m_NumberOfParticlesPerTap; ++i)
        {
            // Wait before the first particle, then between each following particle
            if (i == 0 && m_SFXDelayBeforeFirstParticle > 0)
            {
                yield return new WaitForSeconds(m_SFXDelayBeforeFirstParticle);
            }
            else if (i != 0 && m_SFXDelayBetweenParticles >0)
            {
                yield return new WaitForSeconds(m_SFXDelayBetweenParticles);
            }

            AudioManager.Instance.PlaySFX(m_ParticleOrderedDropSFX[Mathf.Min(m_ParticleOrderedDropSFX.Length - 1, i)], 0f);
        }
    }
}
