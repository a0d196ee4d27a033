/*
 * Runs the mixing step of a recipe by linking the current bowl's MixingToolController and the
 * chosen MixingTool to the step's prompts, checkmark and events. LoadStep finds the bowl and its
 * controller and subscribes to it. InitAppliance attaches and displays the tool and subscribes to
 * it. When the tool reports DISPLAYED, InitMixing hands it to the controller and moves it to the
 * bowl. From then on, controller events drive the prompt, the checkmark, the failure event and the
 * move to the next step. Closing waits for the controller to report the tool removed before the
 * base closing sequence runs.
 */
using UnityEngine;

public class MixingStepView<T> : RecipeStepView<T> where T : MixingRecipeStep
{
	public const string EVENT_MIXING_EVENT = "MIXING_EVENT";
	public const string EVENT_MIXING_FAIL = "MIXING_FAIL";

	public const string EVENT_MIXING_RATIO_CHANGED = "MIXING_RATIO_CHANGED_EVENT"; 
	/// <summary>
	/// Prompt keys that InitAppliance assigns to the step, chosen by the tool's type.
	/// </summary>
	public const string HAND_MIXER = "HAND_MIXING"; 
	public const string AUTO_MIXER = "AUTO_MIXING"; 

	#region Protected Members

	protected Bowl m_Bowl;

	protected MixingTool m_MixingTool;

	protected MixingToolController m_MixingToolController;	

	protected MixingSceneSetup CustomSceneSetup
	{
		get
		{
			return SceneSetup as MixingSceneSetup;
		}
	}

	/// <summary>
	/// Keeps the checkmark to one per mixing run, because MixingFinished can arrive more than once;
	/// only a Reset event clears it.
	/// </summary>
	protected bool m_HasShownCheckmark;

	#endregion

	#region Members

	public MixingToolController MixingToolController
	{
		get
		{
			return m_MixingToolController;
		}
	}

	#endregion
	
	/// <summary>
	/// Unsubscribes from the controller and from the tool so neither keeps notifying this view
	/// after it is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
	
		if(m_MixingToolController != null)
		{
			m_MixingToolController.UnregisterObserver(this);
			m_MixingToolController = null;
		}

		m_SceneSetups = null;

		if(m_MixingTool != null)
		{
			m_MixingTool.UnregisterObserver(this);
		}

