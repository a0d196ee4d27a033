using System;
using UnityEngine;

/// <summary>
/// This is a base class for an appliance tool operated by a push button - it is either held or tapped to fill a meter.
/// </summary>
/// <seealso cref="ApplianceTool" />
public class PushButtonApplianceTool : ApplianceTool
{
	public enum eActionEvent
	{
		PRESS,
		TAP
	}
	private enum eMechanic
	{
		HOLD,
		TAP
	}

	public enum eState
	{
		NORMAL,            // Button and idle state.
		SUCCESS,           // Won the mini-game.
		FAILING,           // Lost the mini-game.
		FAIL,              // Lost the mini-game.
		WAITING_FOR_RESET, // Waiting for object to be reset. Mainly used for the lid/door as it needs to animate closed again.
		FINISHED,          // Object needs to return to default state after being won/lost.
		CHANGE_STEP,       // Object has successfully played/completed/animated and the next state is changing to another step.
		OK                 // Player in Ok range.
	}

	// Fields.
	protected const float DEFAULT_COMPLETION_RATIO_DECREMENT_STEP = 0.5f;
	protected const float DEFAULT_COMPLETION_RATIO_INCREMENT_STEP = 0.25f;

	/// <summary>
	/// Ratio ranges: below 0.5 is NORMAL, 0.5 up to but not including 0.74 is OK (checkmark shown),
	/// 0.74 up to but not including 1 is FAILING, and 1 is FAIL. The OK threshold must stay below
	/// the fail threshold or the OK band is empty.
	/// </summary>
	protected float m_FailStateStartThreshold = 0.74f;
	protected float m_OkStateStartThreshold = 0.5f; //completion ratio where checkmark start coming in
	/// <summary>
	/// Seconds of net OK or net failing time a TAP player must build up to win or lose. Both timers
	/// are clamped to 0..1, so any value above 1 can never be reached.
	/// </summary>
	protected float m_TapMechanicTimeToWinOrFail = 0.7f;

	[SerializeField] protected Animation m_FailAnimation = null;                    // The animation that plays when the mini-game is lost.
	[SerializeField] protected MeshRenderer m_MiniCheckmark_On = null;

	/// <summary>
	/// A value of 0 or less is replaced by DEFAULT_COMPLETION_RATIO_DECREMENT_STEP in Start. The
	/// rate is in ratio per second, so 0.5 drains a full meter in 2 seconds.
	/// </summary>
	[SerializeField] [Range(0.0f, 1.0f)] protected float m_CompletionRatioDecrementStep = 0.0f; // How quickly will the completion ratio decrement each frame when the button is not pressed.
	/// <summary>
	/// A value of 0 or less is replaced by DEFAULT_COMPLETION_RATIO_INCREMENT_STEP in Start. In
	/// HOLD this is ratio per second (0.25 fills in 4 seconds); in TAP it is added once per tap
	/// (0.25 takes 2 taps to reach 0.5).
	/// </summary>
	[SerializeField] [Range(0.0f, 1.0f)] protected float m_CompletionRatioIncrementStep = 0.0f; // How quickly will the completion ratio increment each frame when the button is pressed.

	[SerializeField] protected AudioClip m_CheckmarkSFX = null;                 // Played when the checkmark appears (sound effect).
	[SerializeField] protected AudioClip m_CompletionDecreaseSFX = null;        // The completion ratio is decreasing (sound effect).
	[SerializeField] protected AudioClip m_CompletionIncreaseSFX = null;        // The completion ratio is increasing (sound effect).
	[SerializeField] protected AudioClip[] m_CompletionIncrementalSFX = null;   // This is the new changing sfx that goes along with elements changing
	[SerializeField] protected AudioClip m_FailSFX = null;                      // Played when the mini-game has been lost (sound effect).
	[SerializeField] protected AudioClip m_TimerLoopSFX = null;                 // Loops while the appliance is being worked (sound effect).

	// State.
	protected eState m_CurrentState = eState.NORMAL;                            // The current internal state of the appliance.
	protected RecipeItem m_Dessert = null;                                      // The dessert that is being cooked.
	protected bool m_IsButtonDown = false;                                      // Indicates whether the button is currently pressed. This is useful because the button could be hit and there is a small amount of time that has passed before it has been released.
	protected bool m_FailSFXPlayed = false;                                     // Indicates whether the fail SFX has been played.
	protected bool m_CheckmarkSFXPlayed = false;                                // Indicates whether the checkmark SFX has been played.
	protected float m_CompletionRatio = 0.0f;                                   // Indicates how close we are to being finished. Value gets between 0 and 1.
	protected float m_TapMechanicTimeSpentInFailState = 0.0f;
	protected float m_TapMechanicTimeSpentInOKState = 0.0f;

