/*
 * Runs a recipe step in which the player drags items onto a receiving zone. The opening sequence
 * looks up the receiver and the draggable items by tag, gives each item a DraggableItem and a
 * BoxCollider, and tweens the items to the from-anchors and the receiver to the to-anchor.
 * Dragging is switched on only after every intro tween has reported back. Drag notifications from
 * the DraggableItem components arrive in OnNotify, which tweens the item onto its zone and strips
 * its drag component. One counter, m_AnimationsPlaying, is shared by the intro and placement
 * tweens, and the step ends through AllDraggablesDragged once no drag components remain and no
 * tweens are running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragToAnchorsStepView<T> : RecipeStepView<T> where T : DragToAnchorsRecipeStep
{
	// TAGS 
	private const string DRAGGABLE_OBJECT_COMPONENT_TAG = "DraggableObject";
	private const string RECEIVER_OBJECT_COMPONENT_TAG = "ReceiverObject";

	// ANIMATION VALUES
	private const float INTRO_ANIMATION_DURATION = 0.5f;
	private const float OBJECT_PLACEMENT_DURATION = 0.5f;
	/// <summary>
	/// Added to the zone's z when an item is placed, so with the default a zone at (10, 5, 0) puts
	/// the item at (10, 5, -0.5).
	/// </summary>
	private const float PLACED_ITEM_Z_OFFSET = -0.5f;

	// DEFAULT VALUES
	private readonly Vector3 DEFAULT_COLLIDER_SIZE = new Vector3(250, 250, 1);

	// COMPONENTS ON SCENE
	protected List<DraggableItem> m_DraggableItemComponents = new List<DraggableItem>();

	protected RecipeItem m_DraggableReceiver;
	protected List<RecipeItem> m_DraggableItems = new List<RecipeItem>();

	/// <summary>
	/// When false, each zone an item lands in is withdrawn from the remaining draggables, so one
	/// zone takes one item; when true, zones stay shared.
	/// </summary>
	[SerializeField]
	private bool m_OneReceiverObject = true;
	/// <summary>
	/// Chooses which drag state completes a placement: true waits for release inside a zone, false
	/// completes as soon as the item moves inside one.
	/// </summary>
	[SerializeField]
	private bool m_RequireFingerReleaseToCompleteDrag = false;
	/// <summary>
	/// Count of pending iTween completion callbacks, raised before tweens start and lowered in
	/// IntroAnimationEnded or ObjectAnimationEnded; reaching zero or below gates enabling dragging
	/// and finishing the step.
	/// </summary>
	private int m_AnimationsPlaying;

	/// <summary>
	/// Null if SceneSetup is not a DragToAnchorsSceneSetup, since it uses an as-cast.
	/// </summary>
	protected DragToAnchorsSceneSetup CustomSceneSetup { get { return (SceneSetup as DragToAnchorsSceneSetup); } }

	// can be overwritten for customizing initial animation time
	protected virtual float IntroAnimationDuration { get { return INTRO_ANIMATION_DURATION; } }
	// can be overwritten for customizing object movement duration
	protected virtual float ObjectPlacementDuration { get { return OBJECT_PLACEMENT_DURATION; } }
	// can be overwritten for customizing placed item z offset
	protected virtual float PlacedItemZOffset { get { return PLACED_ITEM_Z_OFFSET; } }


	#region RecipeStepView Overrides

	public override void OnNotify(ISubject subject, System.Object args)
	{
		// Base handling runs first; only DraggableItem senders reporting an eState are handled
		// here, and other notifications pass through untouched.
		base.OnNotify(subject, args);

		if (subject is DraggableItem && args is DraggableItem.eState)
		{
			switch ((DraggableItem.eState)args)
			{
				// for Sandwich recipe release triggers animation
				case DraggableItem.eState.DRAG_ENDED_INSIDE_ZONE:
					if (m_RequireFingerReleaseToCompleteDrag)
					{
						DraggableItem draggableObject = (DraggableItem)subject;
						MoveComplete(draggableObject);
					}
					break;

				// for lunch box recipe moving item triggers animation
				case DraggableItem.eState.DRAG_MOVED_INSIDE_ZONE:
					if (!m_RequireFingerReleaseToCompleteDrag)
					{
						DraggableItem draggableObject = (DraggableItem)subject;
						MoveComplete(draggableObject);
					}
					break;
			}
		}
	}

	protected override void StartOpeningSequence()
	{
		// One receiver is looked up by tag, but any number of draggables; both come from the
		// recipe step that RecipeManager reports as current.
		m_DraggableReceiver = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(RECEIVER_OBJECT_COMPONENT_TAG));
		m_DraggableItems = RecipeManager.Instance.GetRecipeItems(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentsIDByTag(DRAGGABLE_OBJECT_COMPONENT_TAG));

		// activate in case items are inactive in scene
		m_DraggableReceiver.gameObject.SetActive(true);
		foreach (RecipeItem item in m_DraggableItems)
			item.gameObject.SetActive(true);

		// Order matters: the anchor offset hook runs before the intro tweens read ToAnchor, and
		// drag components exist, with dragging off, before the tweens whose callbacks switch
		// dragging on.
		SetReceivableAnchorOffsets();
		AddDraggableComponents();
		PlaceObjectsAtAnchors();
	}

	protected override void OnStepFinish()
	{
		base.OnStepFinish();

		// Drag components and the BoxColliders added at setup are removed when the step finishes.
		RemoveDraggableComponents();
	}
	#endregion RecipeStepView Overrides

	/// <summary>
	/// Called from ObjectAnimationEnded once the last drag component is gone and all tweens have
	/// finished; by default it advances to the next step, and subclasses can replace that.
	/// </summary>
	protected virtual void AllDraggablesDragged()
	{
		OnNextStep();
	}

	/// <summary>
	/// Hook run before the intro tweens so subclasses can move the to-anchor; empty here.
	/// </summary>
	protected virtual void SetReceivableAnchorOffsets()
	{

	}


	#region Zone UI

	private void MoveComplete(DraggableItem currentDraggable)
	{
		// Null means the item is not inside any target zone, in which case nothing happens and the
		// item keeps its drag component.
		BoxCollider2D currentZone = currentDraggable.GetInsideZoneCollider();

		if (currentZone != null)
		{
			if (!m_OneReceiverObject)
				RemoveUsedCollider(currentZone);

			// Removing the component stops further drags of this item and shrinks
			// m_DraggableItemComponents, whose emptiness marks the step as complete.
			RemoveDraggableComponent(currentDraggable);
			MoveDraggableToCollider(currentDraggable.gameObject, currentZone.transform);
		}
	}

	private void MoveDraggableToCollider(GameObject draggable, Transform collider)
	{
		// Counted before the tween starts so ObjectAnimationEnded can tell when every placement in
		// flight has finished.
		m_AnimationsPlaying++;

		Hashtable animArgs = new Hashtable();
		animArgs.Add("position", collider.position + new Vector3(0, 0, PlacedItemZOffset));
		animArgs.Add("time", ObjectPlacementDuration);
		animArgs.Add("oncompletetarget", this.gameObject);
		// iTween calls ObjectAnimationEnded on this view's GameObject when the move finishes.
		animArgs.Add("oncomplete", "ObjectAnimationEnded");
		iTween.MoveTo(draggable.gameObject, animArgs);
	}
	#endregion Zone UI


	#region Draggable Components

	private void RemoveUsedCollider(BoxCollider2D usedCollider)
	{
		foreach (DraggableItem item in m_DraggableItemComponents)
		{
			item.m_TargetZones.Remove(usedCollider);
		}
	}

	private void RemoveDraggableComponent(DraggableItem draggableToRemove)
	{
		// Only the DraggableItem component is destroyed here; the BoxCollider added in
		// AddDraggableComponents stays on the placed item.
		Destroy(draggableToRemove);
		m_DraggableItemComponents.Remove(draggableToRemove);
	}

	private void RemoveDraggableComponents()
	{
		// remove draggable components
		foreach (DraggableItem item in m_DraggableItemComponents)
		{
			Destroy(item.gameObject.GetComponent<BoxCollider>());
			Destroy(item);
		}
		m_DraggableItemComponents.Clear();
	}

	private void AddDraggableComponents()
	{
		// add draggable components
		foreach (RecipeItem item in m_DraggableItems)
		{
			// setting up dragging
			DraggableItem dragItemComponent = item.gameObject.AddComponent<DraggableItem>();
			// Every draggable targets the same zone, the BoxCollider2D on the scene's to-anchor.
			dragItemComponent.m_TargetZones.Add(CustomSceneSetup.ToAnchor.GetComponent<BoxCollider2D>());
			// Registering this view as an observer routes the item's drag states into OnNotify.
			dragItemComponent.RegisterObserver(this);
			m_DraggableItemComponents.Add(dragItemComponent);

			// calculate default size from a child with a renderer.
			bool activeForDetect = item.gameObject.activeSelf;
			// The item is activated briefly so its renderer bounds can be measured, and its
			// earlier active state is restored afterwards.
			item.gameObject.SetActive(true);
			BoxCollider itemCollider = item.gameObject.AddComponent<BoxCollider>();
			// Uses the item's own renderer when there is one, else the first Renderer found among
			// its children.
			if (item.renderer == null)
			{
				itemCollider.size = item.GetComponentInChildren<Renderer>().bounds.size;
			}
			else
			{
				itemCollider.size = item.renderer.bounds.size;
			}

			// A zero-sized bound falls back to a 250 x 250 x 1 box so the item can still be hit.
			if (itemCollider.size == Vector3.zero)
				itemCollider.size = DEFAULT_COLLIDER_SIZE;

			item.gameObject.SetActive(activeForDetect);
		}

		// Dragging stays off until IntroAnimationEnded sees every intro tween finish.
		AllowDragging(false);
	}

	private void AllowDragging(bool allow = true)
	{
		foreach (DraggableItem item in m_DraggableItemComponents)
		{
			item.m_AllowDragging = allow;
		}
	}

	private void ResetInitialDraggableItemPosition()
	{
		foreach (DraggableItem item in m_DraggableItemComponents)
		{
			// Called after the intro tweens, so each item's remembered start position is its
			// from-anchor and not where it sat before the intro.
			item.ResetInitialPosition();
		}
	}
	#endregion Draggable Components


	#region Animation
	private void PlaceObjectsAtAnchors()
	{
		// A copy of the from-anchors is consumed one per item in list order, leaving the scene
		// setup's list unchanged.
		List<Transform> animatingAnchors = new List<Transform>(CustomSceneSetup.FromAnchors);

		foreach (RecipeItem item in m_DraggableItems)
		{
			if (animatingAnchors.Count > 0)
			{
				// Two callbacks are expected per animated item, one for the move and one for the
				// scale; three items with three anchors plus the receiver give 3*2 + 2 = 8.
				m_AnimationsPlaying+=2;

				Hashtable animArgsPos = new Hashtable();
				animArgsPos.Add("position", animatingAnchors[0].position);
				animArgsPos.Add("time", IntroAnimationDuration);
				animArgsPos.Add("oncompletetarget", this.gameObject);
				animArgsPos.Add("oncomplete", "IntroAnimationEnded");
				iTween.MoveTo(item.gameObject, animArgsPos);
				
				Hashtable animArgsScale = new Hashtable();
				animArgsScale.Add("scale", animatingAnchors[0].localScale);
				animArgsScale.Add("time", IntroAnimationDuration);
				animArgsScale.Add("oncompletetarget", this.gameObject);
				animArgsScale.Add("oncomplete", "IntroAnimationEnded");
				iTween.ScaleTo(item.gameObject, animArgsScale);
				
				animatingAnchors.RemoveAt(0);
			}
			// if there are no anchors set to pass through. PlaceObject at first from anchor
			else if (CustomSceneSetup.FromAnchors.Count > 0)
			{
				// Surplus items jump to the first from-anchor without a tween and add nothing to
				// the counter; with no from-anchors at all they stay where they are.
				Debug.LogWarning("Not enough anchors for the number of draggable items in scene, placing extra items at first from anchor.");
				item.transform.position = CustomSceneSetup.FromAnchors[0].position;
			}
		}

		// animate receiver
		m_AnimationsPlaying+=2;
		
				// The receiver is always tweened to the to-anchor's position and scale, which adds
				// two more callbacks.
				Hashtable animArgsReceivePos = new Hashtable();
		animArgsReceivePos.Add("position", CustomSceneSetup.ToAnchor.position);
				animArgsReceivePos.Add("time", IntroAnimationDuration);
				animArgsReceivePos.Add("oncompletetarget", this.gameObject);
				animArgsReceivePos.Add("oncomplete", "IntroAnimationEnded");
				iTween.MoveTo(m_DraggableReceiver.gameObject, animArgsReceivePos);
				
				Hashtable animArgsReceiveScale = new Hashtable();
		animArgsReceiveScale.Add("scale", CustomSceneSetup.ToAnchor.localScale);
				animArgsReceiveScale.Add("time", IntroAnimationDuration);
				animArgsReceiveScale.Add("oncompletetarget", this.gameObject);
				animArgsReceiveScale.Add("oncomplete", "IntroAnimationEnded");
				iTween.ScaleTo(m_DraggableReceiver.gameObject, animArgsReceiveScale);
	}

	private void IntroAnimationEnded()
	{
		m_AnimationsPlaying--;
		// Each move and scale tween calls back here; only the last one starts the base opening
		// sequence and turns dragging on.
		if (m_AnimationsPlaying <= 0)
		{
			base.StartOpeningSequence();
			AllowDragging();
			ResetInitialDraggableItemPosition();
		}
	}

	private void ObjectAnimationEnded()
	{
		m_AnimationsPlaying--;
		if (m_AnimationsPlaying <= 0)
		{
			// No drag components left means every item has been placed, so dragging is turned off
			// and the step completes; otherwise dragging is re-enabled for the remaining items.
			if (m_DraggableItemComponents.Count <= 0)
			{
				AllowDragging(false);
				AllDraggablesDragged();
			}
			else
			{
				AllowDragging();
			}
		}
	}
	#endregion Animation
}
