/*
 * Runs a dip-then-spread recipe step through a NONE, DIPPING, REVEALING cycle, where REVEALING
 * returns to DIPPING each time the tool runs dry. OnStepViewLoaded registers the step's bowl and
 * dessert at scene anchors, and InitAppliance captures the DipAndRevealTool. OnStepStarted must
 * then give the tool the bowl, subscribe to it and enter DIPPING. OnNotify advances the state on
 * dipping-controller events, canvas touches and the spread-depleted event. Update turns each
 * frame's gain in average canvas coverage into spread depletion. Once CheckCompletion ends
 * revealing, the step finishes through the next button or, in auto mode, on the next canvas touch
 * end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using RecipeData;

public class DipAndRevealStepView : DipAndRevealStepView<DipAndRevealRecipeStep>
{}

public class DipAndRevealStepView<T> : RevealingStepView<T> where T : DipAndRevealRecipeStep
{
	/// <summary>
	/// NONE is only a starting point: UpdateToNextState moves NONE to DIPPING, DIPPING to REVEALING
	/// and REVEALING back to DIPPING.
	/// </summary>
	public enum eDipAndRevealState
	{
		NONE,
		DIPPING,
		REVEALING,
	}

	/// <summary>
	/// String a RevealingCanvas sends as its notification argument; OnNotify compares incoming
	/// strings against it.
	/// </summary>
	protected const string				EVENT_CANVAS_COMPLETED			= "CanvasCompleted";
	
	protected eDipAndRevealState 		m_CurrentState					= eDipAndRevealState.NONE;

	protected Bowl 						m_Bowl							= null;
	protected Dessert 					m_Dessert						= null;

	protected DipAndRevealTool			m_DipAndRevealTool				= null;
	
	/// <summary>
	/// Average Evaluation.Percentage over all canvases, kept between frames so Update can take the
	/// per-frame difference.
	/// </summary>
	protected float						m_CurrentCompletionRatio		= 0f;

	/// <summary>
	/// Set in OnRevealingCompleted; while true, the tool's spread-depleted event no longer sends
	/// the step back to DIPPING.
	/// </summary>
	protected bool						m_IsRevealingCompleted			= false;
	/// <summary>
	/// Makes the auto-finish branch in OnCanvasTouchEnded run at most once.
	/// </summary>
	protected bool						m_IsGoingToNextStep				= false;
	
	/// <summary>
	/// Chooses where auto mode finishes the step: true waits for the canvas CanvasCompleted
	/// notification, false finishes directly in OnCanvasTouchEnded.
	/// </summary>
	public bool							m_FinishOnCanvasDoneRevealing	= true;

	protected DipAndRevealSceneSetup CustomSceneSetup
	{
		get
		{
			// Null when the scene setup is of another type, so every caller checks it before
			// reading anchors.
			return (SceneSetup as DipAndRevealSceneSetup);
		}
	}

	protected override void OnStepViewLoaded (Dictionary<string, object> parameters)
	{
		base.OnStepViewLoaded (parameters);
	
		// The step's bowl and dessert names use an empty default; the "as" casts leave the fields
		// null when the entry is not a Bowl or Dessert.
		m_Bowl = RecipeManager.Instance.BowlsInRecipe[m_RecipeStep.RecipeStepBowl(string.Empty)] as Bowl;
		m_Dessert = RecipeManager.Instance.DessertsInRecipe[m_RecipeStep.RecipeStepDessert(string.Empty)] as Dessert;
		
		if (null != CustomSceneSetup)
		{
			Transform dessertAnchorTransform = CustomSceneSetup.m_DessertAnchor;
			if (null != m_Dessert && null != dessertAnchorTransform)
			{
				RegisterRecipeItem(m_Dessert, dessertAnchorTransform.position, dessertAnchorTransform.localScale, false, true);
			}

			Transform bowlAnchorTransform = CustomSceneSetup.m_BowlAnchor;
			if (null != m_Bowl && null != bowlAnchorTransform)
			{
				// Unlike the dessert, the bowl is registered with the scene setup's
				// m_MoveBowlIntoScene flag.
				RegisterRecipeItem(m_Bowl, bowlAnchorTransform.position, bowlAnchorTransform.localScale, true, CustomSceneSetup.m_MoveBowlIntoScene);
			}
		}
	}
	
	protected override void Start()
	{
		// Sets the item tag only; the base Start is not run here.
		m_ItemTag = "ObjectToReveal";
	}

	protected override void Update()
	{
		base.Update();

		// Coverage is measured only while REVEALING. Outside that state the ratio keeps its last
		// value, so the increment is taken from there when revealing resumes.
		if (m_CurrentState == eDipAndRevealState.REVEALING)
		{
			float lastCompletionRatio = m_CurrentCompletionRatio;

			// Reset before summing. If the tool is missing or there are no canvases it stays 0,
			// and the next valid frame's increment is the whole ratio.
			m_CurrentCompletionRatio = 0f;
			
			if (null != m_DipAndRevealTool && m_Canvas.Length > 0)
			{
				foreach (RevealingCanvas canvas in m_Canvas)
				{
					m_CurrentCompletionRatio += canvas.Evaluation.Percentage;	
				}
				
				// Example: two canvases at 0.4 and 0.6 give 0.5; if the last ratio was 0.45, an
				// increment of 0.05 goes to DepleteSpread.
				m_CurrentCompletionRatio /= m_Canvas.Length;

				float completionIncrement = m_CurrentCompletionRatio - lastCompletionRatio;

				// Only gains deplete the spread; a drop in coverage is ignored.
				if (completionIncrement > 0f)
				{
					m_DipAndRevealTool.DepleteSpread(completionIncrement);
				}
			}
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		
		m_Bowl = null;
		m_Dessert = null;
		m_DipAndRevealTool = null;
	}

	public override void OnNotify (ISubject subject, object args)
	{
		base.OnNotify (subject, args);
		
		if (null != subject && subject is DippingController)
		{
			if (args is DippingController.eDippingEvent)
			{
				DippingController.eDippingEvent eventReceived = (DippingController.eDippingEvent) args;

				switch (eventReceived)
				{
					case DippingController.eDippingEvent.DRAG_BEGAN:
					{
						// Hints are paused while the player drags and resumed only when the drop
						// misses the target zone.
						InactivityManager.Instance.StopAllInactivityObjects();
					}
					break;

					case DippingController.eDippingEvent.DRAG_RELEASE_OUTSIDE_TARGET_ZONE:
					{
						InactivityManager.Instance.StartInactivityObject();
					}
					break;

					case DippingController.eDippingEvent.DRAG_SUCCESSFUL:
					{
						// From NONE or REVEALING this moves to DIPPING; an extra successful drag
						// while already dipping is ignored.
						if (m_CurrentState != eDipAndRevealState.DIPPING)
						{
							UpdateToNextState();
						}
					}
					break;

					case DippingController.eDippingEvent.DIP_COMPLETED:
					{
						OnDipping();
					}
					break;
					
					case DippingController.eDippingEvent.DIP_SEQUENCE_COMPLETED:
					{
						// Moves DIPPING to REVEALING once the whole dip sequence has played.
						if (m_CurrentState == eDipAndRevealState.DIPPING)
						{
							UpdateToNextState();
						}
					}
					break;
				}
			}
		}
		else if (null != subject && subject is RevealingCanvas)
		{
			if (args is string)
			{
				string action = args as string;
				
				if (action.CompareTo(EVENT_CANVAS_COMPLETED) == 0)
				{
					// When the flag is false, finishing happens in OnCanvasTouchEnded instead.
					if (m_FinishOnCanvasDoneRevealing)
					{
						OnStepFinish();
					}
				}
			}
			else if (args is TouchableComponent.TouchableComponentState)
			{
				TouchableComponent.TouchableComponentState state = (TouchableComponent.TouchableComponentState) args;
				
				switch (state)
				{
					case TouchableComponent.TouchableComponentState.TouchBegan:
					{
						InactivityManager.Instance.StopAllInactivityObjects();
					}
					break;
					
					case TouchableComponent.TouchableComponentState.TouchEnded:
					case TouchableComponent.TouchableComponentState.TouchCancel:
					{
						InactivityManager.Instance.StartInactivityObject();
					}
					break;
				}
				
				// Every canvas touch state is forwarded to the tool, which ignores it while the
				// tool itself is being dragged.
				m_DipAndRevealTool.UpdateToolPosition((subject as RevealingCanvas).SuccessfulTouchEvent);
			}
		}
		else if (null != subject && subject is DipAndRevealTool
		    && !m_IsRevealingCompleted
		    && args is string && (args as string).CompareTo(DipAndRevealTool.EVENT_TOOL_SPREAD_DEPLETED) == 0)
		{
			// Spread ran out mid-reveal: the tool goes back to the dip anchor and the state
			// returns to DIPPING.
			if (null != CustomSceneSetup)
			{
				(subject as DipAndRevealTool).SetInitialAnchorValues(CustomSceneSetup.m_ToolDipAnchor);
			}
			
			UpdateToNextState();

			// We can reach here, when the tool is still being dragged. Cancel the drag and reset states to avoid putting any registered item in the CANCELLED_FOR_DRAG state
			if (null != m_DipAndRevealTool)
			{
				TouchEvent cancelEvt = new TouchEvent();
				cancelEvt.phase = TouchPhase.Canceled;
				m_DipAndRevealTool.UpdateToolPosition(cancelEvt);
			}
			
			// Drops any remaining touches so the drag in progress cannot continue in the new
			// state.
			TouchManager.Instance.CancelAllTouches();
		}
	}
	
	/// <summary>
	/// Advances one step in the cycle and calls OnStateChanged with the old state when the value
	/// actually changed.
	/// </summary>
	protected virtual void UpdateToNextState()
	{	
		eDipAndRevealState previousState = m_CurrentState;
		
		switch (m_CurrentState)
		{
			case eDipAndRevealState.NONE:
				m_CurrentState = eDipAndRevealState.DIPPING;
				break;

			case eDipAndRevealState.DIPPING:
				m_CurrentState = eDipAndRevealState.REVEALING;
				break;

			case eDipAndRevealState.REVEALING:
				m_CurrentState = eDipAndRevealState.DIPPING;
				break;
		}
		
		if (previousState != m_CurrentState)
		{
			OnStateChanged(previousState);
		}
	}

	/// <summary>
	/// DIPPING moves the tool to the dip anchor and disables the canvases so painting stops;
	/// REVEALING enables them. NONE does nothing.
	/// </summary>
	protected virtual void OnStateChanged(eDipAndRevealState previousState)
	{
		switch (m_CurrentState)
		{
			case eDipAndRevealState.DIPPING:
			{
				if (null != m_DipAndRevealTool && null != CustomSceneSetup)
				{
					m_DipAndRevealTool.SetInitialAnchorValues(CustomSceneSetup.m_ToolDipAnchor);
				}
				
				UpdateToolFunction(DipAndRevealTool.eFunction.DIPPING);
				UpdateCanvases(false);
			}
			break;
				
			case eDipAndRevealState.REVEALING:
			{
				UpdateToolFunction(DipAndRevealTool.eFunction.REVEALING);
				UpdateCanvases(true);
			}
			break;
		}
	}
	
	//override to change behaviour of appliances
	protected override void InitAppliance(ApplianceTool appliance)
	{
		// Rotation parameters for iTween. They are filled only when the custom scene setup exists;
		// otherwise RotateTo receives an empty table.
		Hashtable moveHashtable = new Hashtable();

		//	TOOL
		if (appliance is DipAndRevealTool)
		{
			m_DipAndRevealTool = appliance as DipAndRevealTool;
			// The spread layer starts hidden until OnDipping reveals it.
			m_DipAndRevealTool.HideDippingLayer();

			if (null != CustomSceneSetup)
			{
				//	place tool off screen
				m_DipAndRevealTool.transform.position = CustomSceneSetup.m_ToolOffscreenAnchor.position;

				Transform dipAnchor = CustomSceneSetup.m_ToolDipAnchor;
				
				// Target z rotation comes from the dip anchor, applied in local space at the
				// positioner's movement speed.
				moveHashtable.Add("z", CustomSceneSetup.m_ToolDipAnchor.localEulerAngles.z);
				moveHashtable.Add("islocal", true);
				moveHashtable.Add("speed", m_ItemPositionner.m_ItemMovementVelocity);
				moveHashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
				
				if (null != dipAnchor)
				{
					RegisterRecipeItem(appliance, dipAnchor.position, dipAnchor.localScale, false, true);
				}
			}
			
			m_ItemPositionner.DisplaySingleItem(appliance, null);
			
			//	rotation
			iTween.RotateTo(appliance.gameObject, moveHashtable);
		}
		
		// The base initialisation runs for every appliance, after the tool has been captured.
		base.InitAppliance(appliance);
	}

	//overriden because we do not want to move the tool on canvas touches
	protected override void PlaceTool()
	{
		// DO NOTHING
	}

	/// <summary>
	/// Re-enables dipping, which OnRevealingCompleted switched off. It then forces NONE so the
	/// transition to DIPPING runs OnStateChanged.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.DippingEnabled = true;
		}
		
		m_CurrentState = eDipAndRevealState.NONE;
		UpdateToNextState();
	}
	
	/// <summary>
	/// Order matters: the tool needs m_Bowl from OnStepViewLoaded and must be initialised and
	/// observed before the state enters DIPPING.
	/// </summary>
	protected override void OnStepStarted ()
	{
		base.OnStepStarted ();

		InitializeDipAndRevealTool(m_Bowl);
		RegisterToDipAndRevealTool(this);
		
		m_CurrentState = eDipAndRevealState.NONE;
		UpdateToNextState();
	}

	/// <summary>
	/// Example with threshold 0.8 and canvases at 0.9, 0.5 and 0.85: the count is 2, which
	/// completes only when CompleteOnAllCanvasFilled is false. With no canvases and the flag true,
	/// 0 equals 0 and it completes.
	/// </summary>
	protected override void CheckCompletion()
	{
		int counterCompleted = 0;
		foreach (RevealingCanvas canvas in m_Canvas)
		{
			if (canvas.Evaluation.Percentage >= m_CompletionThreshold)
			{
				counterCompleted ++;
			}
		}

		if (m_RecipeStep.CompleteOnAllCanvasFilled && counterCompleted == m_Canvas.Length)
		{
			OnRevealingCompleted();
		}
		else if (!m_RecipeStep.CompleteOnAllCanvasFilled && counterCompleted >= 1)
		{
			OnRevealingCompleted();
		}
	}
	
	protected override void OnRevealingCompleted ()
	{
		// Blocks the spread-depleted path in OnNotify. Turning dipping off stops the tool
		// forwarding touches to its dipping controller.
		m_IsRevealingCompleted = true;
		
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.DippingEnabled = false;
		}
		
		// In auto mode no next button appears; the step finishes through OnCanvasTouchEnded
		// instead.
		if (!m_RecipeStep.AutoCompleteAndFinish)
		{
			ShowNextButton();
		}
	}

	protected override void OnCanvasTouchEnded(RevealingCanvas canvas)
	{
		base.OnCanvasTouchEnded(canvas);

		// After revealing is complete, each touch end fills every canvas.
		if (m_RecipeStep.AutoCompleteAndFinish && m_IsRevealingCompleted)
		{
			foreach (RevealingCanvas itCanvas in m_Canvas)
			{
				itCanvas.Fill();
			}

			if (!m_IsGoingToNextStep)
			{
				m_IsGoingToNextStep = true;

				if (!m_FinishOnCanvasDoneRevealing)
				{
					OnStepFinish();
				}
			}
		}
	}
	
	/// <summary>
	/// Called on DIP_COMPLETED: shows a full spread layer and points the controller at the reveal
	/// anchor. It then tells a bowl that implements IDippingContainer that it was dipped.
	/// </summary>
	protected virtual void OnDipping()
	{
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.RevealDippingLayer(m_Bowl.GetAverageTint());
			
			if (null != CustomSceneSetup)
			{
				m_DipAndRevealTool.SetInitialAnchorValues(CustomSceneSetup.m_ToolRevealAnchor);
			}
		}
		
		if (null != m_Bowl && m_Bowl is IDippingContainer)
		{
			(m_Bowl as IDippingContainer).OnObjectDipped();
		}
	}
		
	protected override void OnStepChanged()
	{
		base.OnStepChanged();
		
		// Stops this view receiving notifications from the tool and its dipping controller.
		UnregisterFromDipAndRevealTool(this);
	}
	
	//	DIP AND REVEAL TOOL	///////////////////////////////////////////////////////////
	private void UpdateToolFunction(DipAndRevealTool.eFunction function)
	{	
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.UpdateToolFunction(function);
		}
	}

	private void UpdateCanvases(bool enabled)
	{
		SetCanvasEnabled(enabled);
	}

	private void InitializeDipAndRevealTool(Bowl bowl)
	{
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.Init(bowl);
		}
	}
	
	private void RegisterToDipAndRevealTool(IObserver observer)
	{
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.RegisterObserverToTool(observer);
		}
	}
	
	private void UnregisterFromDipAndRevealTool(IObserver observer)
	{
		if (null != m_DipAndRevealTool)
		{
			m_DipAndRevealTool.UnregisterObserverFromTool(observer);
		}
	}
}
