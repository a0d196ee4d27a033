/*
 * A recipe step view for slicing. It places the dessert item and keeps the cutting tool supplied
 * as the appliance. Once display completes, it finds the SlicingSequence under the dessert and
 * hands it the tool when the step starts. It finishes the step when the sequence reports
 * SEQUENCE_FINISHED. Swapping tools destroys the old one, puts the new one where the old one was,
 * sends it to the sequence again and resets the dessert item.
 */
using UnityEngine;

/// <summary>
/// Non-generic form that fixes the step type to SlicingRecipeStep.
/// </summary>
public class SlicingStepView : SlicingStepView<SlicingRecipeStep> { }
public class SlicingStepView<T> : RecipeStepView<T> where T : SlicingRecipeStep
{
	public Transform m_DessertAnchor;

	// PROTECTED MEMBER VARIABLES ///////////////////////////////////////////////

	protected SlicingSequence m_SlicingSequence;
	protected CuttingTool m_CuttingTool;
	protected RecipeItem m_Sliceable;

// PROPERTIES ///////////////////////////////////////////////////////////////////
	
	protected SlicingSceneSetup CustomSceneSetup
	{
		// Null when the scene setup is some other type; LoadStep dereferences it without a check.
		get { return (this.SceneSetup as SlicingSceneSetup); }
	}

// MONOBEHAVIOUR METHODS ////////////////////////////////////////////////////////
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(m_SlicingSequence != null)
		{
			// Observers are removed so that neither subject keeps notifying a destroyed view.
			m_SlicingSequence.UnregisterObserver(this);
			m_SlicingSequence = null;
		}
		if(m_CuttingTool != null)
		{
			m_CuttingTool.UnregisterObserver(this);
			m_CuttingTool = null;
		}
		
		m_Sliceable = null;
	}

// BASE CLASS METHODS ///////////////////////////////////////////////////////////

	public	override void	LoadStep()
	{
		base.LoadStep();
		
		m_Sliceable = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RecipeStepDessert());
		if(m_Sliceable != null)
		{
			// The dessert is placed at the scene setup's anchor, using the anchor's position and
			// scale.
			RegisterRecipeItem(m_Sliceable, 
			                   CustomSceneSetup.DessertAnchor.position, 
			                   CustomSceneSetup.DessertAnchor.localScale, 
			                   true, 
			                   true);
		}

		ShowApplianceSelectionButton();
	}

	protected override void OnPreviousStep()
	{
		base.OnPreviousStep();
		
		if(m_Sliceable != null)
		{
		}
	}

	protected override void InitAppliance(ApplianceTool appliance)
	{
		if(appliance != null && appliance is CuttingTool)
		{
			m_CuttingTool = (appliance as CuttingTool);
			// Touch on the tool starts inactive; ReplaceAppliance later carries this touch state
			// over to a new tool.
			m_CuttingTool.m_TouchableObject.IsActive = false;
			m_CuttingTool.RegisterObserver(this);
			
			InitializeApplianceToolSelectionButton(appliance);
		}
		
		base.InitAppliance(appliance);
	}

	protected override void OnDisplayCompleted()
	{	
		if(m_Sliceable != null)
		{
			// The sequence is found only here; until then m_SlicingSequence is null, and
			// OnStepStarted skips SetTool.
			m_SlicingSequence = m_Sliceable.GetComponentInChildren<SlicingSequence>();
			if(m_SlicingSequence != null)
			{
				m_SlicingSequence.RegisterObserver(this);
			}
		}
		
		base.OnDisplayCompleted();
	}

	protected override void OnStepStarted()
	{
		base.OnStepStarted();
		
		if(m_SlicingSequence != null)
		{
			// Starts the tween of the tool to the first section; it is skipped if no sequence was
			// found.
			m_SlicingSequence.SetTool(m_CuttingTool);
		}
	}

	protected virtual void OnSequenceFinished()
	{
		// Sequence completion reaches the step's finish only through this method.
		OnStepFinish();
	}

	protected override void OnStepChanged()
	{		
		base.OnStepChanged();
		
		if(m_CuttingTool != null)
		{
			// Pulls the tool off the slice tip it was parented to, so that it stays under this
			// view.
			m_CuttingTool.transform.parent = transform;
		}
	}
	
	protected override void OnQuit()
	{
		if(m_CuttingTool != null)
		{
			m_CuttingTool.transform.parent = transform;
		}

		base.OnQuit();
	}

	protected override void ReplaceAppliance(ApplianceTool appliance)
	{
		base.ReplaceAppliance(appliance);	
	
		// Defaults for when there was no previous tool: this view as parent, zero local position,
		// and touch inactive.
		Transform parentTransform = gameObject.transform;
		Vector3 localPosition = Vector3.zero;
		bool isEnabled = false;
		if(m_CuttingTool != null)
		{
			parentTransform = m_CuttingTool.transform.parent;
			localPosition = m_CuttingTool.transform.localPosition;
			isEnabled = m_CuttingTool.m_TouchableObject.IsActive;
			// The old tool is destroyed only after its parent, local position and touch state have
			// been copied.
			GameObject.Destroy(m_CuttingTool.gameObject);
		}
		
		if(appliance != null && appliance is CuttingTool)
		{			
			m_CuttingTool = (appliance as CuttingTool);
			
			m_CuttingTool.transform.parent = parentTransform;
			m_CuttingTool.transform.localPosition = localPosition;
			m_CuttingTool.m_TouchableObject.IsActive = isEnabled;
		}
			
		if(m_SlicingSequence != null)
		{
			// The tool is sent to the sequence again, so it tweens to the current section.
			m_SlicingSequence.SetTool(m_CuttingTool);
		}
		
		if(null != m_Sliceable)
		{
			// The dessert item is reset after the tool swap.
			m_Sliceable.Reset();
		}
	}
	
	protected virtual void OnToolTouchBegan()
	{
	}

	public override void OnNotify(ISubject subject, System.Object args)
	{
		base.OnNotify(subject, args);
		
		if(subject is SlicingSequence && args is SlicingSequence.eSlicingEvent)
		{
			// Only SEQUENCE_FINISHED is acted on; section events are ignored here.
			switch((SlicingSequence.eSlicingEvent)args)
			{
				case SlicingSequence.eSlicingEvent.SEQUENCE_FINISHED:
					OnSequenceFinished();
					break;
			}
		}
		else if(subject is CuttingTool && args is CuttingTool.eCuttingEvents)
		{
			switch((CuttingTool.eCuttingEvents)args)
			{
				// Touch-begin from the tool goes to an empty virtual hook for subclasses.
				case CuttingTool.eCuttingEvents.ToolTouchBegan:
					OnToolTouchBegan();
					break;
			}
		}
	}
}
