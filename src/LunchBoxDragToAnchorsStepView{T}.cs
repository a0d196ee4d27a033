/*
 * Extends the drag-to-anchors step for lunch boxes. The receiver lunch box is opened, its
 * to-anchor is shifted by a per-lunchbox offset, and a longer intro and a deeper z placement are
 * used. Each draggable item gets an InactivityObject hint that plays, along with a curve hint,
 * until a drag starts, and restarts when an item is dropped outside the zone. Once the last item
 * is placed, the lunch box and its items are tweened to the full-size transform and the latch
 * button is enabled; pressing it closes the lunch box and advances the step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// make LunchBox recipes derive from this step

public class LunchBoxDragToAnchorsStepView<T> : DragToAnchorsStepView<T> where T : LunchBoxDragToAnchorsRecipeStep
{
	// LUNCH BOX ANIMATIONS
	private const float LUNCH_BOX_INTRO_ANIMATION_DURATION = 1f;
	private const float LUNCH_BOX_OBJECT_PLACEMENT_DURATION = 0.5f;
	private const float LUNCH_BOX_PLACED_ITEM_Z_OFFSET = -2.0f;
	private const float LUNCH_BOX_HINT_INTERVAL = 3.0f;

	[SerializeField]
	private Transform m_FullSizedLunchBox;
	[SerializeField]
	private CurveHint m_CurveHint;
	
	private LunchboxManager m_LunchBoxManager;

	private List<Transform> m_OriginalDraggableParents = new List<Transform>();
	private List<InactivityObject> m_InactivityObjects = new List<InactivityObject>();
	/// <summary>
	/// Per-lunchbox adjustment added to the to-anchor, keyed by lunchbox name; for example,
	/// Lunchbox5 moves the drop target 34 units down in y.
	/// </summary>
	private Dictionary<string, Vector3> m_DraggableReceiverOffsets = new Dictionary<string, Vector3>()
	{
		{ "Lunchbox1", new Vector3(0, 20, 0) },
		{ "Lunchbox2", new Vector3(0, -18, 0) },
		{ "Lunchbox3", new Vector3(0, -10, 0) },
		{ "Lunchbox4", new Vector3(0, -10, 0) },
		{ "Lunchbox5", new Vector3(0, -34, 0) },
		{ "Lunchbox6", new Vector3(0, -18, 0) }
	};

	#region overrides and properties

	// can be overwritten for customizing initial animation time
	protected override float IntroAnimationDuration { get { return LUNCH_BOX_INTRO_ANIMATION_DURATION; } }
	// can be overwritten for customizing object movement duration
	protected override float ObjectPlacementDuration { get { return LUNCH_BOX_OBJECT_PLACEMENT_DURATION; } }
	// can be overwritten for customizing placed item z offset
	protected override float PlacedItemZOffset { get { return LUNCH_BOX_PLACED_ITEM_Z_OFFSET; } }
	

	public override void OnNotify(ISubject subject, object args)
	{
		// Base runs first, so a qualifying drop has already started its placement tween before the
		// hints are stopped.
		base.OnNotify(subject, args);

		if (subject is DraggableItem && args is DraggableItem.eState)
		{
			switch ((DraggableItem.eState)args)
			{
				// clicked on food stop showing hints
				case DraggableItem.eState.DRAG_START:
					StopInactivityHints();
					break;

				// placed an item and still has unplaced foods
				case DraggableItem.eState.DRAG_ENDED_INSIDE_ZONE:
					StopInactivityHints();
					break;

				// item returns to initial position
				case DraggableItem.eState.DRAG_ENDED_OUTSIDE_ZONE:
					// Dropping outside the zone sends the item back, so the hints restart to
					// prompt another try.
					StartInactivityHints();
					break;
			}
		}
	}


	protected override void StartOpeningSequence()
	{
		// Hints are added after the base sequence has filled m_DraggableItems, which
		// AddInactivityHints reads.
		base.StartOpeningSequence();
		
		AddInactivityHints();
		StartInactivityHints();
	}

	protected override void OnStepFinish()
	{
		base.OnStepFinish();

		RemoveInactivityHints();
	}


	protected override void AllDraggablesDragged()
	{
		// Replaces the base call to OnNextStep; the step instead advances when the latch is closed
		// through CloseLunchBox.
		if (m_DraggableItemComponents.Count <= 0)
		{
			AnimateLunchBoxToFullSize();
		}
	}

	protected override void SetReceivableAnchorOffsets()
	{
		base.SetReceivableAnchorOffsets();

		if (m_DraggableReceiver is LunchboxManager)
		{
			m_LunchBoxManager = m_DraggableReceiver as LunchboxManager;
			// Opens the lunch box with null callbacks before the intro tweens run.
			m_LunchBoxManager.OpenLunchbox(null, null);
		}
		// The shift is applied to the to-anchor transform itself, before the base class tweens the
		// receiver there; the lookup needs m_LunchBoxManager set and its name present in the
		// offset table.
		CustomSceneSetup.ToAnchor.position += m_DraggableReceiverOffsets[m_LunchBoxManager.ShapeLayer.LunchboxName];
	}
	#endregion overrides and properties

	#region Inactivity Hints

	private void StartInactivityHints()
	{
		foreach (InactivityObject item in m_InactivityObjects)
		{
			item.StartInactivityAnimation();
		}

		m_CurveHint.StartAnimation();
	}

	private void StopInactivityHints()
	{
		foreach (InactivityObject item in m_InactivityObjects)
		{
			item.StopAnimation();
		}

		m_CurveHint.StopAnimation();
	}


	private void AddInactivityHints()
	{
		InactivityObject inactivityObject = null;

		foreach (RecipeItem item in m_DraggableItems)
		{
			// One InactivityObject component per draggable item, collected so the hints can be
			// started, stopped and destroyed together.
			inactivityObject = item.gameObject.AddComponent<InactivityObject>();
			m_InactivityObjects.Add(inactivityObject);
		}
	}

	private void RemoveInactivityHints()
	{
		foreach (InactivityObject inactivityObject in m_InactivityObjects)
		{
			Destroy(inactivityObject);
		}
	}	
	#endregion Inactivity Hints

	
	#region Animation

	private void AnimateLunchBoxToFullSize()
	{
		// Step One: parent meal items to Lunchbox + save original parent (in case the user needs to go back)
		for (int i = 0; i < m_DraggableItems.Count; i++)
		{
			// Original parents are stored in the same order as m_DraggableItems, so
			// AnimationComplete can restore them by index.
			m_OriginalDraggableParents.Add(m_DraggableItems[i].transform.parent);
			// Parenting to the lunch box makes the items follow its scale and move tweens.
			m_DraggableItems[i].transform.parent = m_LunchBoxManager.transform;
		}

		// Step Two: animate lunchbox size + final position
		Hashtable animArgs = new Hashtable();
		animArgs.Add("scale", m_FullSizedLunchBox.localScale);
		animArgs.Add("time", ObjectPlacementDuration);
		iTween.ScaleTo(m_LunchBoxManager.gameObject, animArgs);

		animArgs = new Hashtable();
		// Target x and y come from the full-size transform, z stays at the lunch box's current
		// depth, and a per-lunchbox centre offset from GameConstants is added.
		animArgs.Add("position", new Vector3(m_FullSizedLunchBox.position.x, m_FullSizedLunchBox.position.y, m_LunchBoxManager.transform.position.z) + GameConstants.m_LunchBoxCenterOffsets[m_LunchBoxManager.ShapeLayer.LunchboxName]);
		animArgs.Add("time", ObjectPlacementDuration);
		animArgs.Add("oncompletetarget", this.gameObject);
		// Only the move tween reports completion; the scale tween uses the same duration and has
		// no callback.
		animArgs.Add("oncomplete", "AnimationComplete");
		iTween.MoveTo(m_LunchBoxManager.gameObject, animArgs);
	}

	private void AnimationComplete()
	{
		// close lunch box
		m_LunchBoxManager.ShapeLayer.LunchboxShape.LatchHint.StartAnimation();
		// Pressing the latch button runs CloseLunchBox.
		m_LunchBoxManager.EnableLatchButton( true, CloseLunchBox ); 

		// Step Three: return meal items to previous parent
		for (int i = 0; i < m_DraggableItems.Count; i++)
		{
			m_DraggableItems[i].transform.parent = m_OriginalDraggableParents[i];
		}
	}

	private void CloseLunchBox()
	{
		m_LunchBoxManager.ShapeLayer.LunchboxShape.LatchHint.StopAnimation();
		// OnNextStep is passed as the callback, so the step advances only when CloseLunchbox
		// invokes it.
		m_LunchBoxManager.CloseLunchbox(OnNextStep, null);
	}

	#endregion Animation
}
