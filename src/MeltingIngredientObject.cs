using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tap-driven ingredient whose pieces fall one per tap; the step is only finished once every
/// falling clip has stopped, so pieces keep moving after the last tap.
/// </summary>
public class MeltingIngredientObject : TappableIngredientObject
{
	public string m_FallingAnimationName;
	public string m_FellIdleAnimationName;
	public string m_MeltingAnimationName;
	public List<Animation> m_FallingAnimations = new List<Animation>();
	public bool m_IsGreyScale;

    public AudioClip[] m_SequentialTappedSFX;

	protected string m_AnimationCurrentlyPlaying;
	protected bool m_CheckForAllPartsFell;
	
	protected override void Start()
	{
		base.Start();
		
		// 3D Model are always falling down
		if(m_FallingAnimations != null && m_FallingAnimations.Count > 0 && !string.IsNullOrEmpty(m_FallingAnimationName))
		{
			foreach(Animation fallingAnimation in m_FallingAnimations)
			{
				fallingAnimation.Play(m_FallingAnimationName);
				// Playing then freezing at speed 0 holds each piece on the first frame of the fall
				// until its tap releases it.
				fallingAnimation[m_FallingAnimationName].speed = 0;
			}
		}
		
		// Greyscale shader tinted with the ingredient color
		if(m_IsGreyScale)
		{
			// Each renderer.material access makes a per-renderer material instance, so tinting
			// here does not change the shared asset.
			Color tintColor = RecipeManager.Instance.Ingredients[m_ItemID].Tint;
			foreach(Animation fallingAnimation in m_FallingAnimations)
			{
				Renderer[] renderers = fallingAnimation.GetComponentsInChildren<Renderer>();
				foreach(Renderer renderer in renderers)
				{
					renderer.material.shader = Shader.Find("TelraTia/Icing");
					renderer.material.SetColor("_BaseColor", tintColor);
					renderer.material.SetColor("_HighlightColor", tintColor.Lighten(0.2f));
					renderer.material.SetColor("_OutlineColor", tintColor.Darken(0.2f));
				}
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Cleared and nulled; any later code reading this list must handle null, as the null
		// checks here do.
		m_FallingAnimations.Clear();
		m_FallingAnimations = null;
	}

    protected override void Update()
    {
        base.Update();

        if (PauseManager.Instance.IsPaused)
            return;
		
		// Delay the container for finishing the adding Ingredient
		// until all falling ingredient particles are done playing
		if(m_CheckForAllPartsFell && CheckAllPartsAnimationDone(m_FallingAnimationName))
		{
			OnAllPartsFell();
		}
		
		if(m_IsMarkedAsHiding)
		{
			// A hidden ingredient still mid-step is sent back only once no piece is falling, so
			// partial credit is given after visible pieces land.
			if(m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS && CheckAllPartsAnimationDone(m_FallingAnimationName))
			{
				ExitOnPrevious();
			}
		}
    }

    protected override void OnTap()
    {
        base.OnTap();

        // Once the ingredient is tapped, the falling particles start falling down
        if (m_FallingAnimations != null && m_FallingAnimations.Count > 0)
        {
            // Tapped Animation
            if (!string.IsNullOrEmpty(m_FallingAnimationName))
            {
                // Tap number n drives piece n-1, so the list needs at least m_NumberOfTap entries
                // or this indexes past the end.
                m_FallingAnimations[m_TapCount - 1].Play(m_FallingAnimationName);
				m_FallingAnimations[m_TapCount - 1][m_FallingAnimationName].speed = 1f;
            }

            // Fell Idle Animation Queue
            if (!string.IsNullOrEmpty(m_FellIdleAnimationName))
            {
                m_FallingAnimations[m_TapCount - 1].PlayQueued(m_FellIdleAnimationName);
            }
        }

        if (m_SequentialTappedSFX.Length > 0)
        {
            // Clamped to the last clip: with 3 clips, taps 4 and 5 both replay the third.
            int index = m_TapCount - 1;
            if (index >= m_SequentialTappedSFX.Length)
            {
                index = m_SequentialTappedSFX.Length - 1;
            }

            if (null != m_SequentialTappedSFX[index])
            {
                AudioManager.Instance.PlaySFX(m_SequentialTappedSFX[index]);
            }
        }

        m_Bowl.BowlContentController.PlaySimmeringSFXLoop();
    }

    protected override void OnAllIngredientTapped()
    {
		// Delay the container for finishing the adding Ingredient
		// until all falling ingredient particles are done playing
		m_CheckForAllPartsFell = true;
		
        // Display the Ingredient to the UI
        RecipeManager.Instance.AddIngredientToRecipe(m_RecipeIngredient.IngredientType,
                                                     m_RecipeIngredient.Quantity,
                                                     m_RecipeIngredient.QuantityUnit);

        // Passed false here, and the state change is deferred to OnAllPartsFell, unlike the base
        // class which changes state right away.
        AddIngredientToContainer(false);

        StopPulsing();
    }
	
	/// <summary>
	/// True when the list is null or empty, so an ingredient with no pieces finishes immediately.
	/// </summary>
	protected virtual bool CheckAllPartsAnimationDone(string animationName)
	{
		if(m_FallingAnimations != null && m_FallingAnimations.Count > 0)
		{
			foreach(Animation fallingAnimation in m_FallingAnimations)
			{
				if(fallingAnimation.IsPlaying(animationName))
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	protected virtual void OnAllPartsFell()
	{
		m_CheckForAllPartsFell = false;
		AttachAnimationsToSpecialIngredient();
		
		// Hidden items follow the container instead of being destroyed.
		UpdateToNextState(m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT);
	}
	
    /// <summary>
    /// Hands each settled piece to the bowl's last melting special ingredient so its clip keeps
    /// playing after this object moves away.
    /// </summary>
    protected virtual void AttachAnimationsToSpecialIngredient()
    {
		if(m_FallingAnimations != null && m_FallingAnimations.Count > 0)
		{
	        // Add the falling and and melting animation to SpecialIngredient for a smoother transition
	        // as SpecialIngredient will now be responsible for control the ingredient falling animation over time
	        // Since the MeltingIngredient go back to the original anchor and it can conflict
	        // with the particle fall down effect.
			foreach(Animation fallingAnimation in m_FallingAnimations)
			{
		        // Only pieces already in the fell idle clip are handed over; pieces still falling
		        // or never tapped are left behind.
		        if (fallingAnimation.IsPlaying(m_FellIdleAnimationName))
		        {
		            // Apparently, the ingredient object might be destroyed by this point if user wasn't long enough before switching step. Null check is needed.
		            SpecialIngredient lastAddedSpecialIngredient = m_Bowl.BowlContentController.GetLastAddedSpecialIngredient(m_IngredientType);
		            if (null != lastAddedSpecialIngredient && lastAddedSpecialIngredient is MeltingSpecialIngredient)
		            {
		                (lastAddedSpecialIngredient as MeltingSpecialIngredient).AddMeltingAnimation(fallingAnimation);
		            }
		        }
			}
		}
    }

    public override void OnStepChange()
    {
        base.OnStepChange();

        // User reverting back from the next step without finishing the ingredients addition
        if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS && m_TapCount != m_NumberOfTap)
        {
			// Pieces at index m_TapCount and beyond were never tapped; stopping them keeps them
			// from being counted as falling.
			for(int i = m_TapCount; i < m_FallingAnimations.Count; i++)
			{
	            m_FallingAnimations[i].Stop();
			}
			
            // The falling particle has played at least successfully once and some gameplay mechanics need to be completed to the bowl
            if (CheckAllPartsAnimationDone(m_FallingAnimationName))
            {
                ExitOnPrevious();
            }

            IsActive = false;
        }
    }
    #region Exit on previous for melting ingredient

    /// <summary>
    /// When a step change occured without finishing the ingredient addition, make sure we notified
    /// several components, such as recipe ingredient quantity, RecipeStep nbOfIngredientDelivered, and the bowl content
    /// </summary>
    public virtual void ExitOnPrevious()
    {
        // Check if at least one ingredient has successfully applied
        if (m_TapCount > 0)
        {
            // Display the Ingredient to the UI
            RecipeManager.Instance.AddIngredientToRecipe(m_RecipeIngredient.IngredientType,
                                                         m_RecipeIngredient.Quantity,
                                                         m_RecipeIngredient.QuantityUnit);

            m_Bowl.AddIngredient(m_RecipeIngredient.IngredientType, m_RecipeIngredient.Quantity, false);

            m_RecipeStep.AddIngredientsForStep(m_RecipeIngredient.IngredientType,
                                               m_RecipeIngredient.Quantity,
											   m_RecipeIngredient.QuantityUnit);

            // The whole quantity is removed so the same ingredient cannot be credited again.
            m_RecipeIngredient.RemoveQuantity(m_RecipeIngredient.Quantity);
			
			AttachAnimationsToSpecialIngredient();
        }
		
		StopPulsing();
		
		// The state is set directly instead of through UpdateToNextState before the move back
		// starts.
		m_CurrentState = eIngredientObjectState.MOVE_BACK_TO_START_ANCHOR;
		MoveBackToStartAnchor();
    }

    #endregion
}
