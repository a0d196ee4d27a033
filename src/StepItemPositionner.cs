using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animation implementation: our recipe items will enter and exit from left and right sides of the tray
/// </summary>
public class StepItemPositionner : SubjectObserver
{
	// CONSTANTS

	/// <summary>
	/// Buffer used to determine how much to item should be outside of the tray bounds
	/// to be considered "hidden"
	/// </summary>
	public const float ITEM_HIDDEN_BUFFER = 10.0f;
	
	/// <summary>
	/// Item velocity. The higher the faster
	/// </summary>
	public const float ITEM_MOVEMENT_VELOCITY = 650.0f;
	
	/// <summary>
	/// The item default offset if no renderer could be found ON the graphics
	/// </summary>
	public const float ITEM_DEFAULT_OFFSET = 200.0f;

	// EVENTS
	public enum eEvents
	{
		ItemsDisplayed,
		ItemsHidden,
		ItemDisplayStarted,
	}

	// ENUMS
	public enum eStates
	{
		IDLE,
		DISPLAYING,
		CHECK_HIDDING,
		HIDDING
	}

	#region Inspector
	public AudioClip m_ItemAppearSFX;
	public float m_ItemAppearSFXDelay;
	public AudioClip m_ItemDisappearSFX;
	public float m_ItemDisappearSFXDelay;
	public float m_ItemMovementVelocity = ITEM_MOVEMENT_VELOCITY;
	#endregion

	protected eStates m_CurrentState;

	protected List<RecipeItem> m_RegisteredItems = new List<RecipeItem>();
	
	protected List<RecipeItem> m_MovingItems = new List<RecipeItem>();