		m_MixingTool = null;
	}

	#region RecipeStepView<T> implementation
	
	public override void LoadStep()
	{
		base.LoadStep();

		if(m_RecipeStep != null)
		{
			// The bowl is looked up by the key that the current step's RecipeStepBowl returns; if
			// the entry is not a Bowl, the cast gives null and no controller is looked up.
			m_Bowl = RecipeManager.Instance.BowlsInRecipe[(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty))] as Bowl;
			if(m_Bowl != null)
			{
				// The controller is a component on the bowl's own GameObject; without it, this
				// view gets no mixing events at all.
				m_MixingToolController =  m_Bowl.GetComponent<MixingToolController>();
				if(m_MixingToolController != null)
				{
					m_MixingToolController.RegisterObserver(this);
				}
			}
		}
	}
	
	public override void OnNotify( ISubject subject, object args )
	{
		base.OnNotify(subject, args);
		
		#region Cream Controller Events
		
		// Every controller mixing event is first rebroadcast as EVENT_MIXING_EVENT, whatever its
		// value, and only then handled case by case.
		if(subject is MixingToolController && args is MixingToolController.eMixingEvent)
		{
			SendEvent(EVENT_MIXING_EVENT, args);

			switch((MixingToolController.eMixingEvent)args)
			{
				case MixingToolController.eMixingEvent.Reset:
					ResetMixing();	
					// Clearing the flag after the reset lets the next MixingFinished show the
					// checkmark again.
					m_HasShownCheckmark = false;
					ResumePrompt();
					break;
					
				case MixingToolController.eMixingEvent.MixingStopped:
					ResumePrompt();
					break;
				
				case MixingToolController.eMixingEvent.MixingFinished:
					if( !m_HasShownCheckmark )
					{
						// When the controller has explosion-on-fail set, no checkmark is shown,
						// but the flag is still set so later finish events do nothing.
						if(!m_MixingToolController.m_ExplosionOnFail)
						{
							BakingCommonFunctions.Instance.ShowCheckmark( Vector3.zero );	
						}
					
						m_HasShownCheckmark = true;
					}
					break;
				
				case MixingToolController.eMixingEvent.MixingExplosion:
					// EVENT_MIXING_FAIL is sent only if the controller still reports that it is
					// exploding when this event arrives.
					if(MixingToolController.Exploding)
					{
						SendEvent(EVENT_MIXING_FAIL, null);
					}
					break;

				case MixingToolController.eMixingEvent.MixingToolRemoved:
					OnToolRemoved();
					break;
				
				case MixingToolController.eMixingEvent.MixingToolReadyToExit:
					OnNextStep();
					break;
				
				case MixingToolController.eMixingEvent.MixingToolReady:
					ResumePrompt();
					break;
					
				case MixingToolController.eMixingEvent.Mixing:
					// The prompt stays paused while the user is mixing, and the controller's
					// current ratio is forwarded with each move.
					PausePrompt();
					SendEvent(EVENT_MIXING_RATIO_CHANGED,(subject as MixingToolController).MixingRatio);
					break;
			}
		}
	
		#endregion
		
		#region Stand Mixer Tool Events
		
		else if(subject is MixingTool && args is RecipeItem.eItemState)
		{
			RecipeItem.eItemState itemArgs = (RecipeItem.eItemState)args;					
			
			// Mixing starts only after the tool has finished being displayed, so the controller
			// never moves a tool that is not yet shown.
			if(itemArgs == RecipeItem.eItemState.DISPLAYED)
			{
				InitMixing(m_MixingTool);
			}
		}	
		
		#endregion
	}
	
	protected override void OnPreviousStep()
	{
		base.OnPreviousStep();

		ResetMixing();
	}
	
	protected override void InitAppliance(ApplianceTool applianceTool)
	{
		if(applianceTool != null)
		{
			if(m_MixingTool != null)
			{
				// Only one tool is kept: a previous tool is destroyed before the new one takes its
				// place.
				Destroy(m_MixingTool.gameObject);
			}
			
			m_MixingTool = (MixingTool)applianceTool;
			m_MixingTool.transform.parent = this.transform;
			
			if(CustomSceneSetup != null)
			{
				Transform startAnchor = CustomSceneSetup.m_MixToolStartAnchor;
				if(startAnchor != null)
				{
					// The tool gets a start position only if the scene setup is a MixingSceneSetup
					// and has a start anchor.
					RegisterRecipeItem(m_MixingTool, startAnchor.position, startAnchor.localScale, false, true);
				}
			}
						
			m_MixingTool.RegisterObserver(this);
			
			// The tool is hidden and then handed to the item positioner; its later DISPLAYED state
			// reaches OnNotify and starts InitMixing.
			m_MixingTool.gameObject.SetActive(false);
			m_ItemPositionner.DisplaySingleItem(m_MixingTool);
			
			// AutomaticMixingTool is tested first so it gets AUTO_MIXER; any other tool falls
			// through to HAND_MIXER.
			if(m_MixingTool is AutomaticMixingTool)
			{
				m_RecipeStep.CurrentPromptKey = AUTO_MIXER;
			}
			else
			if(m_MixingTool is MixingTool)
			{
				m_RecipeStep.CurrentPromptKey = HAND_MIXER;
			}
				
			InitializeApplianceToolSelectionButton(applianceTool);
		}

		base.InitAppliance(applianceTool);
	}
	
	protected override void ReplaceAppliance(ApplianceTool applianceTool)
	{
		base.ReplaceAppliance(applianceTool);
		// The base replacement runs first; InitAppliance then destroys the previous tool and sets
		// up the new one.
		InitAppliance(applianceTool);
	}
	
	protected override void StartOpeningSequence()
	{
		if(CustomSceneSetup != null)
		{
			Transform bowlAnchor = CustomSceneSetup.m_BowlAnchor;
			if(bowlAnchor != null)
			{
				// The last argument, taken from the scene setup, decides whether the bowl moves
				// into the scene or is simply placed there.
				RegisterRecipeItem(m_Bowl, bowlAnchor.position, bowlAnchor.localScale, true, CustomSceneSetup.m_MoveBowlIntoScene);
			}
		}


		base.StartOpeningSequence();
	}
	
	protected override void StartClosingSequence()
	{
		// The base closing sequence is not called here. It is deferred to OnToolRemoved, which
		// runs once the controller reports the tool out of the bowl.
		m_MixingToolController.RemoveToolFromBowl();
	}
	
	#endregion
	
	#region Utilities
	
	protected virtual void OnToolRemoved()
	{
		base.StartClosingSequence();

		// If the base closing sequence has already left the view CLOSED, the tool is unloaded at
		// once; otherwise a ScalableMixture in the bowl only slows its mixing to a stop.
		if(State == eStateId.CLOSED)
		{
			UnloadMixingTool();	
		}
		else
		if(m_Bowl != null)
		{
			ScalableMixture scalableMixture = m_Bowl.BowlContentController.CurrentBowlContent as ScalableMixture;
			if(scalableMixture != null)
			{
				scalableMixture.StopMixingSlowly();
			}
		}
	}

	protected override void OnDisplayCompleted()
	{
		base.OnDisplayCompleted();

		// The content is taken to be a ScalableMixture here; its egg layer is turned on when the
		// special ingredients contain an "Egg" key.
		ScalableMixture scalableMixture = m_Bowl.BowlContentController.CurrentBowlContent as ScalableMixture;
		scalableMixture.EggLayerEnabled = m_Bowl.BowlContentController.SpecialIngredients.ContainsKey("Egg");
		scalableMixture.ContainsMeltingIngredientUnmelt = m_Bowl.BowlContentController.ContainsMeltingIngredientUnmelt();
	}

	protected override void OnHideCompleted()
	{
		base.OnHideCompleted();
		UnloadMixingTool();	
	}
	
	protected virtual void ResetMixing()
	{
		// Both checks must pass, a bowl and some content in it, before the mixture is reset.
		if(m_Bowl != null)
		if(m_Bowl.BowlContentController.CurrentBowlContent != null)
		{
			ScalableMixture scalableMixture = m_Bowl.BowlContentController.CurrentBowlContent as ScalableMixture;
			
			scalableMixture.Reset();
			// The egg layer is set again from the bowl's ingredients after the reset.
			scalableMixture.EggLayerEnabled = m_Bowl.BowlContentController.SpecialIngredients.ContainsKey("Egg");
		}
	}
	
	protected virtual void InitMixing(MixingTool mixingTool)
	{
		if(m_MixingToolController != null)
		{
			m_MixingToolController.Init(mixingTool);

			if(CustomSceneSetup != null)
			{
				m_MixingToolController.MoveToolToBowl(CustomSceneSetup);
			}
		}
	}
	
	protected virtual void UnloadMixingTool()
	{
		m_MixingToolController.UnloadMixingTool();

		if(CustomSceneSetup != null)
		{
			Transform fadeAnchor = CustomSceneSetup.m_MixToolFadeAnchor;
			if(fadeAnchor != null)
			{
				// The fade anchor is put back under this view once the controller has unloaded the
				// tool.
				fadeAnchor.transform.parent = this.transform;
			}
		}
	}
	
	protected virtual void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// Touches are cancelled on pause so that no drag is left half-finished when the app
			// resumes.
			TouchManager.Instance.CancelAllTouches();
		}
	}
	#endregion
}
