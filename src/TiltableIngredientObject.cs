/*
 * Ingredient added by tilting. After the drop, AddIngredients hooks the ingredient animation's
 * callbacks, turns on the PouringTilt and starts the prepare animation. BeginPouring and
 * PausePouring are the IPouring methods handed to the tilt through PouringItem; they start or
 * advance the animation, toggle the hint, and start or stop a pour loop sound shared under one
 * key. OnIngredientsAdded and OnStepChange end the pour and switch the tilt off.
 */
using UnityEngine;
using System.Collections;

public class TiltableIngredientObject : IngredientObject, IPouring
{
	public PouringTilt m_Tilt;
    public AudioClip m_PourStartSFX;
    public AudioClip m_PourStopSFX;
    public AudioClip m_PourLoopSFX;
    public float m_PourStartOffset;
	
	/// <summary>
	/// Inspector value, 1.8 s by default, copied into the running add duration in Awake.
	/// </summary>
	public float m_PouringAddIngredientDuration = POURING_ADD_INGREDIENT_DURATION;
	/// <summary>
	/// Guards BeginPouring and PausePouring so that each acts only on a change between pouring and
	/// not pouring.
	/// </summary>
	protected bool m_IsPouring;
    /// <summary>
    /// When false, PausePouring does nothing, so a started pour keeps running.
    /// </summary>
    public bool m_Pausable = true;
    public bool m_LoopSFX = true;
	
	protected const float POURING_ADD_INGREDIENT_DURATION = 1.8f;
    #region Unity event and initializer

    protected virtual void Awake()
    {
		if(m_Tilt != null)
		{
			m_Tilt.PouringItem = this;
		}
		
		m_CurrentAddIngredientDuration = m_PouringAddIngredientDuration;
    }
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		
		// The audio manager may already be gone at teardown, hence the instance check before
		// stopping the shared pour loop.
		if(false == AudioManager.IsInstanceNull && AudioManager.Instance.IsLoopingSFXPlaying("TiltableIngredientPouring"))
		{
			AudioManager.Instance.StopLoopingSFX("TiltableIngredientPouring");
		}
	}

    #endregion

    public override void OnStepChange()
    {
        base.OnStepChange();

        // Ingredient are end while user is currently changing page (button drag), let's give the ingredient back to the invetory
        if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS)
        {
            // All the ingredient have been added to the bowl
            if (m_IngredientAnimation.AddIngredientState == IngredientAnimation.eAddIngredientState.PREPARE_ADDING || m_IngredientAnimation.AddIngredientState == IngredientAnimation.eAddIngredientState.ADDING)
            {
                // PREPARE_ADDING or ADDING finishes the addition now; BACK_TO_IDLE only marks
                // adding complete; any other animation state drops the object to NONE.
                OnIngredientsAdded();
            }
            else if (m_IngredientAnimation.AddIngredientState == IngredientAnimation.eAddIngredientState.BACK_TO_IDLE)
            {
                m_IngredientAnimation.IsAddingCompleted = true;
            }
            else
            {
                m_CurrentState = eIngredientObjectState.NONE;
            }

            // The tilt is switched off in every branch so it stops driving pours after the step
            // change.
            m_Tilt.IsActive = false;
        }
    }
    
    public virtual void BeginPouring()
    {
        // Repeated calls while already pouring are ignored, and nothing happens outside
        // ADD_INGREDIENTS.
        if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS && IsPouring() == false)
        {
			if(m_Tilt != null)
			{
            	m_Tilt.DisableHint();
			}
			
			if(m_IngredientAnimation != null)
			{
            	m_IngredientAnimation.StartAnimation();
			}
			
            if (AudioManager.Instance.IsLoopingSFXPlaying("TiltableIngredientPouring") == false)
            {
                // The delay coroutine starts only if no pour loop is playing, and DelayPourStart
                // checks again after its wait.
                StartCoroutine(DelayPourStart(m_PourStartOffset));
            }
            
            NotifyObservers(eIngredientObjectEvent.POUR_INGREDIENT_START);
            m_IsPouring = true;
        }
    }

    public virtual void PausePouring()
    {
        if (m_Pausable)
        {
            if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS && IsPouring())
            {
                if (m_IngredientAnimation != null)
                {
                    // Pausing advances the ingredient animation to its next step and shows the
                    // tilt hint again.
                    m_IngredientAnimation.StartNextAnimation();
                }
                
				if(m_Tilt != null)
				{
					m_Tilt.ActivateHint();
				}
                
                if (AudioManager.Instance.IsLoopingSFXPlaying("TiltableIngredientPouring"))
                {
                    AudioManager.Instance.StopLoopingSFX("TiltableIngredientPouring");
                }
                
                NotifyObservers(eIngredientObjectEvent.POUR_INGREDIENT_PAUSED);
                m_IsPouring = false;
            }
        }
    }
    
    public virtual bool IsPouring()
    {
        return m_IsPouring;
    }

    public override void OnItemHidden()
    {
        // Tilt input is switched off before the base hides the item.
        m_Tilt.IsActive = false;

        base.OnItemHidden();
    }
	
    #region Add Ingredient

    protected override void AddIngredients()
	{
		if(m_IngredientAnimation != null)
		{
			DisableInactivityAnimation();

            // The handlers are attached before the prepare pour animation is started at the end of
            // this block.
            m_IngredientAnimation.m_OnAnimationSequenceEnded += OnAnimationSequenceFinished;
            m_IngredientAnimation.m_OnAddAnimationStarted += OnAddIngredientsAnimationStarted;
            m_IngredientAnimation.m_OnAddAnimationEnded += OnAddIngredientsAnimationEnded;
		
            m_Tilt.ActivateHint();
            m_Tilt.IsActive = true;

            NotifyObservers(eIngredientObjectEvent.DRAG_SUCCESSFUL);
			
			m_IngredientAnimation.StartPreparePourAnimation();
		}
	}
	
	protected override void OnIngredientsAdded()
	{
		base.OnIngredientsAdded();
		
        m_Tilt.IsActive = false;

        if (m_IngredientAnimation != null)
        {
            m_IngredientAnimation.StartNextAnimation();
        }

        if (AudioManager.Instance.IsLoopingSFXPlaying("TiltableIngredientPouring"))
        {
            AudioManager.Instance.StopLoopingSFX("TiltableIngredientPouring");
        }
	}
    #endregion

    #region SFX

    IEnumerator DelayPourStart(float seconds)
    {
        // After the offset, plays the start, loop and stop clips as a keyed loop, or plays the
        // start clip once when looping is off.
        yield return new WaitForSeconds(seconds);

        if (m_LoopSFX)
        {
            if (AudioManager.Instance.IsLoopingSFXPlaying("TiltableIngredientPouring") == false)
            {
                AudioManager.Instance.PlayLoopingSFX("TiltableIngredientPouring", m_PourStartSFX, m_PourLoopSFX, m_PourStopSFX);
            }
        }
        else
        {
            AudioManager.Instance.PlaySFX(m_PourStartSFX);
        }
    }
    #endregion

}
