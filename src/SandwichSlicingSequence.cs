/*
 * Moves a knife through a sandwich one section at a time with chained iTween animations. SetTool
 * stores the tool and moves and rotates it to the current section's insertion anchor. That move's
 * callback inserts the knife toward the section's start tip and then hands over to the base class
 * through OnAppendToolToSliceSectionCompleted. When the base reports that a section is finished,
 * the knife is lifted, and then the sequence either ends or refreshes the overlay and repeats for
 * the next section. iTween finds the callbacks by method name on this gameObject, so renaming them
 * breaks the chain.
 */
using UnityEngine;
using System.Collections;

public class SandwichSlicingSequence : SlicingSequence
{
	#region Public members
	
	public SandwichSlicingSequence()
	{
	}
	
	public override void SetTool(CuttingTool cuttingTool)
	{
		m_CuttingTool = cuttingTool;
		MoveCuttingToolToInsertionAnchor();
	}
	
	#endregion
	
	#region Protected methods
	
	// When the knife exits the current section, proceed to the next one
	protected override void OnSlicingSectionFinished()
	{
		NotifyObservers(eSlicingEvent.SECTION_FINISHED);
		MoveKnifeOutOfSandwich();
	}

	#endregion
	
	#region Private members
	/// <summary>
	/// Z rotation the knife is turned to while moving to the insertion anchor.
	/// </summary>
	private const float CUSTOM_KNIFE_ANGLE = 125;

	// Insertion constants and function
	private const float HORIZONTAL_KNIFE_INSERTION_OFFSET = 50;
	/// <summary>
	/// Speed, not duration, shared by the insertion move and the lift.
	/// </summary>
	private const float KNIFE_INSERTION_VELOCITY = 550;
	private const float VERTICAL_KNIFE_INSERTION_OFFSET = 50;
	
	// Insert the knife into the sandwich
	private void InsertKnifeInSandwich()
	{
		if(m_CuttingTool == null)
		{
			return;
		}
		
		// Moves the knife toward the current section's start tip, then passes the knife object to
		// the completion callback.
		Vector3 destination = CurrentSliceSection.m_StartTip.transform.position;
		
		Hashtable handleMovementAnimationHash = new Hashtable();
		handleMovementAnimationHash.Add("position", destination);
		handleMovementAnimationHash.Add("easetype", iTween.EaseType.easeInOutQuad);
		handleMovementAnimationHash.Add("speed", KNIFE_INSERTION_VELOCITY);
		handleMovementAnimationHash.Add("oncomplete", "OnInsertKnifeInSandwichCompleted");
		handleMovementAnimationHash.Add("oncompleteparams", m_CuttingTool.gameObject);
		handleMovementAnimationHash.Add("oncompletetarget", this.gameObject);
		
		iTween.MoveTo(m_CuttingTool.gameObject, handleMovementAnimationHash);
	}
	
	private void MoveCuttingToolToInsertionAnchor()
	{
		// For every section after the first, the tool's z is snapped to that section's depth
		// before it moves.
		if(m_CurrentIndex > 0)
		{
			Vector3 position = m_CuttingTool.transform.position;
			position.z = CurrentSliceSection.m_DepthTransform.position.z;
			m_CuttingTool.transform.position = position;
		}
		
		if(m_CuttingTool == null)
		{
			return;
		}

		// Sections that are not SandwichSliceSection get no move, so the callback chain stops
		// there.
		SandwichSliceSection currentSection = CurrentSliceSection as SandwichSliceSection;

		if(currentSection != null)
		{		
			Hashtable translationAnimationHash = new Hashtable();
			translationAnimationHash.Add("position", currentSection.m_InsertionAnchor.position);
			translationAnimationHash.Add("easetype", iTween.EaseType.easeInOutQuad);
			translationAnimationHash.Add("time", APPEND_KNIFE_TO_SLICER_DURATION);
			translationAnimationHash.Add("oncomplete", "OnMovedToInsertionAnchor");
			translationAnimationHash.Add("oncompleteparams", m_CuttingTool.gameObject);
			translationAnimationHash.Add("oncompletetarget", this.gameObject);
			
			iTween.MoveTo(m_CuttingTool.gameObject, translationAnimationHash);	
			
			// The table is cleared before it is reused, so the rotation tween carries no position
			// or callback; only the move tween calls back.
			translationAnimationHash.Clear();
			translationAnimationHash.Add("rotation", Vector3.forward * CUSTOM_KNIFE_ANGLE);
			translationAnimationHash.Add("easetype", iTween.EaseType.easeInOutQuad);
			translationAnimationHash.Add("time", APPEND_KNIFE_TO_SLICER_DURATION);
			
			iTween.RotateTo(m_CuttingTool.gameObject, translationAnimationHash);	
		}
	}

	// Move the knife back out of the sandwich
	private void MoveKnifeOutOfSandwich()
	{
		if(m_CuttingTool == null)
		{
			return;
		}

		// The lift is applied to world y from the knife's current position, whatever the
		// orientation of PreviousSliceSection.
		float offset = PreviousSliceSection.IsHorizontal ? HORIZONTAL_KNIFE_INSERTION_OFFSET : VERTICAL_KNIFE_INSERTION_OFFSET;
		Vector3 destination = m_CuttingTool.transform.position;
		destination.y += offset;

		Hashtable animationHash = new Hashtable();
		animationHash.Add("position", destination);
		animationHash.Add("easetype", iTween.EaseType.linear);
		animationHash.Add("speed", KNIFE_INSERTION_VELOCITY);
		animationHash.Add("space", Space.World);
		animationHash.Add("oncomplete", "OnMoveKnifeOutOfSandwichCompleted");
		animationHash.Add("oncompletetarget", this.gameObject);
	
		iTween.MoveTo(m_CuttingTool.gameObject, animationHash);
	}
	
	private void OnInsertKnifeInSandwichCompleted(GameObject knifeObject)
	{
		OnAppendToolToSliceSectionCompleted(knifeObject);
	}
	
	private void OnMoveKnifeOutOfSandwichCompleted()
	{
		// When IsSequenceDone is not set, the overlay is refreshed before the knife moves to the
		// next insertion anchor.
		if(IsSequenceDone)
		{
			OnSlicingSequenceDone();
		}
		else
		{
			UpdateSliceSectionOverlay();
			MoveCuttingToolToInsertionAnchor();
		}
	}
	
	private void OnMovedToInsertionAnchor(GameObject toolObj)
	{
		InsertKnifeInSandwich();
	}
	
	private void UpdateSliceSectionOverlay()
	{
		SandwichSliceSection currentSection = CurrentSliceSection as SandwichSliceSection;

		if(currentSection != null)
		{
			currentSection.ChangeOverlay();
		}
	}

	#endregion
}
