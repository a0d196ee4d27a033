/*
 * Liquid pouring tool that starts its cycle at PREPARE_ADDING and plays a tinted CycleAnimation
 * while liquid is added. Start tints the cycle object and all its descendants with m_LiquidColor.
 * The add hooks play and stop the cycle, and a stop or next request sends an adding tool back to
 * BACK_TO_IDLE. Its PlayAnimationClip carries progress between the In and back clips as a fraction
 * of clip length.
 */
using UnityEngine;

public class LiquidAnimation : IngredientAnimation
{
    public Color m_LiquidColor = Color.white;
    public CycleAnimation m_LiquidCycleAnimation;

	#region Unity Methods
	protected override void Start()
	{
		base.Start();
		
		// Falls back to the first CycleAnimation found among the children.
		if (null == m_LiquidCycleAnimation) {
			m_LiquidCycleAnimation = GetComponentInChildren<CycleAnimation>();
		}
		
        if (null != m_LiquidCycleAnimation) {
            SetLiquidColor(m_LiquidColor,  m_LiquidCycleAnimation.gameObject);
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_LiquidCycleAnimation = null;
    }
    #endregion

    #region IngredientAnimation Methods
    /// <summary>
    /// Skips IDLE and goes straight to the In clip.
    /// </summary>
    public override void StartAnimation()
    {
		UpdateToNextState(eAddIngredientState.PREPARE_ADDING);
    }
    
    public override void StopAnimation()
    {
    	if (null != m_LiquidCycleAnimation) {
    		m_LiquidCycleAnimation.Stop();
    	}

        // Only an adding or preparing tool is sent back; from IDLE or BACK_TO_IDLE nothing
        // changes.
        if (m_CurrentState == eAddIngredientState.ADDING ||
            m_CurrentState == eAddIngredientState. PREPARE_ADDING) {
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
    
    /// <summary>
    /// Recurses over every child so the whole hierarchy gets the same material colour.
    /// </summary>
    protected virtual void SetLiquidColor(Color newColor, GameObject colorObject)
    {
        if (null != colorObject &&
            null != colorObject.renderer &&
            null != colorObject.renderer.material)
        {
            colorObject.renderer.material.color = newColor;
        }

        for (int i = 0; i < colorObject.transform.childCount; ++i)  {
            SetLiquidColor(newColor, colorObject.transform.GetChild(i).gameObject);
         }
    }

	protected override void OnAddAnimationStarted()
	{
		base.OnAddAnimationStarted();
        if (null != m_LiquidCycleAnimation) {
			m_LiquidCycleAnimation.Play();
		}
	}
	
	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		if (null != m_LiquidCycleAnimation) {
			m_LiquidCycleAnimation.Stop();
		}
	}
	
	protected override void PlayAnimationClip(string animationName)
	{
		float percentPlayed = 0.0f;
        // Reversing between the In and back clips keeps the fraction still to play; e.g. an In
        // clip at 0.5 s of 2 s leaves 0.75, so a 1 s back clip starts at 0.75 s.
        if (m_CurrentAnimationName == m_InAnimationName && animationName == m_BackToIdleAnimationName ||
            m_CurrentAnimationName == m_BackToIdleAnimationName && animationName == m_InAnimationName) {
			percentPlayed = 1f - m_IngredientAnimator[m_CurrentAnimationName].time / m_IngredientAnimator[m_CurrentAnimationName].length;
		}

		base.PlayAnimationClip(animationName);

		// Applied only if the base actually started this clip. For any other switch percentPlayed
		// is 0, so the clip restarts from its beginning and the base's time offset is replaced.
		if (m_CurrentAnimationName == animationName) {
			m_IngredientAnimator[animationName].time = m_IngredientAnimator[animationName].length * percentPlayed;
		}
	}
    #endregion
}
