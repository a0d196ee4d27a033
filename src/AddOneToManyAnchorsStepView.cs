/*
 * Runs the muffin cup step: the player picks a cup type from the tray by tap or drag, the item
 * positioner shows the chosen cup set, and each cup dragged onto the muffin plate is tweened into
 * its hole. Only one set is displayed at a time. A new choice waits in m_ToBeLoaded until the
 * current set reports HIDDEN, and is then swapped in. Tray drags are coordinated through
 * m_ItemDraggedFromTray and m_ItemPositionerIsIdle, which the positioner callback and two
 * coroutines read and reset. After the cup manager sends EMPTYLIST, the step finishes when the
 * last cup's tween completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// Non-generic step view bound to AddOneToManyAnchorsRecipeStep.
/// </summary>
public class AddOneToManyAnchorsStepView : AddOneToManyAnchorsStepView<AddOneToManyAnchorsRecipeStep> {} // End of class.


[RequireComponent (typeof(StepItemPositionner))]
public class AddOneToManyAnchorsStepView<T> : RecipeStepView<AddOneToManyAnchorsRecipeStep>, IBakingTrayListener where T : AddOneToManyAnchorsRecipeStep
{

    public AddOneToManyAnchorsSceneSetup CustomScene
    {
        get
        {
            return SceneSetup as AddOneToManyAnchorsSceneSetup;
        }
    }

    /// <summary>
    /// Resource folder given to RecipeAssetsLoader when a cup set is loaded by its tray item id.
    /// </summary>
    private const string PATH_TO_PREFABS = "AnchorItems/MuffinCups/";
    /// <summary>
    /// PreLoadObject sets the positioner to 1600 when the choice came from a drag and to 850 when
    /// it came from a tap.
    /// </summary>
    private const float ITEM_POSITIONNER_VELOCITY_ON_TAP = 850.0f;
    private const float ITEM_POSITIONNER_VELOCITY_ON_DRAG = 1600.0f;
    protected static readonly Vector3 CUPS_START_LOCATION = new Vector3(800.0f, 0.0f, 0.0f);
    /// <summary>
    /// Added to each cup hole's position when a cup is tweened there, so only z changes, by 0.5.
    /// </summary>
    private static readonly Vector3 LAYER_OFFSET = new Vector3(0, 0, 0.5f);
    /// <summary>
    /// Prompt key set when the step starts.
    /// </summary>
    protected const string CHOOSE = "Choose";

	/// <summary>
	/// Set that replaces m_Loaded once m_Loaded reports HIDDEN. It is null when no swap is pending.
	/// </summary>
	private RecipeItem			        m_ToBeLoaded;
    /// <summary>
    /// Set that is currently displayed or being displayed. Its MuffinCupDraggableItemManager
    /// becomes m_LoadedManager on DISPLAYED.
    /// </summary>
    private RecipeItem                          m_Loaded;
    private MuffinCupDraggableItemManager m_LoadedManager;
    private MuffinPlate m_MuffinPlate;
    /// <summary>
    /// Set by the EMPTYLIST notice. CheckEnding finishes the step only when this is true.
    /// </summary>
    private bool				m_StepEnded;
	/// <summary>
	/// True from the moment PreLoadObject starts a load until EnableDropping runs on DISPLAYED.
	/// While it is true, further tray choices are ignored.
	/// </summary>
	private bool				m_TrayDisabled;

    [SerializeField]
    private GameObject m_GenericCupPrefab;

    /// <summary>
    /// Sprite copy of a cup. It is shown at the tray item's position after a drag is dropped and
    /// hidden again when the drag completes.
    /// </summary>
    private GameObject m_DraggedCupSpriteCopy;
    private StoppableCoroutine m_OnDraggedCoroutine;
    private StoppableCoroutine m_OnDroppedAfterDragCoroutine;
    /// <summary>
    /// Set when the first landed cup closes the tray. After that, taps are ignored.
    /// </summary>
    private bool m_TrayClosed;
    /// <summary>
    /// Together with m_ItemPositionerIsIdle, forms a handshake. This flag marks a drag from the
    /// tray in progress, and the other marks that the positioner has finished or has nothing to do.
    /// </summary>
    private bool m_ItemDraggedFromTray;
    private bool m_ItemPositionerIsIdle;

	// =================================================================================================================
	// PRIVATE METHODS 

	protected override void OnDestroy()
	{
		base.OnDestroy ();

        // The copy is instantiated without a parent, so it is not destroyed along with this object
        // and has to be removed here.
        if (m_DraggedCupSpriteCopy != null)
        {
            Destroy(m_DraggedCupSpriteCopy);
            m_DraggedCupSpriteCopy = null;
        }
	}

    protected override void OnStepViewLoaded( Dictionary<string, object> parameters )
    {
        base.OnStepViewLoaded( parameters );

		// The plate is looked up through the current recipe step's bowl. EnableDropping and landed
		// cups read m_MuffinPlate, so they rely on this lookup finding a plate.
		m_MuffinPlate = RecipeManager.Instance.GetRecipeItem<MuffinPlate>(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty), BakingEnums.eComponentTypes.BOWL);

		if(m_MuffinPlate != null){

			// Register && add to inactivity Manager
			Transform controlTransform = CustomScene.m_MuffPlateLocation;
			RegisterRecipeItem(m_MuffinPlate, controlTransform.position, controlTransform.localScale, true, true);
            // Observing the plate lets its notices reach OnNotify.
            m_MuffinPlate.RegisterObserver(this);
        }

        //instance muffin cup sprite copy gameobject
        if(m_GenericCupPrefab != null)
        {
            // The copy starts invisible. ToggleCupCopy shows it only while a dropped cup waits for
            // its set.
            m_DraggedCupSpriteCopy = Instantiate(m_GenericCupPrefab) as GameObject;
            m_DraggedCupSpriteCopy.GetComponent<Renderer>().enabled = false;
        }
	}

	protected override void OnStepStarted()
	{
		base.OnStepStarted();

        // open my tray
        if (m_TrayController != null)
        {
            m_TrayController.OpenTray();
        }
        else
        {
            Debug.LogError("m_TrayController is null.", this.gameObject);
        }

        // start display prompt at certain point
        m_RecipeStep.CurrentPromptKey = CHOOSE;
        ResumePrompt();

	}

	protected override void LoadTray()
	{
		base.LoadTray();

		if (m_TrayController != null)
		{
			// Registers this view as the tray's IBakingTrayListener.
			m_TrayController.TrayListener = this;
		}
	}

	private void LoadObject( ItemContainer itemContainer )
	{
		// When the load fails, this logs and returns without changing m_Loaded or m_ToBeLoaded.
		RecipeItem loadedItem = RecipeAssetsLoader.LoadAssetItem<RecipeItem>(itemContainer.m_ItemId, PATH_TO_PREFABS);

		if(loadedItem == null)
		{
			Debug.LogError(itemContainer.m_ItemId + " does not exist");
			return;
		}

		loadedItem.gameObject.transform.parent = this.transform;
		// Every new set is parented here and starts at CUPS_START_LOCATION before the positioner
		// moves it.
		loadedItem.gameObject.transform.position = CUPS_START_LOCATION;

		// With nothing loaded, the set is displayed right away, and ItemPositionerIsIdle runs when
		// the display ends. Otherwise the set waits in m_ToBeLoaded while the current set is
		// hidden, and the HIDDEN notice triggers the swap.
		if(m_Loaded == null)
		{
			m_Loaded = loadedItem;

			// set as new loaded item
			m_Loaded.RegisterObserver(this);
			RegisterRecipeItem(m_Loaded, CustomScene.m_MuffinCupsStartLocation.position, CustomScene.m_MuffinCupsStartLocation.localScale, false, true);


			// activate the dawning
			m_ItemPositionner.DisplaySingleItem(m_Loaded, ItemPositionerIsIdle);
		}
		else
		{
			m_ToBeLoaded = loadedItem;

			// set as new loaded item
			m_ToBeLoaded.RegisterObserver(this);
			RegisterRecipeItem(m_ToBeLoaded, CustomScene.m_MuffinCupsStartLocation.position, CustomScene.m_MuffinCupsStartLocation.localScale, false, true);

			// Hide the current ingredient
			m_ItemPositionner.HideSingleItem(m_Loaded, null);
		}
	}

    /// <summary>
    /// Runs on DISPLAYED. It reopens tray choices and wires the new set's cup manager to this view,
    /// with the plate as its anchor target.
    /// </summary>
    private void EnableDropping()
    {
		m_TrayDisabled = false;

		if (m_Loaded != null)
		{
			m_LoadedManager = m_Loaded.GetComponent<MuffinCupDraggableItemManager>();
			
				if(m_LoadedManager != null){
					m_LoadedManager.Initialize();
					m_LoadedManager.RegisterObserver(this);
			m_LoadedManager.RegisterCupObserver(this);
					m_LoadedManager.SetAnchorTarget(m_MuffinPlate.gameObject);
            }
		}
    }

	/// <summary>
	/// Unregisters and destroys the current set but leaves the m_Loaded reference in place.
	/// SwapLoadedObject, called right after on HIDDEN, overwrites it.
	/// </summary>
	private void DestroyLoadedObject()
	{
		if (m_Loaded != null){
			m_Loaded.UnregisterObserver(this);
			UnregisterRecipeItem (m_Loaded);
		}

		if (m_Loaded != null)
		{
			Destroy( m_Loaded.gameObject );
		}
	}

	/// <summary>
	/// Moves the pending set into m_Loaded, passes inactivity tracking from the old object to the
	/// new one, and starts displaying the new set.
	/// </summary>
	private void SwapLoadedObject()
	{
		if ( m_Loaded != null)
		{
			InactivityManager.Instance.RemoveInactivityObject( m_Loaded.gameObject );
			m_Loaded = m_ToBeLoaded;
			InactivityManager.Instance.AddInactivityObject( m_Loaded.gameObject );

            // activate the dawning
            m_ItemPositionner.DisplaySingleItem(m_Loaded, ItemPositionerIsIdle);
            m_ToBeLoaded = null;
		}
	}

	/// <summary>
	/// Tweens the cup to its hole at speed 300 with ease-out. iTween calls CheckEnding by name on
	/// this object when the cup arrives, so that method must keep its name. A null hole means no
	/// tween starts, so CheckEnding never runs for that cup.
	/// </summary>
	private void MoveToLocation(BoxCollider2D locationToSetAt, GameObject cup)
	{
		if(locationToSetAt != null)
		{
			Vector3 newposition = locationToSetAt.gameObject.transform.position ;
			Hashtable args = new Hashtable();
			args.Add("position", newposition + LAYER_OFFSET);
            args.Add("easetype", iTween.EaseType.easeOutQuad);
            args.Add("speed", 300.0f);
			args.Add("oncomplete", "CheckEnding");
			args.Add("oncompletetarget", this.gameObject);
			iTween.MoveTo(cup.gameObject,args);
		}	
	}


	/// <summary>
	/// A tween that ends before EMPTYLIST does nothing. The first tween to end after m_StepEnded is
	/// set finishes the step.
	/// </summary>
	private void CheckEnding()
	{
		if (m_StepEnded){
			OnStepFinish();
		}
	}

	/// <summary>
	/// Removes a pending set that was never displayed, so a quick second choice replaces it instead
	/// of piling up. LoadObject overwrites the reference next.
	/// </summary>
	private void DestroyToBeLoadedObject()
	{
		if (m_ToBeLoaded != null){
			GameObject.Destroy(m_ToBeLoaded.gameObject);
		}
	}

	// =================================================================================================================
	// OBSERVER INTERFACE

	public override void OnNotify(ISubject subject, object args) 
	{
        base.OnNotify( subject, args );

        if( subject is RecipeItem && args is RecipeItem.eItemState )
        {
            switch ((RecipeItem.eItemState) (int) args)
            {
                // The set has just finished showing. Inactivity prompts restart and its cups are
                // wired for dropping.
                case RecipeItem.eItemState.DISPLAYED:

					// add it to the inactivty manager
					InactivityManager.Instance.StartInactivityObject();
					EnableDropping();

                    break;

                // pot is hidden in to tray or outside
                case RecipeItem.eItemState.HIDDEN:
                    	// The old set has left the screen. It is destroyed and the pending set
                    	// takes its place.
                    	DestroyLoadedObject();
					   	SwapLoadedObject();
                    break;
            }

        }
        else if( subject is MuffinCupDraggableItem && args is DraggableItem.eState )
        {
			MuffinCupDraggableItem cup = (MuffinCupDraggableItem) subject;
            DraggableItem.eState state = (DraggableItem.eState)(int)args;

			switch (state)
			{
				// A cup landed on the plate. If the tray is open, the first landing closes it and
				// sets m_TrayClosed, so later taps change nothing.
				case DraggableItem.eState.DRAG_ENDED_INSIDE_ZONE:
					{
                        // Close the tray
                        if (m_TrayController.TrayState == BakingTrayController.eTrayState.OPENED)
                        {
                            m_TrayController.CloseTray();
                            m_TrayClosed = true;
                        }

						// The cup is parented to the plate's current bowl content and its collider
						// is turned off. It then tweens into the hole recorded by
						// MuffinCupDraggableItem and is removed from the manager.
						BowlContent bowlContent = m_MuffinPlate.BowlContentController.CurrentBowlContent;
						//Set muffinCup as bowlContent Child
						cup.gameObject.transform.parent = bowlContent.transform;

						//Disable Box Collider For the cup
						cup.Disable();
						MoveToLocation((cup).CupHole, cup.gameObject);
						m_LoadedManager.Remove(cup);
				}
					break;
				case DraggableItem.eState.DRAG_INFLIGHT_OUTSIDE_ZONE:
				default:
					break;
			}
        }

		else if (  subject is MuffinCupDraggableItemManager && args is string )
		{
			switch ((string) args)
			{
				// On the manager's EMPTYLIST notice, the set is destroyed and m_StepEnded is set
				// so that the next CheckEnding finishes the step.
				case "EMPTYLIST":
					{

					DestroyLoadedObject();
					m_StepEnded = true;

					UpdateSpecialOrderRequests();

				}
					break;
			}
		}
	}

	/// <summary>
	/// Shared by tap and drag. It does nothing while m_TrayDisabled is set.
	/// </summary>
	private void PreLoadObject( ItemContainer itemContainer )
	{
		// Prevent stack requests
		if(!(m_TrayDisabled)){

		// if the current cake = the selected one
		string currentIngredient = itemContainer.m_ItemId + "(Clone)";

		// Loaded objects carry the item id plus the "(Clone)" suffix Unity gives instantiated
		// copies, so choosing the set already shown loads nothing. For a drag, the positioner is
		// marked idle at once, because no transition follows and DroppedAfterDrag would otherwise
		// keep waiting.
		if( m_Loaded != null && m_Loaded.name == currentIngredient )
		{
            // we do not need to load a ingredient
            if (m_ItemDraggedFromTray)
            {
                // then we call load object after the current ingredient has been hidden
                m_ItemPositionerIsIdle = true;
                return;
            }

            return;
        }

            // set transition velocity according to the drag time
            if (m_ItemDraggedFromTray)
            {
                m_ItemPositionner.m_ItemMovementVelocity = ITEM_POSITIONNER_VELOCITY_ON_DRAG;
            }
            else
            {
                m_ItemPositionner.m_ItemMovementVelocity = ITEM_POSITIONNER_VELOCITY_ON_TAP;
            }

            // Blocks further choices until EnableDropping clears this flag on DISPLAYED.
            m_TrayDisabled = true;

		// StopCurrentInactivity
		InactivityManager.Instance.StopAllInactivityObjects();

		// Clear Items
		ClearAddedItems();
		// Recorded items are replaced, not accumulated, so only one unit of the chosen id is kept.
		AddItem(itemContainer.m_ItemId, 1.0f);

		//Update Cups
		m_MuffinPlate.UpdateCups(itemContainer.m_ItemId);

		// destroy the preload one
		DestroyToBeLoadedObject();

		// Because the pending set is destroyed first, at most one set ever waits in m_ToBeLoaded.
		LoadObject( itemContainer );


		}

	}

    /// <summary>
    /// Positioner callback. The first call after a drag's set arrives only raises
    /// m_ItemPositionerIsIdle, which releases DroppedAfterDrag. A call that finds the flag already
    /// raised ends the drag: it stops the drop coroutine, clears both flags, hides the copy and
    /// shows the manager's cups again. After a tap, both flags are false and nothing happens.
    /// </summary>
    private void ItemPositionerIsIdle()
    {
        // if the ingredient was dragged from the tray
        // and the ingredient has just reached its position
        if(m_ItemDraggedFromTray && !m_ItemPositionerIsIdle)
        {
            // flag it so the drop can be completed
            m_ItemPositionerIsIdle = true;
        }
        else if(m_ItemPositionerIsIdle)
        {
            if(m_OnDroppedAfterDragCoroutine != null)
            {
                m_OnDroppedAfterDragCoroutine.Stop();
                m_OnDroppedAfterDragCoroutine = null;
            }

            m_ItemPositionerIsIdle = false;
            m_ItemDraggedFromTray = false;
            ToggleCupCopy(false);

            if (m_LoadedManager != null)
            {
                m_LoadedManager.ToggleDraggedCupRenderers(true);
            }
        }
    }

    /// <summary>
    /// Waits frame by frame until a set is loaded and no swap is pending, then has that set's
    /// manager start dragging from the tray item's position. It starts after PreLoadObject, so a
    /// set still being swapped in is the one that gets dragged.
    /// </summary>
    private System.Collections.IEnumerator DraggedFromTray(Vector3 trayItemPosition)
    {
        while(m_Loaded == null || m_ToBeLoaded != null)
        {
            yield return null;
        }

        m_LoadedManager = m_Loaded.GetComponent<MuffinCupDraggableItemManager>();


        m_LoadedManager.DraggingFromTray(trayItemPosition, false);
        
    }

    /// <summary>
    /// Waits for m_ItemPositionerIsIdle, then ends the drag at the tray position on the loaded
    /// set's manager. That call is skipped while another set is pending. In every case the flags
    /// are cleared and the copy is hidden.
    /// </summary>
    private System.Collections.IEnumerator DroppedAfterDrag(Vector3 trayItemPosition)
    {
        while ( !(m_ItemPositionerIsIdle) )
        {
            yield return null;
        }

        m_ItemPositionerIsIdle = false;
        m_ItemDraggedFromTray = false;

        if(m_Loaded != null)
        {
            m_LoadedManager = m_Loaded.GetComponent<MuffinCupDraggableItemManager>();

            if (m_LoadedManager != null && m_ToBeLoaded == null)
            {
                m_LoadedManager.DragTouchEnded(trayItemPosition);
            }
        }

        //destroy the flour copy after dragging
        ToggleCupCopy(false);
    }

    /// <summary>
    /// Without a position, the copy moves to the origin. The sprite is switched only when a cup id
    /// is given.
    /// </summary>
    private void ToggleCupCopy(bool enableRenderer, string cupID = "", Vector3 position = default(Vector3))
    {
        if(m_DraggedCupSpriteCopy != null)
        {
            if (!string.IsNullOrEmpty(cupID))
            {
                m_DraggedCupSpriteCopy.GetComponent<BudgeSprite>().SwitchSprite(cupID);
            }

            m_DraggedCupSpriteCopy.transform.position = position;
            m_DraggedCupSpriteCopy.GetComponent<Renderer>().enabled = enableRenderer;
        }
    }

    /// <summary>
    /// Cancels any drag or drop still waiting from an earlier touch and makes the cups visible
    /// again, so every new tap or drag starts from the same state.
    /// </summary>
    private void StopCoroutinesAndResetRenderers()
    {
        if (m_OnDraggedCoroutine != null)
        {
            m_OnDraggedCoroutine.Stop();
            m_OnDraggedCoroutine = null;
        }

        if (m_OnDroppedAfterDragCoroutine != null)
        {
            m_OnDroppedAfterDragCoroutine.Stop();
            m_OnDroppedAfterDragCoroutine = null;
        }

        ToggleCupCopy(false);

        if (m_LoadedManager != null)
        {
            m_LoadedManager.ToggleDraggedCupRenderers(true);
        }
    }

    public virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
        // A choice outside the first-time-experience request is refused with
        // ADD_ITEM_DENIED_EVENT_NAME and changes nothing.
        if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
        {
            SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
            return;
        }

        StopCoroutinesAndResetRenderers();

        if (m_TrayClosed)
            return;

        m_ItemDraggedFromTray = false;
        PreLoadObject(itemContainer);
    }

    public virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
        if (!SatisfiesFirstTimeUserExperienceSpecialOrderRequest(itemContainer.m_ItemId))
        {
            SendEvent(ADD_ITEM_DENIED_EVENT_NAME, null);
            return;
        }

        StopCoroutinesAndResetRenderers();

        // Must be set before PreLoadObject, which reads it to pick the speed and to handle the
        // already-loaded case.
        m_ItemDraggedFromTray = true;

        PreLoadObject(itemContainer);

        m_OnDraggedCoroutine = this.StartStoppableCoroutine(DraggedFromTray(itemContainer.transform.position), true);
    }

    public virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
        // Only a drop that ends a tray drag shows the copy and waits for the positioner.
        if (m_ItemDraggedFromTray)
        {
            //toggle temporary cup copy renderer
            ToggleCupCopy(true, itemContainer.m_ItemId, itemContainer.transform.position);

            m_OnDroppedAfterDragCoroutine = this.StartStoppableCoroutine(DroppedAfterDrag(itemContainer.transform.position), true);
        }
    }
}