	#region MONO_BEHAVIOUR
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(m_RegisteredItems != null)
		{
			foreach(RecipeItem item in m_RegisteredItems)
			{
				ClearRecipeItemDelegates(item);
			}
			m_RegisteredItems.Clear();
			m_RegisteredItems = null;
		}
	}
	
	
	
	// Update is called once per frame
	protected virtual void Update ()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}
		
		// Items marked for hiding are not sent off until every one reports ready to exit, so they
		// all leave together; an empty list passes at once.
		if(m_CurrentState == eStates.CHECK_HIDDING)
		{
			bool done = true;
			foreach(RecipeItem item in m_MovingItems)
			{
				if(!item.IsReadyToExit())
				{
					done = false;
					break;
				}
			}
			
			if(done)
			{
				HideAllMovingItems();
			}
		}
	}
	#endregion

	#region PUBLIC_API
	/// <summary>
	/// Notify the Positioner that step has changed. Calls OnStepChange method of every registered item
	/// if the are visible, decide which ones should hide
	/// </summary>
	public virtual void OnStepChange(bool goingToNextStep = true)
	{
		// Clearing here drops anything still tracked from an unfinished display or hide, so
		// completion callbacks for those items no longer count toward the new batch.
		m_MovingItems.Clear();
		
		foreach(RecipeItem item in m_RegisteredItems)
		{
			if(item != null)
			{
				// Every registered item gets OnStepChange, including inactive ones; only the hide
				// decision below depends on visibility.
				item.OnStepChange();
			
				// Only visible items that should go away on step change will be moved to hidden state
				if(item.gameObject.activeInHierarchy)
				{
					// && binds tighter than ||, so this reads as (next and ShouldHideOnNextStep)
					// or (previous and ShouldHideOnPrevious).
					if(goingToNextStep && item.ShouldHideOnNextStep
					   || !goingToNextStep && item.ShouldHideOnPrevious)
					{
						m_MovingItems.Add(item);
						item.MarkedAsHiding = true;
					}
				}
			}
		}
		
		if(m_MovingItems.Count > 0)
		{
			m_CurrentState = eStates.CHECK_HIDDING;
		}
		else
		{
			m_CurrentState = eStates.IDLE;
			// With nothing to hide, observers are told at once that items are hidden, so a step
			// change never waits on Update.
			NotifyObservers(eEvents.ItemsHidden);
		}
	}
	
	/// <summary>
	/// register a new item to be include in the animation process
	/// </summary>
	/// <param name='recipeItem'>
	/// The item to animate 
	/// </param>
	public virtual void RegisterItem(RecipeItem recipeItem)
	{
		// Duplicates are ignored, so one item is never animated or notified twice per step change.
		if(!m_RegisteredItems.Contains(recipeItem))
		{
			m_RegisteredItems.Add(recipeItem);
		}
	}
	
	/// <summary>
	/// Unegisters the item from animation processing
	/// </summary>
	/// <param name='recipeItem'>
	/// The item to stop animating (can be null).
	/// </param>
	public virtual void UnregisterItem(RecipeItem recipeItem)
	{
		// Unregistering clears both state delegates before removal; an item that was never
		// registered keeps its delegates.
		if(m_RegisteredItems.Contains(recipeItem))
		{
			ClearRecipeItemDelegates(recipeItem);
			m_RegisteredItems.Remove(recipeItem);
		}
	}
	
	/// <summary>
	/// Move all registered items towards their positions defined in their parent recipe step
	/// </summary>
	public virtual void DisplayItems()
	{
		// The state is set before any tween starts so OnDisplayItemCompleted can match it; every
		// registered item is added, including ones already displayed.
		m_CurrentState = eStates.DISPLAYING;
		foreach(RecipeItem item in m_RegisteredItems)
		{
			m_MovingItems.Add(item);
			DisplayItem(item);
		}
		
		// With no registered items the display finishes at once and ItemDisplayStarted is never
		// raised.
		if(m_MovingItems.Count == 0)
		{
			NotifyObservers(eEvents.ItemsDisplayed);
			m_CurrentState = eStates.IDLE;
		}
		else
		{
			NotifyObservers(eEvents.ItemDisplayStarted);
		}
	}
	
	/// <summary>
	/// Same as DisplayItem but allow to define a callback on active state completion/fail, for a specific item
	/// </summary>
	/// <param name='recipeItem'>
	/// Recipe item.
	/// </param>
	/// <param name='onCompleteCallback'>
	/// On complete callback.
	/// </param>
	public virtual void DisplaySingleItem(RecipeItem recipeItem, RecipeItem.StateEventDelegate onCompleteCallback = null)
	{
		// Single-item display and hide are ignored unless the positioner is idle, so they never
		// mix with a batch; a null callback keeps the delegate set earlier.
		if(m_CurrentState == eStates.IDLE)
		{
			// Override any display callback set before
			if(onCompleteCallback != null)
			{
				recipeItem.m_DisplayStateDelegate = onCompleteCallback;
			}
			
			DisplayItem(recipeItem);
		}
	}
	
	/// <summary>
	/// Same as HideItems but let you define a callback on hidden state completion/fail, for a specific item
	/// </summary>
	/// <param name='recipeItem'>
	/// Recipe item.
	/// </param>
	/// <param name='onCompleteCallback'>
	/// On complete callback.
	/// </param>
	public virtual void HideSingleItem(RecipeItem recipeItem, RecipeItem.StateEventDelegate onCompleteCallback = null)
	{
		if(m_CurrentState == eStates.IDLE)
		{
			// Override any hide callback set before
			if(onCompleteCallback != null)
			{
				recipeItem.m_HiddenStateDelegate = onCompleteCallback;
			}
			
			HideItem(recipeItem);
		}
	}
	
	/// <summary>
	/// Destroys the all items. Mainly used if we move from one scene to another and
	/// we need to destroy every elements from the recipe to replace it by new one
	/// </summary>
	public virtual void DestroyAllItems()
	{
		// Only the lists are emptied; the items' delegates are not cleared and no GameObject is
		// destroyed.
		if (m_RegisteredItems != null)
		{
			m_RegisteredItems.Clear();
		}
		
		if (m_MovingItems != null)
		{
			m_MovingItems.Clear();
		}
	}
	#endregion
	
	#region PROTECTED_METHODS
	protected virtual void HideAllMovingItems()
	{
		foreach(RecipeItem item in new List<RecipeItem>(m_MovingItems))
		{
			HideItem(item);
		}

		// HIDDING is set after the loop, so an inactive item completing synchronously inside
		// HideItem does not yet end the batch; the last asynchronous tween completion does,
		// or the check below when every item completed synchronously.
		m_CurrentState = eStates.HIDDING;
		if(m_MovingItems.Count == 0)
		{
			m_CurrentState = eStates.IDLE;
			NotifyObservers(eEvents.ItemsHidden);
		}
	}

	protected virtual void DisplayItem(RecipeItem item)
	{
		// Do not calculate item teleportation, if it is already displayed
		if(!item.gameObject.activeInHierarchy)
		{
			// An inactive item is first teleported just past the screen edge on its entry side, so
			// the tween slides it in from off screen.
			item.gameObject.SetActive(true);
			
			// Just move it outside of the left or right side, and let the item decide
			// how much it is worth an offset wise
			Vector3 displayPosition = item.DisplayPosition;
			// Left side: x = left edge - (right extent + 10). Example: edge -400, extent 60 gives
			// -470, fully outside.
			displayPosition.x = GetScreenEdge(item.DisplayFromLeftSide) + (item.DisplayFromLeftSide ? -1 : 1) * (item.gameObject.GetComponentsInChildren<Renderer>().Length > 0 ? GetItemOffset(item.gameObject, item.DisplayFromLeftSide) + ITEM_HIDDEN_BUFFER : ITEM_DEFAULT_OFFSET);
			displayPosition.y = item.DisplayPosition.y;
			displayPosition.z = item.DisplayPosition.z;
			item.transform.position = displayPosition;
			item.transform.localScale = item.DisplayScale;
		}
		
		// No move defined, just position and scale
		if(!item.ShouldMove)
		{
			// Non-moving items snap to the target, so the following tween covers zero distance and
			// completes at once.
			item.transform.position = item.DisplayPosition;
			item.transform.localScale = item.DisplayScale;
		}
		
		// CAUTION! even if the item should not move, we just move it Z axis (depth) wise, to
		// resolve graphic ordering issues 
		item.transform.position = new Vector3(
			item.gameObject.transform.position.x,
			item.gameObject.transform.position.y,
			item.DisplayPosition.z);
		
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("position", item.DisplayPosition);
		moveArgs.Add("easetype", iTween.EaseType.easeInOutQuad);
		moveArgs.Add("speed", m_ItemMovementVelocity);
		moveArgs.Add("oncomplete", "OnDisplayItemCompleted");
		moveArgs.Add("oncompletetarget", this.gameObject);
		moveArgs.Add("oncompleteparams", item);
		
		iTween.MoveTo(item.gameObject, moveArgs);
		
		// Make sure that the item scaling will take the same time as the move
		float scalingTime = Vector3.Distance(item.transform.position, item.DisplayPosition) / m_ItemMovementVelocity;
		Hashtable scaleArgs = new Hashtable();
		scaleArgs.Add("scale", item.DisplayScale);
		scaleArgs.Add("easetype", iTween.EaseType.easeInOutQuad);
		scaleArgs.Add("time", scalingTime);
		iTween.ScaleTo(item.gameObject, scaleArgs);
		
		// The appear sound plays only for items not already displayed, and not again while the
		// same clip is still playing, so a batch sounds once.
		if(item.ItemState != RecipeItem.eItemState.DISPLAYED
		   && null != m_ItemAppearSFX
		   && !AudioManager.Instance.IsSFXPlaying(m_ItemAppearSFX))
		{
			AudioManager.Instance.PlaySFX(m_ItemAppearSFX, m_ItemAppearSFXDelay);
		}
		
		// If item should have a shadow, replace it to initial size and position and activate it 
		if(item.m_Shadow != null)
		{
			item.m_Shadow.transform.position = item.transform.position;
			// The shadow's world position is set first, then its local offset overrides it, so
			// only the offset relative to its parent remains.
			item.m_Shadow.transform.localPosition = item.m_Shadow.m_ShadowOffSet;					
			item.ActivateShadow();
			
			// Need to set moving flags to deal with sprite ordering
			item.m_Shadow.IsMoving = true;
			item.m_Shadow.IsDragged = false;
		}
	}
	
	protected virtual void HideItem(RecipeItem item)
	{
		// Do not calculate item teleportation, if it is already hidden
		if(!item.gameObject.activeInHierarchy)
		{
			OnHideItemCompleted(item);
			return;
		}
		
		// Default trajectory is current position
		Vector3 hidingTargetPosition = item.transform.position;
		
		// If we should move it, replace it outside of the fever area to start from
		if(item.ShouldMove)
	   	{
			// Compute exit target according to item info
			if(item.gameObject.GetComponentsInChildren<Renderer>().Length > 0)
			{
				// Leaving mirrors entering: the same edge-plus-offset formula gives a target one
				// item width plus buffer past the entry side.
				hidingTargetPosition.x = GetScreenEdge(item.DisplayFromLeftSide) 
					+ (item.DisplayFromLeftSide? -1 : 1) 
					* (GetItemOffset(item.gameObject, item.DisplayFromLeftSide) + ITEM_HIDDEN_BUFFER);
			}
			else
			{
				// Out of bound, like NOTEPAD's GO, no renderer. Offset default
				hidingTargetPosition.x = GetScreenEdge(item.DisplayFromLeftSide) + (item.DisplayFromLeftSide? -1 : 1) * ITEM_DEFAULT_OFFSET;
			}
		}	
		
		// Move the item outside the tray
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("position", hidingTargetPosition);
		moveArgs.Add("easetype", iTween.EaseType.easeInOutQuad);
		moveArgs.Add("speed", m_ItemMovementVelocity);
		moveArgs.Add("oncomplete", "OnHideItemCompleted");
		moveArgs.Add("oncompletetarget", this.gameObject);
		moveArgs.Add("oncompleteparams", item);		
		iTween.MoveTo(item.gameObject, moveArgs);
		
		if(item.ItemState != RecipeItem.eItemState.HIDDEN
			&& null != m_ItemDisappearSFX
			&& !AudioManager.Instance.IsSFXPlaying(m_ItemDisappearSFX))
		{
			AudioManager.Instance.PlaySFX(m_ItemDisappearSFX, m_ItemDisappearSFXDelay);
		}
		
		// Need to set moving flags to deal with sprite ordering
		if(item.m_Shadow != null)
		{
			item.m_Shadow.IsDragged = false;
			item.m_Shadow.IsMoving = true;
		}
	}
	
	protected virtual void OnDisplayItemCompleted(RecipeItem item)
	{
		if(item != null)
		{
			item.OnItemDisplayed();
			
			if(m_MovingItems.Contains(item))
			{
				m_MovingItems.Remove(item);
			}
		}
		
		if(m_CurrentState == eStates.DISPLAYING && m_MovingItems.Count == 0)
		{
			m_CurrentState = eStates.IDLE;
			NotifyObservers(eEvents.ItemsDisplayed);
		}
		
		// This dereferences item outside the null check above, so a null item reaches here only if
		// iTween passes one.
		if(item.m_Shadow != null)
		{
			item.m_Shadow.InitialPosition = item.transform.position;
			
			// Item does not start at the office anchor, so don't display the shadow too early
			if(!item.m_MoveToAnchorOnStart)
			{
				item.ActivateShadow();
			}
		}
	}
	
	protected virtual void OnHideItemCompleted(RecipeItem hidingItem)
	{
		// Notify item that it just went out of the tray
		if(hidingItem != null)
		{
			hidingItem.OnItemHidden();
			
			if(m_MovingItems.Contains(hidingItem))
			{
				m_MovingItems.Remove(hidingItem);
			}
		}
		
		// Only a batch hide ends the HIDDING state; single hides done while idle never raise
		// ItemsHidden.
		if(m_CurrentState == eStates.HIDDING && m_MovingItems.Count == 0)
		{
			m_CurrentState = eStates.IDLE;
			NotifyObservers(eEvents.ItemsHidden);
		}
		
		// Sinbce item is hidden, hide shadow too
		hidingItem.DesactivateShadow();
	}
	
	/// <summary>
	/// For an orthographic camera half the visible width is orthographicSize * aspect. Example:
	/// size 384, aspect 1.333, camera x 0 gives edges at about -512 and +512.
	/// </summary>
	protected float GetScreenEdge(bool isLeft)
	{
		Camera cam = CameraManager.Instance.MainCamera;
		return cam.transform.position.x + ((isLeft? -1: 1) * cam.orthographicSize * cam.aspect);
	}
	
	/// <summary>
	/// Gets the item offset according to the game object renderer.
	/// </summary>
	/// <returns>
	/// The item offset considering its children renderer in world space ONLY 
	/// !! WARNING !! Particle effects are NOT INCLUDED
	/// </returns>
	/// <param name='item'>
	/// Item.
	/// </param>
	protected float GetItemOffset(GameObject item, bool isToOrFromLeft = true)
	{
		// Get the farest pixel of the item 
		float minX = float.MaxValue;
		// If every renderer is skipped or none exist, the bounds stay at MaxValue/MinValue and the
		// returned offset is huge.
		float maxX = float.MinValue;
		
		Renderer[] componentRenderers = item.GetComponentsInChildren<Renderer>();
		for(int index = 0; index < componentRenderers.Length; index++)
		{
			// We need to ignore any particle system since its size is not the one desired for movement
			// If the renderer is a baking flash, we need to ignore it too since it has the same problem
			if(componentRenderers[index].GetComponent<ParticleSystem>() == null
				&& componentRenderers[index].GetComponent<BakingFlash>() == null)
			{
				if(componentRenderers[index].bounds.min.x < minX)
				{
					minX = componentRenderers[index].bounds.min.x;
				}
				if(componentRenderers[index].bounds.max.x > maxX)
				{
					maxX = componentRenderers[index].bounds.max.x;
				}
			}
		}
		
		// Then find the max distance between the center of the item and one of its edge
		float offset = 0.0f;
		// Entering from the left the hidden side is the right extent beyond the pivot, so the
		// whole item stays off screen; from the right, the left extent.
		if(isToOrFromLeft)
		{
			offset = maxX - item.transform.position.x;
		}
		else
		{
			offset = item.transform.position.x - minX;
		}
		
		return offset;
	}
	
	/// <summary>
	/// Dropping both delegates prevents callbacks firing on an item after it leaves the positioner.
	/// </summary>
	protected virtual void ClearRecipeItemDelegates(RecipeItem recipeItem)
	{
		recipeItem.m_DisplayStateDelegate = null;
		recipeItem.m_HiddenStateDelegate = null;
	}
	#endregion
}
