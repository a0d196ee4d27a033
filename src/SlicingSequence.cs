/*
 * Drives a cutting tool through an ordered list of slice sections, one at a time. SetTool tweens
 * the tool with iTween to the current section's start tip. The move's completion callback parents
 * the tool to that tip, enables and initialises the section, and starts slicing toward its end
 * tip. When a section notifies this object, the index advances and the finished section is
 * disabled; then either the tool is moved on to the next section or observers receive
 * SEQUENCE_FINISHED. m_CurrentIndex is the shared cursor for all of this, and Reset returns it to
 * 0 with only the first section enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlicingSequence : SubjectObserver
{
	/// <summary>
	/// Length in seconds of both the move tween and the rotate tween.
	/// </summary>
	protected const float APPEND_KNIFE_TO_SLICER_DURATION = 0.2f;
	/// <summary>
	/// The tool jumps to this Z before tweening; the tween target then decides the final depth.
	/// </summary>
	private const float KNIFE_TWEEN_Z_DEPTH = -20f;

	public List<SliceSection> m_SliceSections = new List<SliceSection>();
	public float m_HorizontalAngle = 270f;
	public float m_VerticalAngle = 180f;
	public Vector3 m_PositionOffset = Vector3.zero;
	
	/// <summary>
	/// Index of the active section; it equals the section count once the sequence is done, and
	/// CurrentSliceSection then indexes past the end.
	/// </summary>
	protected int m_CurrentIndex = 0;
	protected CuttingTool m_CuttingTool;
	protected Transform m_CurrentTip;
	
// PROPERTIES ///////////////////////////////////////////////////////////////////

	public SliceSection CurrentSliceSection
	{
		get { return m_SliceSections[m_CurrentIndex] as SliceSection; }
	}
	public SliceSection PreviousSliceSection
	{
		// At index 0 this returns the first section itself, not a separate previous one.
		get { return m_SliceSections[(m_CurrentIndex > 0) ? m_CurrentIndex - 1 : 0] as SliceSection; }
	}
	public bool IsSequenceDone
	{
		// An empty section list counts as done straight away.
		get { return (m_CurrentIndex >= m_SliceSections.Count); }
	}

// MONOBEHAVIOUR METHODS ////////////////////////////////////////////////////////

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		if(m_SliceSections != null)
		{
			m_SliceSections.Clear();
			m_SliceSections = null;
		}

		m_CuttingTool = null;
		m_CurrentTip = null;
	}
	
// OTHER METHODS ////////////////////////////////////////////////////////////////
	
	public virtual void Reset()
	{
		for (int i = 0; i < m_SliceSections.Count; i++) 
		{
			// Only the first section starts enabled; each later one is enabled only when the tool
			// reaches it.
			m_SliceSections[i].IsEnabled = (i == 0) ? true : false;
			m_SliceSections[i].Reset();
		}
		m_CurrentIndex = 0;
		m_CurrentTip = null;
		m_CuttingTool = null;
	}
	
	public void Disable()
	{
		for (int i = 0; i < m_SliceSections.Count; i++) 
		{
			m_SliceSections[i].IsEnabled = false;
		}
	}

	public virtual void SetTool(CuttingTool cuttingTool)
	{
		m_CuttingTool = cuttingTool;
		
		AppendToolToSliceSection();
	}

	protected virtual void AppendToolToSliceSection()
	{
		// Uses the current section with no offset, and names OnAppendToolToSliceSectionCompleted
		// as the completion method.
		AppendToolToSliceSection(CurrentSliceSection, Vector3.zero, "OnAppendToolToSliceSectionCompleted");
	}
	protected virtual void AppendToolToSliceSection(SliceSection sliceSection, 
	                                                Vector3 positionOffset, 
	                                                string completedCallback, 
	                                                string updatedCallback = null, 
	                                                bool repositionAtTheEnd = true)
	{		
		if (m_CuttingTool != null)
		{
			m_CurrentTip = sliceSection.m_StartTip; 
			// X and Y come from the start tip, but Z comes from the current section's depth
			// transform, whichever section was passed in.
			Vector3 toPosition = new Vector3 ( m_CurrentTip.position.x, m_CurrentTip.position.y, CurrentSliceSection.m_DepthTransform.position.z) + positionOffset;
			if(repositionAtTheEnd)
			{
				toPosition = new Vector3 ( m_CurrentTip.position.x, m_CurrentTip.position.y, m_CuttingTool.transform.position.z) + positionOffset;
			}
			
			m_CuttingTool.transform.position = new Vector3 (m_CuttingTool.transform.position.x, m_CuttingTool.transform.position.y, KNIFE_TWEEN_Z_DEPTH);
			// Angles are around Z, picked by the section's orientation; the defaults are 270
			// degrees for horizontal and 180 for vertical.
			Vector3 toRotation = (sliceSection.IsHorizontal) ? new Vector3 (0f, 0f, m_HorizontalAngle) : new Vector3 (0f, 0f, m_VerticalAngle);			
			
			Hashtable knifeParams = new Hashtable ();
			knifeParams.Add ("position", toPosition);
			knifeParams.Add ("easetype", iTween.EaseType.easeInOutQuad);
			knifeParams.Add ("time", APPEND_KNIFE_TO_SLICER_DURATION);
			// iTween calls the method with this name on this object when the move ends and passes
			// the tool's GameObject, so the method must accept a GameObject.
			knifeParams.Add ("oncomplete", completedCallback);
			knifeParams.Add ("oncompleteparams", m_CuttingTool.gameObject);
			knifeParams.Add ("oncompletetarget", gameObject);
			if (!string.IsNullOrEmpty (updatedCallback)) 
			{
				knifeParams.Add ("onupdate", updatedCallback);
				knifeParams.Add ("onupdateparams", m_CuttingTool.gameObject);
				knifeParams.Add ("onupdatetarget", gameObject);
			}
			iTween.MoveTo (m_CuttingTool.gameObject, knifeParams);
			
			// The same table is emptied and reused, so the rotate tween gets only rotation, ease
			// and time.
			knifeParams.Clear ();
			knifeParams.Add ("rotation", toRotation);
			knifeParams.Add ("easetype", iTween.EaseType.easeInOutQuad);
			knifeParams.Add ("time", APPEND_KNIFE_TO_SLICER_DURATION);
			iTween.RotateTo (m_CuttingTool.gameObject, knifeParams);		
		}
	}
	
	protected virtual void OnAppendToolToSliceSectionCompleted(GameObject toolObj)
	{			
		// Once the move ends, Z snaps to the start tip's depth, and parenting then makes the tool
		// follow that tip.
		m_CuttingTool.transform.position = new Vector3 (m_CuttingTool.transform.position.x, m_CuttingTool.transform.position.y, CurrentSliceSection.m_StartTip.position.z);
		m_CuttingTool.transform.parent = m_CurrentTip;
		
		m_SliceSections[m_CurrentIndex].IsEnabled = true;
		m_SliceSections[m_CurrentIndex].Init(m_CuttingTool);
		// Slicing aims at the end tip's world position as it is at this moment.
		m_CuttingTool.StartSlicing(m_SliceSections[m_CurrentIndex].m_EndTip.position);
		
		OnSlicingSectionStarted();
	}
	
	protected virtual void OnSliceSectionCompleted(SliceSection sliceSection)
	{
		// Notifications that arrive after the last section has completed are ignored.
		if (m_CurrentIndex >= m_SliceSections.Count)
		{
			return;
		}
		
		m_SliceSections[m_CurrentIndex].IsEnabled = false;
		// Example: with 3 sections and the index at 2, this gives 3, so SEQUENCE_FINISHED is sent
		// instead of moving the tool on.
		m_CurrentIndex ++;
		
		if(m_CurrentIndex < m_SliceSections.Count)
		{
			OnSlicingSectionFinished();
		}
		else
		{
			OnSlicingSequenceDone();
		}
	}

	protected virtual void OnSlicingSectionStarted()
	{
		NotifyObservers(eSlicingEvent.SECTION_STARTED);
	}
	protected virtual void OnSlicingSectionFinished()
	{
		NotifyObservers(eSlicingEvent.SECTION_FINISHED);

		// Observers hear SECTION_FINISHED before the tool starts tweening to the new current
		// section.
		AppendToolToSliceSection();
	}
	protected virtual void OnSlicingSequenceDone()
	{
		NotifyObservers(eSlicingEvent.SEQUENCE_FINISHED);
	}

	public override void OnNotify(ISubject subject, System.Object args)
	{
		base.OnNotify(subject, args);
		
		// Any notification from a SliceSection advances the sequence, whatever its args.
		SliceSection sliceSection = subject as SliceSection;
		if(sliceSection != null)
		{
			OnSliceSectionCompleted(sliceSection);
		}
	}

	public enum eSlicingEvent
	{
		SEQUENCE_FINISHED,
		SECTION_FINISHED,
		SECTION_STARTED
	}
}
