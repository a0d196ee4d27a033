using UnityEngine;

/// <summary>
/// Tilt variant of the melting ingredient with one falling clip driven by pouring instead of taps.
/// </summary>
public class MeltingTiltableIngredientObject : TiltableIngredientObject
{
    public Animation m_FallingAnimation;
    public string m_FallingAnimationName;
    public string m_FellIdleAnimationName;
    public string m_MeltingAnimationName;
    public bool m_IsGreyScale;

    public AudioClip m_LoopSFXStart;
    public AudioClip m_LoopSFXLoop;
    public AudioClip m_LoopSFXEnd;

    protected string m_AnimationCurrentlyPlaying;
    protected bool m_CheckForAllPartsFell;

    protected override void Start()
    {
        base.Start();
        // Pouring cannot be paused once started, so one tilt plays the whole fall.
        m_Pausable = false;
		
		// 3D Model are always falling down
		if(m_FallingAnimation != null && !string.IsNullOrEmpty(m_FallingAnimationName))
		{
			m_FallingAnimation.Play(m_FallingAnimationName);
			// Held on the first frame at speed 0 until BeginPouring releases it.
			m_FallingAnimation[m_FallingAnimationName].speed = 0;
		}
		
		// Greyscale shader tinted with the ingredient color
		if(m_IsGreyScale)
		{
			Color tintColor = RecipeManager.Instance.Ingredients[m_ItemID].Tint;
			// Unlike the null-checked play above, this assumes m_FallingAnimation is assigned
			// whenever m_IsGreyScale is set.
			Renderer[] renderers = m_FallingAnimation.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers)
			{
				renderer.material.shader = Shader.Find("TelraTia/Icing");
				renderer.material.SetColor("_BaseColor", tintColor);
				renderer.material.SetColor("_HighlightColor", tintColor.Lighten(0.2f));
				renderer.material.SetColor("_OutlineColor", tintColor.Darken(0.2f));
			}
		}
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_FallingAnimation = null;
		
        if (null != m_LoopSFXLoop &&
            false == AudioManager.IsInstanceNull)
        {
            // Key must match the one used in BeginPouring and OnAllPartsFell so the same loop is
            // removed.
            AudioManager.Instance.RemoveLoopingSFX("MeltingTiltable");
        }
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
    }

    public override void BeginPouring()
    {
        base.BeginPouring();

		// Once the ingredient is tapped, the falling particles start falling down
        if (m_FallingAnimation != null)
        {
			// Tapped Animation
			if (!string.IsNullOrEmpty(m_FallingAnimationName))
			{
				m_FallingAnimation.Play(m_FallingAnimationName);
				m_FallingAnimation[m_FallingAnimationName].speed = 1f;
			}
			
			// Fell Idle Animation Queue
			if (!string.IsNullOrEmpty(m_FellIdleAnimationName))
			{
				m_FallingAnimation.PlayQueued(m_FellIdleAnimationName);
			}
        }

		// Delay the container for finishing the adding Ingredient
		// until all falling ingredient particles are done playing
		m_CheckForAllPartsFell = true;

        if (null != m_LoopSFXLoop)
        {
            AudioManager.Instance.PlayLoopingSFX("MeltingTiltable", m_LoopSFXStart, m_LoopSFXLoop, m_LoopSFXEnd);
        }
    }
	
    /// <summary>
    /// Replaces the base flow: no prepare-pour animation or sequence callbacks, only the tilt is
    /// armed.
    /// </summary>
    protected override void AddIngredients()
    {
        m_Tilt.ActivateHint();
        m_Tilt.IsActive = true;
    }
	
	protected virtual bool CheckAllPartsAnimationDone(string animationName)
	{
		if(m_FallingAnimation != null && m_FallingAnimation.IsPlaying(animationName))
		{
			return false;
		}
		
		return true;
	}
	
	protected virtual void OnAllPartsFell()
	{
		m_CheckForAllPartsFell = false;

        // Container credit waits until the fall clip ends, so the bowl fills in step with the
        // visuals.
        AddIngredientToContainer(false);

        AttachAnimationsToSpecialIngredient();

		UpdateToNextState(m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT);

        if (null != m_LoopSFXLoop)
        {
            AudioManager.Instance.StopLoopingSFX("MeltingTiltable");
        }
	}

    protected virtual void AttachAnimationsToSpecialIngredient()
    {
        // Add the falling and and melting animation to SpecialIngredient for a smoother transition
        // as SpecialIngredient will now be responsible for control the ingredient falling animation over time
        // Since the MeltingIngredient go back to the original anchor and it can conflict
        // with the particle fall down effect.
        if (m_FallingAnimation != null)
        {
            // Apparently, the ingredient object might be destroyed by this point if user wasn't long enough before switching step. Null check is needed.
            SpecialIngredient lastAddedSpecialIngredient = m_Bowl.BowlContentController.GetLastAddedSpecialIngredient(m_IngredientType);
            if (null != lastAddedSpecialIngredient && lastAddedSpecialIngredient is MeltingSpecialIngredient)
            {
                (lastAddedSpecialIngredient as MeltingSpecialIngredient).AddMeltingAnimation(m_FallingAnimation);
            }
        }
    }
}