	[SerializeField] eMechanic m_Mechanic;
	[SerializeField] PushButtonApplianceToolMeter m_Meter = null;               // The meter that shows how close a player is to winning or losing.
	[SerializeField] UIButton m_ActivationButton = null;                        // When the button is pressed the cooking begins.
	[SerializeField] Animation m_InteriorAnimation = null;                      // The interior of the Boiler.
	[SerializeField] Animation m_OnButtonTappedAnimation = null;                // The animation that plays when the player pushes the tap button.
	[SerializeField] [Tooltip("Looping animation speed when player taps.")] float m_OnButtonTappedAnimationSpeed = 4.0f;
	[SerializeField] Collider m_DessertSpace = null;                            // The trigger that releases the Waffle/dessert temporarily closing the dishwasher lid - it re-opens afterwards (usually when the waffle is placed on top of the trigger).
	[SerializeField] Transform m_DessertAnchor = null;                          // The anchor (first corner of the trigger) used to match the waffle position to the trigger position.
	[SerializeField] string m_CheckmarkPrefabSuffix;
	[SerializeField] string m_SuccessReactionVOPath;                            // The path to the VO sfx to play for an affirmative customer reaction when the interaction's mini game is won.
	[SerializeField] string m_FailReactionVOPath;                               // The path to the VO sfx to play for a negative customer reaction when the interaction's mini game is lost.
	/// <summary>
	/// This is compared against the state passed to ProcessStateBehaviour so that each state is
	/// sent to observers once. SetState does not notify observers by itself.
	/// </summary>
	eState m_InternalState;                                                     // The last state that observers were notified of.

	// Properties.
	public Collider DessertSpace { get { return m_DessertSpace; } }
	public Transform DessertAnchor { get { return m_DessertAnchor; } }

	// Private fields
	private bool m_EndCalled = false;                                           // Indicates whether the device finished its task.
	private bool m_IsCheckmarkDisappeared;                                      // Indicates whether the checkmark has completed and disappeared.
	private bool m_IsReactionVOCompleted;
	private bool m_FailVOPlayed;                                                // When fail the first time, VO would not be played

	// SFX clip index
	private int m_SFXCurrentIndex;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	protected override void Start()
	{
		// Base (ApplianceTool).
		base.Start();

		// Local.
		InitializeApplianceParameters();
		// ResetCompletionRatio writes to m_Meter without a null check, so the meter must be
		// assigned before Start runs.
		ResetCompletionRatio();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Local.
		m_ActivationButton = null;
	}

	/// <summary>
	/// Initialised the object to it's default non-animatied state.
	/// </summary>
	public override void Reset()
	{
		// Base (ApplianceTool).
		base.Reset();

		// Local.
		m_CheckmarkSFXPlayed = false;
		m_EndCalled = false;
		m_FailSFXPlayed = false;
		m_FailVOPlayed = false;
		m_IsButtonDown = false;
		m_IsCheckmarkDisappeared = false;
		m_IsReactionVOCompleted = false;
		m_TapMechanicTimeSpentInFailState = 0.0f;
		m_TapMechanicTimeSpentInOKState = 0.0f;

		SetState(eState.NORMAL);
		InitializeOnButtonTappedAnimation();
		ResetCompletionRatio();
		SetActivationButtonActive(true);
		SetCheckmarkActive(false);
		StopFailAnimation();
	}

	// Game loop
	protected virtual void Update()
	{
		if (PauseManager.Instance.IsPaused == true)
		{
			return;
		}

		ProcessStateBehaviour(m_CurrentState);
	}

	/// <summary>
	/// Inits the mini-game, setting all the fields necessary for the completion to work.
	/// </summary>
	/// <param name="dessert">Dessert.</param>
	public virtual void Init(RecipeItem dessert)
	{
		// Local.
		m_Dessert = dessert;
		// Init and End pair register and unregister on the button. Calling Init twice without End
		// registers this object twice.
		m_ActivationButton.RegisterObserver(this);
		m_IsButtonDown = false;
		m_TapMechanicTimeSpentInFailState = 0.0f;
		m_TapMechanicTimeSpentInOKState = 0.0f;

		InitializeOnButtonTappedAnimation();
		InitializeInteriorAnimation();
		SetActivationButtonActive(true);
		SetCheckmarkActive(false);
	}

