/*
 * Drives an ingredient that is added to the container by a fixed number of taps once it is dragged
 * into the zone or moved to its anchor. A touch released in the ADD_INGREDIENTS state counts as a
 * tap. Each counted tap runs OnTap, notifies observers and plays a clip, and the tap that reaches
 * m_NumberOfTap finishes the addition. Pulse hints run while a tap is awaited, stop on touch, and
 * come back through the countdown in Update after a spell with no tap.
 */
using UnityEngine;

public class TappableIngredientObject : IngredientObject
{
    public int m_NumberOfTap;

    public Animation m_PulseAnimation;
    public BakingPulseHint m_PulseHint;
    public HintAnimation m_PulsingAnimation;
    public AudioClip[] m_TapSFX;
    public float m_TapSFXDelay;

    /// <summary>
    /// Seconds after a tap before the hint pulses again; Update counts it down only while not
    /// paused, so pausing freezes the wait.
    /// </summary>
    protected const float TIME_BEFORE_PULSE = 1.5f;

    /// <summary>
    /// Counted taps, starting at 0; it is incremented before the check in OnIngredientTapped, so it
    /// can pass m_NumberOfTap, while only the equal value counts as done.
    /// </summary>
    protected int m_TapCount;
    protected float m_PulseTimer;

    protected override void Start()
    {
        base.Start();

        // Disable some gameobjects used for specific item. If they are used by some inherited classes,
        // override this method and call the parent's one or don't forget to enable the gameobject back on.
        if (m_PulseAnimation != null)
        {
            m_PulseAnimation.gameObject.SetActive(false);
        }

        if (m_PulseHint != null)
        {
            m_PulseHint.gameObject.SetActive(false);
        }

        if (m_PulsingAnimation != null)
        {
            m_PulsingAnimation.gameObject.SetActive(false);
        }
    }

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		
		m_PulseAnimation = null;
		m_PulseHint = null;
		m_PulsingAnimation = null;
	}

    protected override void Update()
    {
        base.Update();

        if (PauseManager.Instance.IsPaused)
            return;

        // A timer at 0 or below is idle; only the frame that takes it from positive to 0 or below
        // starts pulsing, e.g. 1.5 s at 60 fps fires after about 90 frames.
        if (m_PulseTimer > 0)
        {
            m_PulseTimer -= Time.deltaTime;
            if(m_PulseTimer <= 0)
            {
                StartPulsing();
            }
        }
    }

	#region Pulse Helper

    public virtual bool IsAllTapDone()
    {
        // Equality, not at-least: with 3 taps required, a count of 4 returns false.
        return (m_TapCount == m_NumberOfTap);
    }

	public virtual void ResetNumberOfTap()
	{
		m_TapCount = 0;
	}

    public virtual void StartPulsing()
    {
        if (m_PulseAnimation != null)
        {
            m_PulseAnimation.gameObject.SetActive(true);
            m_PulseAnimation.Play();
        }

        if (m_PulseHint != null)
        {
            m_PulseHint.gameObject.SetActive(true);
            m_PulseHint.StartPulsing();
        }

        if (m_PulsingAnimation != null)
        {
            m_PulsingAnimation.gameObject.SetActive(true);
            m_PulsingAnimation.StartAnimation();
        }
    }

    public virtual void StopPulsing()
    {
        if (m_PulseAnimation != null)
        {
            m_PulseAnimation.Stop();
            m_PulseAnimation.gameObject.SetActive(false);
            m_PulseTimer = 0;
        }

        if (m_PulseHint != null)
        {
            m_PulseHint.gameObject.SetActive(false);
            m_PulseHint.StopPulsing();
        }

        if (m_PulsingAnimation != null)
        {
            m_PulsingAnimation.StopAnimation();
            m_PulsingAnimation.gameObject.SetActive(false);
        }
    }
	
	#endregion

    protected override void OnValidTouchBegan()
    {
        // Only the IDLE state passes the touch down to the base; in ADD_INGREDIENTS a touch down
        // just silences the hint, and the tap itself is counted on release in OnTouchEnd.
        if (m_CurrentState == eIngredientObjectState.IDLE)
        {
            base.OnValidTouchBegan();
        }

        // When the ingredient is tapped, it can't pulse anymore.
        if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS)
        {
            StopPulsing();
        }
    }

    protected override void OnTouchEnd()
    {
        if (m_CurrentState == eIngredientObjectState.DRAGGED)
        {
            base.OnTouchEnd();
        }
        else if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS)
        {
            OnIngredientTapped();
        }
    }

	protected override void OnDraggedInsideZone()
	{
		base.OnDraggedInsideZone();
		
		IsActive = true;
        m_TouchableObject.IsDraggable = false;
	}

    /// <summary>
    /// Called everytime the user tap the object.
    /// Takes care of starting and parsing the series of object's animations.
    /// </summary>
    protected virtual void OnIngredientTapped()
    {
        m_TapCount++;
        // Taps past m_NumberOfTap are still counted but run no OnTap, notification or sound.
        if ( m_TapCount <= m_NumberOfTap )
        {
            OnTap();
            NotifyObservers(eTappableIngredientAction.Tapped);
            if(m_TapSFX != null && m_TapSFX.Length > 0)
            {
                // The clip index is clamped to the last clip: with 3 clips, taps 1 to 3 play clips
                // 0 to 2 and taps 4 and 5 reuse clip 2.
                AudioManager.Instance.PlaySFX(m_TapSFX[Mathf.Min(m_TapSFX.Length-1, m_TapCount-1)], m_TapSFXDelay);
            }
        }

        // End tapping state if all the taps were done
        if (m_TapCount == m_NumberOfTap)
        {
            // OnTap has already run for this tap, so the final tap plays its own effects before
            // the completion steps.
            OnAllIngredientTapped();
            NotifyObservers(eTappableIngredientAction.AllIngredientTapped);
        }
    }

    protected override void OnMovedToContainerAnchor(GameObject ingredientObject)
    {
        // Input is enabled and dragging disabled before the base call, and pulsing starts at once
        // rather than after TIME_BEFORE_PULSE.
        IsActive = true;
        m_TouchableObject.IsDraggable = false;

        base.OnMovedToContainerAnchor(ingredientObject);
		
		StartPulsing();
    }

    protected virtual void OnTap()
    {
        StopPulsing();

        // Arms the countdown that Update uses to restart the hint if no further tap comes.
        m_PulseTimer = TIME_BEFORE_PULSE;
    }

    protected virtual void OnAllIngredientTapped()
    {
        IsActive = false;
        // Hiding items go to NONE instead of EXIT; the state changes before the ingredient is
        // added to the container.
        UpdateToNextState(m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT);

        AddIngredientToContainer(false);
		
		StopPulsing();
    }

    public enum eTappableIngredientAction
    {
        Tapped,
        AllIngredientTapped
    }
}
