/*
 * Pouring tool that emits a particle stream with a looping pour sound while in the ADDING state.
 * StartAnimation goes straight to PREPARE_ADDING. Entering ADDING turns emission on and starts the
 * loop, and leaving it through BACK_TO_IDLE stops both. The looping sound is keyed by the shared
 * name PouringLiquid, which OnDestroy also removes. Helpers can size the particle lifetime from
 * the drop height down to the bottom of the current bowl.
 */
using UnityEngine;

public class ParticleAnimation : IngredientAnimation
{
    public ParticleSystem m_Particles;
    public AudioClip m_AddAnimationSFXStart;
	public AudioClip m_AddAnimationSFXLoop;
	public AudioClip m_AddAnimationSFXEnd;
    
    protected float m_CurrentRatio;

    #region Unity Methods
    protected override void OnDestroy()
    {
		base.OnDestroy();
		
        if (null != m_Particles)  {
            m_Particles.Stop();
        }
		
		// stop the sfx in case the recipe is completed before adding process is completed
		if ((null != m_AddAnimationSFXLoop) && !AudioManager.IsInstanceNull) {
			AudioManager.Instance.RemoveLoopingSFX("PouringLiquid");
		}
    }
    #endregion
    
    #region IngredientAnimation Methods
    public override void StartAnimation()
    {
		UpdateToNextState(eAddIngredientState.PREPARE_ADDING);
    }
    
    public override void StopAnimation()
    {
        if (null != m_Particles) {
            m_Particles.Stop();
        }
        // Stop and next requests act only on an adding or preparing tool.
        if (m_CurrentState == eAddIngredientState.ADDING ||
            m_CurrentState == eAddIngredientState. PREPARE_ADDING)  {
            UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
        }
    }

    public override void StartNextAnimation()
    {
        if (m_CurrentState == eAddIngredientState.ADDING ||
            m_CurrentState == eAddIngredientState. PREPARE_ADDING) {
            UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
        }
    }
    #endregion
	
	protected override void OnAddAnimationStarted()
	{
		base.OnAddAnimationStarted();
		
        if (null != m_Particles) {
            m_Particles.enableEmission = true;
            m_Particles.Play();

            // The sound is tied to the particle system: with no m_Particles, no loop is started or
            // stopped.
            if (null != m_AddAnimationSFXLoop) {
   				AudioManager.Instance.PlayLoopingSFX("PouringLiquid", m_AddAnimationSFXStart, m_AddAnimationSFXLoop, m_AddAnimationSFXEnd, 1.0f, false);
    		}
        }
	}

	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		
        if (null != m_Particles) {
            m_Particles.Stop();
            if (null != m_AddAnimationSFXLoop) {
   				AudioManager.Instance.StopLoopingSFX("PouringLiquid", false);
   			}
        }
	}

    protected virtual void CalculateParticleLifeTime()
    {
        Vector3 targetPosition = GetLowestPointInBowl();

        // A zero result from GetLowestPointInBowl means no bowl was found, and the lifetimes are
        // then left as they are.
        if (targetPosition != Vector3.zero) {
            // The lifetime is derived from the vertical gap between emitter and bowl bottom, the
            // start speed, and gravity scaled by gravityModifier.
            float outdis = Mathf.Abs(m_Particles.transform.position.y - targetPosition.y);
            float initVelo = m_Particles.startSpeed;
            Vector3         gravity = Physics.gravity;
            float a = gravity.y * m_Particles.gravityModifier;
            float s = Mathf.Abs( Mathf.Sqrt(Mathf.Abs(initVelo * 2 + 2 * a * outdis - initVelo)) / a);

            m_Particles.startLifetime = s;

            if (m_Particles.transform.childCount > 0) {
                foreach(Transform child in m_Particles.transform){
                    // The same lifetime is copied to every child, so each child must carry a
                    // ParticleSystem.
                    child.GetComponent<ParticleSystem>().startLifetime = s;
                }
            }
        }
    }
    
    protected virtual Vector3 GetLowestPointInBowl()
    {
        // Looks up the bowl for the current recipe step and returns the bottom of its current
        // content, or Vector3.zero if the lookup gives no Bowl.
        Bowl bowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl;
        if (null != bowl) {
            return bowl.BowlContentController.CurrentBowlContent.GetBottomPosition();
        }
        
        return Vector3.zero;
    }
}