	/// <summary>
	/// Called when the activation button is tapped
	/// </summary>
	/// <param name="subject">ISubject</param>
	/// <param name="args">Event type</param>
	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);

		// Once SUCCESS is reached, button input is ignored so a late release cannot move the state
		// back into FAIL or NORMAL.
		if (m_CurrentState != eState.SUCCESS)
		{
			if ((subject is UIButton) && (args is ButtonComponent.ButtonState))
			{
				ButtonComponent.ButtonState state = (ButtonComponent.ButtonState)args;

				if (state == ButtonComponent.ButtonState.ButtonDown)
				{
					// ButtonDown may repeat while the button is held. Only the first one counts as
					// a tap, so TAP gains one increment per physical press.
					if (!m_IsButtonDown)
					{
						OnButtonTapped();
					}

					OnButtonDown();
				}
				else if (IsButtonUpCancelledOrFired(state))
				{
					OnButtonReleased();
				}
			}
		}
	}

	/// <summary>
	/// Check if the tapping meets the requirement to pass or fail
	/// </summary>
	protected virtual void CheckTapMechanicFailOrSuccess()
	{
		// Clamp time values to 1, because they can accumulate more when player taps.
		m_TapMechanicTimeSpentInFailState = Mathf.Clamp01(m_TapMechanicTimeSpentInFailState);
		m_TapMechanicTimeSpentInOKState = Mathf.Clamp01(m_TapMechanicTimeSpentInOKState);

		// OK time is checked first, so if both timers reach the limit in the same frame the player
		// wins.
		if (m_TapMechanicTimeSpentInOKState >= m_TapMechanicTimeToWinOrFail)
		{
			// Success
			SetState(eState.SUCCESS);
		}
		else if (m_TapMechanicTimeSpentInFailState >= m_TapMechanicTimeToWinOrFail)
		{
			// Fail
			SetState(eState.FAIL);
		}
	}

	/// <summary>
	/// Decreases the completion ratio, whose value is between 0 and 1.
	/// </summary>
	protected virtual void DecreaseCompletion()
	{
		// Time.deltaTime makes the drain rate independent of frame rate. Clamp01 holds the ratio
		// at 0 once it is empty.
		m_CompletionRatio = Mathf.Clamp01(m_CompletionRatio - (m_CompletionRatioDecrementStep * Time.deltaTime));

		// Play appropriate SFX.
		// The base SFX may not now be same for all appliances.
		// Lets someone else do the appropriate check in their respective appliance script.
		if (m_CompletionIncrementalSFX == null || m_CompletionIncrementalSFX.Length == 0)
		{ 
			// Stop increasing SFX.
			if (AudioManager.Instance.IsSFXPlaying(m_CompletionIncreaseSFX))
			{
				AudioManager.Instance.StopSFX(m_CompletionIncreaseSFX);
				AudioManager.Instance.PlaySFX(m_CompletionDecreaseSFX);
			}
			// The exact comparison with 0 works because Clamp01 returns exactly 0 once the ratio
			// would go negative.
			if (m_CompletionRatio == 0)
			{
				AudioManager.Instance.StopSFX(m_CompletionDecreaseSFX);
			}
		}
		else
		{
			// Otherwise play incremental sound effects.
			int lastIndex = m_SFXCurrentIndex;
			// The ratio picks which clip bucket plays. For example, with 4 clips a ratio of 0.6
			// gives floor(2.4) = 2. A ratio of 1 gives 4, which the next line clamps to 3.
			m_SFXCurrentIndex = Mathf.FloorToInt (m_CompletionRatio * m_CompletionIncrementalSFX.Length);
			m_SFXCurrentIndex = Mathf.Clamp (m_SFXCurrentIndex, 0, m_CompletionIncrementalSFX.Length - 1);
			if(lastIndex!= m_SFXCurrentIndex)
			{
				// A new bucket clip starts only after the previous bucket's clip has finished, so
				// crossing quickly through several buckets can skip sounds.
				if (!AudioManager.Instance.IsSFXPlaying(m_CompletionIncrementalSFX[lastIndex]))
				{
					AudioManager.Instance.PlaySFX (m_CompletionIncrementalSFX [m_SFXCurrentIndex]);
				}
			}
		}

		OnCompletionRatioUpdated();

	}

	/// <summary>
	/// What to do when the player successfully completes a step, even the final one. 
	/// </summary>
	protected virtual void OnCompletionRatioUpdated()
	{
		// Update the appliance to a state judging by completion ratio. E.g. if we are half-way to the fail state we should show partially filled meter and slightly smoking appliance with no checkmark.
		UpdateApplianceState();

		if (m_Mechanic == eMechanic.TAP)
		{
			// Check and make sure that tap mechanic won or failed.
			CheckTapMechanicFailOrSuccess();
		}
	}


	/// <summary>
	/// Increases the completion ratio, whose value is between 0 and 1.
	/// </summary>
	protected virtual void IncreaseCompletion()
	{
		// Grow porportionately to time when hold, otherwise increase by step when tap.
		if (m_Mechanic == eMechanic.HOLD)
		{
			m_CompletionRatio = Mathf.Clamp01(m_CompletionRatio + (m_CompletionRatioIncrementStep * Time.deltaTime));
		}
		else
		{
			// In TAP the increment does not use deltaTime, because it runs once per tap and not
			// once per frame.
			m_CompletionRatio = Mathf.Clamp01(m_CompletionRatio + m_CompletionRatioIncrementStep);
		}

		if (m_CompletionIncrementalSFX == null || m_CompletionIncrementalSFX.Length == 0)
		{ 
			if (!AudioManager.Instance.IsSFXPlaying(m_CompletionIncreaseSFX))
			{
				AudioManager.Instance.StopSFX(m_CompletionDecreaseSFX);
				AudioManager.Instance.PlaySFX(m_CompletionIncreaseSFX);
			}
		}
		else
		{
			// Otherwise play incremental sound effects.
			int lastIndex = m_SFXCurrentIndex;
			m_SFXCurrentIndex = Mathf.FloorToInt (m_CompletionRatio * m_CompletionIncrementalSFX.Length);
			m_SFXCurrentIndex = Mathf.Clamp (m_SFXCurrentIndex, 0, m_CompletionIncrementalSFX.Length - 1);
			if(lastIndex!= m_SFXCurrentIndex)
			{
				if (!AudioManager.Instance.IsSFXPlaying(m_CompletionIncrementalSFX[lastIndex]))
				{
					AudioManager.Instance.PlaySFX (m_CompletionIncrementalSFX [m_SFXCurrentIndex]);
				}
			}
		}

		OnCompletionRatioUpdated();
	}

	/// <summary>
	/// Ends the appliance and notifies observers.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public virtual void End(bool success)
	{
		// Local.
		StopInteriorAnimation();
		m_ActivationButton.UnregisterObserver(this);
		// Observers are notified before the fail sound and VO play and before the state changes to
		// WAITING_FOR_RESET.
		NotifyObservers(success);

		// If we fail, we get customer VO for failure.
		if (!success)
		{
			if (!m_FailSFXPlayed)
			{
				AudioManager.Instance.PlaySFX(m_FailSFX);
				m_FailSFXPlayed = true;
			}

			// Both flags are cleared only in Reset, so the fail sound and fail VO play at most
			// once per reset, even if End(false) is called again.
			if (!m_FailVOPlayed && !string.IsNullOrEmpty(m_FailReactionVOPath))
			{
				AudioManager.Instance.PlayBakingVOSFX(m_FailReactionVOPath, null);
				m_FailVOPlayed = true;
			}
		}

		// Stop the dessert-cooking SFX.
		AudioManager.Instance.StopSFX(m_CompletionIncreaseSFX);

		// Updated current state.
		if (!success)
		{
			// No value in ProcessStateBehaviour handles WAITING_FOR_RESET, so Update does nothing
			// further until Reset is called.
			SetState(eState.WAITING_FOR_RESET);
		}
	}

	protected virtual void OnButtonDown()
	{
		m_IsButtonDown = true;
	}

	protected virtual void OnButtonReleased()
	{
		m_IsButtonDown = false;
		// There is an amount of time from when the fail animation plays and the player actually failing,
		// If button is released during the initial fail animation, player should not fail anymore.
		if (m_Mechanic == eMechanic.HOLD)
		{
			// In HOLD, letting go while in the FAILING zone loses the game, and letting go in the
			// OK zone wins it. Letting go below the OK threshold only lets the meter drain.
			if (m_CurrentState == eState.FAILING)
			{
				SetState(eState.FAIL);
			}
			else if (m_CompletionRatio >= m_OkStateStartThreshold && m_CompletionRatio < m_FailStateStartThreshold)
			{
				SetState(eState.SUCCESS);
			}
		}
	}
	protected virtual void OnButtonTapped()
	{
		PlayOnButtonTappedAnimation();

		if (m_Mechanic == eMechanic.TAP)
		{
			IncreaseCompletion();
			NotifyObservers(eActionEvent.TAP);
		}
		else if (m_Mechanic == eMechanic.HOLD)
		{
			NotifyObservers(eActionEvent.PRESS);
		}
	}

	protected virtual void OnCheckmarkDisappeared()
	{
		m_IsCheckmarkDisappeared = true;
	}

	protected virtual void OnVoReactionCompleted()
	{
		m_IsReactionVOCompleted = true;
	}

	/// <summary>
	/// Initialises the mini-game, making sure all the completion values are ok.
	/// </summary>
	protected virtual void InitializeApplianceParameters()
	{
		if (m_CompletionRatioDecrementStep <= 0)
		{
			m_CompletionRatioDecrementStep = DEFAULT_COMPLETION_RATIO_DECREMENT_STEP;
		}

		if (m_CompletionRatioIncrementStep <= 0)
		{
			m_CompletionRatioIncrementStep = DEFAULT_COMPLETION_RATIO_INCREMENT_STEP;
		}
	}

	/// <summary>
	/// Initialises the interior animation.
	/// </summary>
	protected virtual void InitializeInteriorAnimation()
	{
		if ((m_InteriorAnimation != null) && (m_InteriorAnimation.clip != null))
		{
			m_InteriorAnimation.gameObject.SetActive(true);
			m_InteriorAnimation.Play(m_InteriorAnimation.clip.name);
			// Playing the clip at speed 0 freezes it so that UpdateInteriorAnimation can scrub it
			// by hand from the completion ratio.
			m_InteriorAnimation[m_InteriorAnimation.clip.name].speed = 0;
		}
	}

	protected virtual void InitializeOnButtonTappedAnimation()
	{
		if ((m_OnButtonTappedAnimation != null) && (m_OnButtonTappedAnimation.clip != null))
		{
			string clipName = m_OnButtonTappedAnimation.clip.name;

			m_OnButtonTappedAnimation[clipName].speed = m_OnButtonTappedAnimationSpeed;
			m_OnButtonTappedAnimation[clipName].time = 0;
			m_OnButtonTappedAnimation.Stop();
		}
	}

	protected virtual bool IsButtonTappedAnimationPlaying()
	{	
		if (m_OnButtonTappedAnimation == null)
		{
			return false;
		}
		return m_OnButtonTappedAnimation.isPlaying;
	}

	/// <summary>
	/// Plays the checkmark sfx.
	/// </summary>
	protected virtual void PlayCheckmarkSFX()
	{
		if (!m_CheckmarkSFXPlayed)
		{
			m_CheckmarkSFXPlayed = true;
			AudioManager.Instance.PlaySFX(m_CheckmarkSFX);
		}
	}

	/// <summary>
	/// Plays the fail animation.
	/// </summary>
	protected virtual void PlayFailAnimation()
	{
		if ((m_FailAnimation != null) && (m_FailAnimation.clip != null))
		{
			m_FailAnimation.gameObject.SetActive(true);
			m_FailAnimation.Play(m_FailAnimation.clip.name);
		}
	}

	/// <summary>
	/// Plays the looping SFX.
	/// </summary>
	/// <param name="audioClip">The audio clip we want to loop.</param>
	/// <param name="volume">Volume.</param>
	/// <param name="fadeIn">Fade in.</param>
	protected virtual void PlayLoopingSFX(AudioClip audioClip, float volume = 1.0f, bool fadeIn = false)
	{
		if(audioClip==null)
		{
			return;
		}

		if (!AudioManager.Instance.IsLoopingSFXPlaying(audioClip.name))
		{
			AudioManager.Instance.PlayLoopingSFX(audioClip.name, audioClip, volume, fadeIn);
		}
	}

	protected void PlayOnButtonTappedAnimation()
	{
		if ((m_OnButtonTappedAnimation != null) && (m_OnButtonTappedAnimation.clip != null))
		{
			m_OnButtonTappedAnimation.Play(m_OnButtonTappedAnimation.clip.name);
		}
	}

	/// <summary>
	/// Resets the completion ratio.
	/// </summary>
	protected virtual void ResetCompletionRatio()
	{
		m_CompletionRatio = 0.0f;
		m_Meter.CompletionRatio = m_CompletionRatio;
	}

	/// <summary>
	/// Enables/disables the activation button.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	protected virtual void SetActivationButtonActive(bool isActive)
	{
		if (m_ActivationButton != null)
		{
			m_ActivationButton.m_IsEnabled = isActive;
		}
	}

	/// <summary>
	/// Enables/disables the checkmark renderer.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	protected virtual void SetCheckmarkActive(bool isActive)
	{
		if (m_MiniCheckmark_On != null)
		{
			m_MiniCheckmark_On.enabled = isActive;
		}
	}

	/// <summary>
	/// Stops the fail animation.
	/// </summary>
	protected virtual void StopFailAnimation()
	{
		if (m_FailAnimation != null)
		{
			m_FailAnimation.Stop();
			m_FailAnimation.gameObject.SetActive(false);
		}
	}

	protected void StopOnButtonTappedAnimation()
	{
		if ((m_OnButtonTappedAnimation != null) && (m_OnButtonTappedAnimation.clip != null))
		{
			m_OnButtonTappedAnimation[m_OnButtonTappedAnimation.clip.name].time = 0.0f;
			m_OnButtonTappedAnimation.Stop();
		}
	}

	/// <summary>
	/// Stops the interior animation.
	/// </summary>
	protected virtual void StopInteriorAnimation()
	{
		if (m_InteriorAnimation != null)
		{
			m_InteriorAnimation.Stop();
		}
	}

	/// <summary>
	/// Stops the looping SFX.
	/// </summary>
	/// <param name="audioClip">Audio clip.</param>
	/// <param name="fadeOut">If set to <c>true</c> fade out.</param>
	protected void StopLoopingSFX(AudioClip audioClip, bool fadeOut = false)
	{
		if(audioClip==null)
		{
			return;
		}

		if (AudioManager.Instance.IsLoopingSFXPlaying(audioClip.name))
		{
			AudioManager.Instance.StopLoopingSFX(audioClip.name, fadeOut);
		}
	}

	/// <summary>
	/// Updates the interior animation.
	/// </summary>
	protected virtual void UpdateInteriorAnimation()
	{
		if ((m_InteriorAnimation != null) && (m_InteriorAnimation.clip != null))
		{
			string clipName = m_InteriorAnimation.clip.name;
			AnimationState state = m_InteriorAnimation[clipName];

			// The ratio drives the animation time. For example, a 2 second clip at a ratio of 0.5
			// is posed at 1 second.
			state.time = state.length * m_CompletionRatio;
		}
	}

	/// <summary>
	/// Updates the meter.
	/// </summary>
	protected virtual void UpdateMeter()
	{
		if (m_Meter != null)
		{
			m_Meter.CompletionRatio = m_CompletionRatio;
		}
	}

	// Change between different states and triggers related actions to the states.
	// Completion ratio determines current state.
	protected virtual void UpdateApplianceState()
	{
		// This check must come before the FAILING check, because a full meter ends the game even
		// if the button is still held.
		if (m_CompletionRatio >= 1)
		{
			SetState(eState.FAIL);
		}
		else if (m_CompletionRatio >= m_FailStateStartThreshold)
		{
			SetState(eState.FAILING);
		}
		else if (m_CompletionRatio >= m_OkStateStartThreshold && m_CompletionRatio < m_FailStateStartThreshold)
		{
			SetState(eState.OK);
		}
		else if (m_CompletionRatio < m_OkStateStartThreshold && m_Mechanic == eMechanic.TAP)
		{
			// This is required.
			// Because when tapping and releasing, we want the meter to start decreasing after tapping finishes.
			SetState(eState.NORMAL);
		}
	}

	/// <summary>
	/// Processes the state behaviour.
	/// </summary>
	/// <param name="state">State.</param>
	protected virtual void ProcessStateBehaviour(eState state)
	{
		switch (state)
		{
			case eState.CHANGE_STEP:	
				// The behaviour runs first and observers are notified afterwards. A state set
				// during this frame's behaviour is therefore reported on the next frame, when it
				// is the state being passed in.
				ChangeStepStateBehaviour();					
				break;
			case eState.FAIL:
				FailStateBehaviour();
				break;
			case eState.FAILING:
				FailingStateBehaviour();
				break;				
			case eState.FINISHED:	
				FinishedStateBehaviour();					
				break;
			case eState.NORMAL:	
				NormalStateBehaviour();					
				break;	
			case eState.OK:
				OkStateBehaviour();
                break;
			case eState.SUCCESS:
				SuccessStateBehaviour();
				break;
		}

		// Notify the state changes 
		if (m_InternalState != state)
		{
			m_InternalState = state;
			NotifyObservers(state);
		}

		UpdateInteriorAnimation();
		UpdateMeter();
	}

	/// <summary>
	/// Sets the state and resets all the necessary variables.
	/// </summary>
	/// <param name="state">State.</param>
	protected virtual void SetState(eState state)
	{
		m_CurrentState = state;

		switch (m_CurrentState)
		{
			case eState.CHANGE_STEP:	
				OnChangeStepState();					
				break;
			case eState.FAIL:
				OnFailState();
				break;
			case eState.FAILING:
				OnFailingState();
				break;				
			case eState.FINISHED:	
				OnFinishedState();					
				break;
			case eState.NORMAL:	
				OnNormalState();					
				break;												
			case eState.OK:	
				OnOkState();					
				break;
			case eState.SUCCESS:
				OnSuccessState();
				break;
		}
	}

	/// <summary>
	/// Whenever this state starts, it's ChangeStepStateBehaviour() will be called
	/// </summary>
	protected virtual void OnChangeStepState()
	{
	}

	/// <summary>
	///  Whenever this state starts, it's FinishedStateBehaviour() will be called
	/// </summary>
	protected virtual void OnFinishedState()
	{
	}

	/// <summary>
	/// Whenever this state starts, it's OnNormalStateBehaviour() will be called
	/// </summary>
	protected virtual void OnNormalState()
	{
		SetCheckmarkActive(false);
	}

	/// <summary>
	/// Whenever this state starts, it's OnFailStateBehaviour() will be called
	/// </summary>
	protected virtual void OnFailState()
	{
		// Stop Sounds
		AudioManager.Instance.StopSFX(m_CompletionIncreaseSFX);
		AudioManager.Instance.StopSFX(m_CompletionDecreaseSFX);

		// Clearing the held flag stops a release that arrives later from being treated as a second
		// release in FAILING.
		m_IsButtonDown = false;
		SetActivationButtonActive(false);
		PlayFailAnimation();
		StopOnButtonTappedAnimation();
	}

	/// <summary>
	/// Whenever this state starts, it's FailingStateBehaviour() will be called
	/// </summary>
	protected virtual void OnFailingState()
	{
        // Doesn't need to show checkmark
        SetCheckmarkActive(false);
    }

	/// <summary>
	/// Whenever this state starts, it's OkStateBehaviour() will be called
	/// </summary>
	protected virtual void OnOkState()
	{
		SetCheckmarkActive(true);
		PlayCheckmarkSFX();
	}

	/// <summary>
	/// Whenever this state starts, it's SuccessStateBehaviour() will be called
	/// </summary>
	protected virtual void OnSuccessState()
	{
		// Stop Sounds
		AudioManager.Instance.StopSFX(m_CompletionIncreaseSFX);
		AudioManager.Instance.StopSFX(m_CompletionDecreaseSFX);

		SetActivationButtonActive(false);
	}

	/// <summary>
	/// Env work behaviour on change in state
	/// </summary>
	protected virtual void ChangeStepStateBehaviour()
	{
		// The guard makes End(true) run once, even though CHANGE_STEP is processed every frame
		// until something else changes the state.
		if (m_EndCalled)
		{
			return;
		}

		m_EndCalled = true;
		End(true);
	}

	/// <summary>
	/// Env work behaviour on change in state
	/// </summary>
	protected virtual void FailStateBehaviour()
	{
		// Wait until the fail animation finishes playing.
		if (m_FailAnimation != null)
		{
			if (!m_FailAnimation.isPlaying)
			{
				End (false);
			}
		}
		// If the failure animation does not exist, just fail and end.
		else
		{
			End (false);
		}
	}

	/// <summary>
	/// Env work behaviour on change in state
	/// </summary>
	protected virtual void FinishedStateBehaviour()
	{
		// Wait until checkmark disappeared
		if (m_IsCheckmarkDisappeared )
		{
			// When VO is enabled, the change of step waits for both the checkmark to disappear and
			// the success reaction to finish. When VO is disabled, only the checkmark matters.
			if (AudioManager.Instance.IsVOEnabled && !m_IsReactionVOCompleted)
			{
				return;
			}

			SetState(eState.CHANGE_STEP);

			// This is cleared after SetState, so the next CHANGE_STEP frame can call End(true)
			// once.
			m_EndCalled = false;
		}
	}

	/// <summary>
	/// Env work behaviour on change in state
	/// </summary>
	protected virtual void FailingStateBehaviour()
	{
		// Time spent in failing state determines winning or failing in tap mechanic.
		if (m_Mechanic == eMechanic.TAP)
		{
			// While FAILING in TAP, fail time grows and OK time shrinks. Time in FAILING counts
			// toward losing, with the timers clamped to 0..1.
			m_TapMechanicTimeSpentInFailState += Time.deltaTime;
			m_TapMechanicTimeSpentInOKState -= Time.deltaTime;
		}

		// In HOLD the ratio keeps rising without any input while FAILING, so the meter heads to 1
		// and FAIL unless the button is released first. In TAP it drains as in the other states.
		if (m_Mechanic == eMechanic.TAP)
		{
			DecreaseCompletion();
		}
		else
		{
			IncreaseCompletion();
		}
	}

	/// <summary>
	///  Env work behaviour for normal state.
	/// </summary>
	protected virtual void NormalStateBehaviour()
	{
		if (m_Mechanic == eMechanic.HOLD)
		{
			if (!m_IsButtonDown)
			{
				DecreaseCompletion();
				StopLoopingSFX(m_TimerLoopSFX);
			}
			else
			{
				IncreaseCompletion();
				PlayLoopingSFX(m_TimerLoopSFX);
			}
		}

		if (m_Mechanic == eMechanic.TAP)
		{
			// Clamp Tap time spent in fail and success to 0.
			m_TapMechanicTimeSpentInFailState -= Time.deltaTime;
			m_TapMechanicTimeSpentInOKState -= Time.deltaTime;

			if (!IsButtonTappedAnimationPlaying())
			{
				StopLoopingSFX(m_TimerLoopSFX);
			}
			else if (IsButtonTappedAnimationPlaying())
			{
				PlayLoopingSFX(m_TimerLoopSFX);
			}

			// Tapping time has passed, decrement the appliance completion ratio so meter goes down.
			DecreaseCompletion();
		}
	}

	/// <summary>
	/// Env behaviour for the ok state.
	/// </summary>
	protected virtual void OkStateBehaviour()
	{
		if (m_Mechanic == eMechanic.HOLD)
		{
			if (!m_IsButtonDown)
			{
				DecreaseCompletion();
				StopLoopingSFX(m_TimerLoopSFX);
			}
			else
			{
				IncreaseCompletion();
				PlayLoopingSFX(m_TimerLoopSFX);
			}
		}

		// Player is trying to grab the checkmark before it disappears.
		if (m_Mechanic == eMechanic.TAP)
		{
			m_TapMechanicTimeSpentInFailState -= Time.deltaTime;
			m_TapMechanicTimeSpentInOKState += Time.deltaTime;

			if (!IsButtonTappedAnimationPlaying())
			{
				StopLoopingSFX(m_TimerLoopSFX);
			}
			else if (IsButtonTappedAnimationPlaying())
			{
				PlayLoopingSFX(m_TimerLoopSFX);
			}

			// Tapping time has passed, decrement the appliance completion ratio so meter goes down.
			DecreaseCompletion();
		}
	}

	/// <summary>
	/// Env work behaviour on change in state.
	/// </summary>
	protected virtual void SuccessStateBehaviour()
	{
		// The state is set to FINISHED first so that this method runs only once. The success VO
		// and checkmark start a single time, and their callbacks then gate FinishedStateBehaviour.
		SetState(eState.FINISHED);

		StopLoopingSFX(m_TimerLoopSFX);

		// Show checkmark
		BakingVOController.Instance.StopVO();
		AudioManager.Instance.PlayBakingVOSFX(m_SuccessReactionVOPath, OnVoReactionCompleted);
		BakingCommonFunctions.Instance.ShowCheckmark (Vector3.zero, OnCheckmarkDisappeared, m_CheckmarkPrefabSuffix);
	}


	/// <summary>
	/// Determines if all of these buttons events are tiggered
	/// </summary>
	/// <returns><c>true</c> if this instance is button up cancelled or fired the specified state; otherwise, <c>false</c>.</returns>
	/// <param name="state">State.</param>
	private bool IsButtonUpCancelledOrFired(ButtonComponent.ButtonState state)
	{
		// Cancel and Fire are handled as a release, so HOLD always resolves when the press ends,
		// whichever way it ends.
		return (state == ButtonComponent.ButtonState.ButtonUp) ||
					   (state == ButtonComponent.ButtonState.ButtonCancel) ||
					   (state == ButtonComponent.ButtonState.ButtonFire);
	}

}
