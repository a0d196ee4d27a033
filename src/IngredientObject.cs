using static BakingEnums;
using UnityEngine;
using System.Collections;


/*
 * IngredientObject static is the "brain" of the Ingredient object
 * It controls the flow of the pouring into the Bowl including the Draggable
 * It also regulates the interplay between multiple Ingredients that can be added to the Bowl
 * 
 */ 

public class IngredientObject : RecipeItem
{
	
    // Notification events sent to observers
	public enum eIngredientObjectEvent
    {
        DRAG_BEGAN,                     // Player began dragging the mouse button/touch
        DRAG_RELEASE_OUTSIDE_TARGET_ZONE, // Player release mouse button/touch outside of the target zone
        DRAG_SUCCESSFUL,                // Player release mouse button/touch inside target zone
        BACK_TO_IDLE,                   // Player pressed on cancel or canceled touch while IngredientObject was being dragged
        SEQUENCE_FINISHED,              // Player not interacting with IngredientObject, all animations are over and Object will disappear
        ADD_INGREDIENTS_START,
        POUR_INGREDIENT_START,          // Player released drag inside the container and the pouring animation is now playing
        POUR_INGREDIENT_PAUSED,         // Animation is still playing because it's a multi-part ingredient but current part is paused and requires player interaction
        TAPPED
    }
    public delegate void OnAnimationSequenceOver(IngredientObject ingredientObj);

    // The different states of the IngredientObject's visible lifetime
    public enum eIngredientObjectState
    {
        NONE,           // Setup, doing nothing
        IDLE,           // Waiting for player to interact
        DRAGGED,        // Object is being dragged by player
        MOVE_BACK_TO_START_ANCHOR, // Drag has been interrupted or ended and object needs to move back to initial position
        MOVE_TO_CONTAINER_ANCHOR, // Object is moving on its own to the bowl's center
        ADD_INGREDIENTS, // Object has reached its target position and is adding ingredients over time to the bowl
        EXIT, // Being disabled and removed, state retained until another event takes place, which will restore default state
    }

	public const float INGREDIENT_POSITIONER_DEPTH_OFFSET = -20.0f;
	public const float MOVE_TO_START_VELOCITY = 700.0f;
	public const float TARGET_RADIUS = 200.0f;

    public OnAnimationSequenceOver m_OnAnimationOver;

    public BakingTouchableObject m_TouchableObject;

    // If true, uses the bowl's position on the x-axis when linking up with its anchor
    public bool m_CenterAssetInBowl = false;

    public bool m_IsMultiComponent = false;

    protected const float ADD_INGREDIENTS_ANIM_TIME = 0.9f;
    protected const float ANIMATION_TIME = 0.3f;
    // The distance covered in the time frame of the animation (pixel/sec)
    protected const float ANIMATION_DISTANCE = 400.0f;
    protected const float ANIMATION_DELTA_ANGLE = 360.0f;
    
    public Vector3 m_AnchorPositionOffset = Vector3.zero;

    public float m_AnimationTime = ANIMATION_TIME;

    public Vector3 m_AnchorRotation;
    public HintAnimation m_HintAnimation;
    
    protected Transform m_BowlAnchor;
    protected Vector3 m_InitialIngredientPosition;
    protected Vector3 m_InitialIngredientAngles;

    protected Vector3 m_TargetPosition;
    protected AddIngredientsRecipeStep m_RecipeStep;

    protected Bowl m_Bowl;
    protected string m_IngredientType;
    protected RecipeIngredient m_RecipeIngredient;
    
    protected InterpolationAnimation m_CurrentAnimation;

    protected bool m_IsAddingIngredients = false;
    protected bool m_IsDynamicIngredient = false;

    protected IngredientAnimation m_IngredientAnimation;

    protected eIngredientObjectState? m_CurrentState = eIngredientObjectState.NONE;
    
    // Adding ingredients takes time, this variable contains the current duration of the "add ingredients" animation
    protected float m_CurrentAddIngredientDuration = ADD_INGREDIENTS_ANIM_TIME;

	#region Monobehaviour Methods
	
	protected override void Start ()
    {
        base.Start ();

        m_IngredientAnimation = GetComponentInChildren<IngredientAnimation>();

        InitSpecialIngredient(m_Bowl);

        if (m_TouchableObject == null)
        {
            m_TouchableObject = GetComponentInChildren<BakingTouchableObject>();
        }
    }
	
	// Update is called once per frame
	protected virtual void Update ()
    {
        // While paused, pouring stops entirely and no quantity is added.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        UpdateState();
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_Bowl = null;
        m_CurrentAnimation = null;
        m_RecipeStep = null;
        m_BowlAnchor = null;
        m_IngredientAnimation = null;
        m_TouchableObject = null;
        m_HintAnimation = null;
    }

    #endregion

    #region Get Set Methods

    public BakingTouchableObject TouchableObject
    {
        get
        {
            return m_TouchableObject;
        }
    }

    public eIngredientObjectState? CurrentState
    {
        get
        {
            return m_CurrentState;
        }
    }

    public string IngredientType
    {
        get
        {
            return m_IngredientType;
        }
    }

    public RecipeIngredient RecipeIngredient
    {
        get
        {
            return m_RecipeIngredient;
        }

        set
        {
            m_RecipeIngredient = value;
        }
    }
    public bool IsActive
    {
        get
        {
            return m_TouchableObject != null ? m_TouchableObject.IsActive : false;
        }
        set
        {
            if (m_TouchableObject != null)
            {
                m_TouchableObject.IsActive = value;

                if (m_HintAnimation != null)
                {
                    // The hint plays only while the object can actually be dragged.
                    if (value && m_TouchableObject.IsDraggable)
                    {
                        m_HintAnimation.StartAnimation();
                    }
                    else
                    {
                        m_HintAnimation.StopAnimation();
                    }
                }
            }

            // Reactivation from NONE advances to IDLE, which sets IsActive true again through
            // OnStateChanged. Inside that nested call the state is already IDLE, so it does not
            // recurse further.
            if (value && m_CurrentState == eIngredientObjectState.NONE)
            {
                // This happens when an ingredient already completed a sequence, so set it to idle to allow it to happen again
                UpdateToNextState();
            }
        }
    }

    #endregion

    #region Observer Methods

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify( subject, args );

        if (subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
        {
            // This assumes that there is a check in the Baking Button if it is pressed inside a Touch Zone
            switch ((TouchableComponent.TouchableComponentState)args)
            {
                case TouchableComponent.TouchableComponentState.TouchBegan:
                    OnValidTouchBegan();
                    break;

                case TouchableComponent.TouchableComponentState.TouchMoved:
                    OnTouchMoved();
                    break;

                case TouchableComponent.TouchableComponentState.TouchEnded:
                    OnTouchEnd();
                    break;

                default:
                    break;
            }
        }
    }

    #endregion
        
    #region Public Methods

    // Sends this object to the anchor point that is on top of the current bowl
    public virtual void MoveToAnchorPosition(Transform anchor)
    {
        if (anchor != null)
        {
            // The object keeps its own z so that only x/y move toward the anchor. A null anchor
            // leaves the previous target in place.
            m_TargetPosition = new Vector3(anchor.position.x, anchor.position.y, m_TouchableObject.transform.position.z);

            if (m_CenterAssetInBowl)
            {
                m_TargetPosition.x = m_Bowl.BowlContentController.CurrentBowlContent.transform.position.x;
            }
        }
        
        // Should not be able to drag the draggable while it is moving to the end anchor to pour its ingredients
        IsActive = false;

        // Targets are set before the state change, because entering MOVE_TO_CONTAINER_ANCHOR
        // starts the interpolation toward m_TargetPosition immediately.
        UpdateToNextState(eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR);
    }

    #endregion

    public virtual void InitIngredient( RecipeIngredient recipeIngredient )
    {
        m_IngredientType = recipeIngredient.IngredientType;
        m_RecipeIngredient = recipeIngredient;
    }

    public virtual void SetIngredientParameters( Bowl bowl, AddIngredientsRecipeStep step, bool isDynamicIngredient = false )
    {
        m_Bowl = bowl;
        m_RecipeStep = step;
        m_BowlAnchor = bowl.m_AddIngredientAnchor;
        m_IsDynamicIngredient = isDynamicIngredient;
	}

    public virtual void StopAnimation()
    {
        // While IDLE, the ingredient animation is left running.
        if (m_CurrentState != eIngredientObjectState.IDLE && m_IngredientAnimation != null)
        {
            m_IngredientAnimation.StopAnimation(); 
        }
    }

    public override void OnStepChange()
    {
        switch (m_CurrentState)
        {
            case eIngredientObjectState.DRAGGED: 
                
                TouchManager.Instance.CancelAllTouches();
                // State is forced to NONE without notification. Cancelling touches first ensures
                // no pending TouchEnded acts on a drag that no longer exists.
                m_CurrentState = eIngredientObjectState.NONE;
                break;
            case eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR:

                m_CurrentState = eIngredientObjectState.NONE;

                // Clearing the completion delegate before stopping keeps OnMovedToContainerAnchor
                // from advancing the state after the step has changed.
                StopInterpolationAnimation();
                break;
            case eIngredientObjectState.NONE:
            case eIngredientObjectState.IDLE:

                // Required for destroying/transfering...
                if (m_TouchableObject != null)
                {
                    m_TouchableObject.IsActive = false;
                }
                break;
            default:
                break;
        }
    }

    public override bool IsReadyToExit()
    {
        // Objects in motion or pouring are not ready to exit. Only a resting state allows the step
        // to move on.
        return m_CurrentState == eIngredientObjectState.IDLE || m_CurrentState == eIngredientObjectState.NONE;
    }
    
    #region Protected Methods
    
    protected virtual void OnTouchMoved()
    {
        // When a player moves its touch while draggable ingredients is held, checks that there is no reason to cancel it
	    if (m_CurrentState == eIngredientObjectState.DRAGGED && IsInDraggingZone())
       	{
            OnDraggedInsideZone();

            // The drop is accepted as soon as the object enters the zone during the move.
            // Cancelling touches here prevents a later TouchEnded from handling the same drop a
            // second time.
            TouchManager.Instance.CancelAllTouches();
       	}
    }

    protected virtual void OnTouchEnd()
    {
        // Gets triggered the moment a player releases the mouse or a touch in some cases
        if (m_CurrentState == eIngredientObjectState.DRAGGED)
	    {
            if (IsInDraggingZone())
            {                
                OnDraggedInsideZone();
            }
            else
            {
                OnDraggedOutsideZone();
            }
        }
    }

    protected virtual void StopInterpolationAnimation()
    {
        if( m_CurrentAnimation != null )
        {
            // Detach the callback first, so that stopping the animation cannot trigger the
            // completion handler.
            m_CurrentAnimation.m_InterpolationCompleteDelegate = null;
            m_CurrentAnimation.StopAnimation( true );
            m_CurrentAnimation = null;
        }
	}

    protected virtual void UpdateState()
    {
        // Pouring happens only between the add-animation start and end callbacks. Outside that
        // window the object sits at the bowl without adding anything.
        if (m_CurrentState == eIngredientObjectState.ADD_INGREDIENTS && m_IsAddingIngredients)
        {
            AddIngredientToContainer();
       }
    }

    protected virtual void UpdateToNextState( eIngredientObjectState? nextState = null )
    {
        eIngredientObjectState? lastState = m_CurrentState;

        // If a next state value is passed to the function, then ignore the default pattern
        if (nextState != null)
        {
            m_CurrentState = nextState;
        }
        // Otherwise check the current state and set up the next one using regular pattern  
        else if (m_CurrentState != null)
        {
            switch (m_CurrentState)
            {
                case eIngredientObjectState.NONE:
                    m_CurrentState = eIngredientObjectState.IDLE;
                    break;
                case eIngredientObjectState.IDLE:
                    m_CurrentState = eIngredientObjectState.DRAGGED;
                    break;
                case eIngredientObjectState.DRAGGED:
                    m_CurrentState = eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR;
                    break;
                case eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR:
                    m_CurrentState = eIngredientObjectState.ADD_INGREDIENTS;
                    break;
                case eIngredientObjectState.ADD_INGREDIENTS:
                    m_CurrentState = eIngredientObjectState.EXIT;
                    break;
                case eIngredientObjectState.MOVE_BACK_TO_START_ANCHOR:
                    m_CurrentState = eIngredientObjectState.IDLE;
                    break;
                default:
                    break;
            }
        }

        // If last state is different from the new state, notify changes
        if (lastState != m_CurrentState)
        {
            // Entry actions in OnStateChanged run only on a real change. Re-requesting the current
            // state does nothing.
            OnStateChanged(lastState);
        }
    }
    
    protected virtual void OnStateChanged(eIngredientObjectState? previousState)
    {
        switch (m_CurrentState)
        {
            case eIngredientObjectState.NONE:

                IsActive = false;
                break;
            
            case eIngredientObjectState.IDLE:

                IsActive = true;
                break;

            case eIngredientObjectState.DRAGGED:

                IsActive = false;
                break;

            case eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR:

                MoveToContainerAnchor();
                break;

            case eIngredientObjectState.ADD_INGREDIENTS:
                
                AddIngredients();
                break;

            case eIngredientObjectState.MOVE_BACK_TO_START_ANCHOR:

                MoveBackToStartAnchor();
                break;

            case eIngredientObjectState.EXIT:
                
                OnAnimationSequenceCompleted(this);
                break;

            default:
                break;
        }
    }
    
    protected virtual void OnDraggedInsideZone()
    {
        NotifyObservers( eIngredientObjectEvent.DRAG_SUCCESSFUL );

        UpdateToNextState();
    }

    protected virtual void OnDraggedOutsideZone()
    {
        NotifyObservers( eIngredientObjectEvent.DRAG_RELEASE_OUTSIDE_TARGET_ZONE );

        UpdateToNextState( eIngredientObjectState.MOVE_BACK_TO_START_ANCHOR );
    }

    protected virtual void MoveToContainerAnchor()
    {
        // The anchor offset is added here alone, after a drag as after MoveToAnchorPosition.
        m_TargetPosition += m_AnchorPositionOffset;

        // Based on the distance that needs to be travelled, set up the speed of the animation accordingly
        float distance = Vector3.Distance( m_TouchableObject.transform.position, m_TargetPosition );
        // Duration scales with distance so the speed stays constant. With m_AnimationTime 0.3 and
        // ANIMATION_DISTANCE 400, a 200-unit trip takes 0.15s and an 800-unit trip takes 0.6s. A
        // zero distance gives a zero duration.
        float animation_time = m_AnimationTime * distance / ANIMATION_DISTANCE;

        m_CurrentAnimation = InterpolationAnimation.InterpolateObject( m_TouchableObject.gameObject, m_TargetPosition, m_AnchorRotation, m_TouchableObject.transform.localScale, animation_time, InterpolationAnimation.EaseInOutType.Quad, OnMovedToContainerAnchor );
        m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();

        if (transform.Find("Tool") == null && transform.Find("Plate") == null && m_Shadow != null)
        {
            m_Shadow.IsDragged = true;
            DesactivateShadow();
        }
    }

    protected virtual void OnMovedToContainerAnchor( GameObject ingredientObject )
    {
        Vector3 newPos = m_TouchableObject.transform.position;
        // Settle at the bowl anchor's depth so the pour renders relative to the bowl.
        newPos.z = m_BowlAnchor.position.z;
        m_TouchableObject.transform.position = newPos;
        
        UpdateToNextState();
    }

    protected virtual void MoveBackToStartAnchor()
    {
        Hashtable hash = new Hashtable();
        hash.Add( "position", m_InitialIngredientPosition );
        hash.Add( "easetype", iTween.EaseType.easeInOutQuad );
        // Using speed rather than time gives a constant 700 units/sec no matter how far the drop
        // was.
        hash.Add( "speed", MOVE_TO_START_VELOCITY );
        // iTween calls this method by name on gameObject through a message, so renaming
        // OnMovedBackToStartAnchor breaks the return.
        hash.Add( "oncomplete", "OnMovedBackToStartAnchor" );
        hash.Add( "oncompletetarget", gameObject );        

        iTween.MoveTo( m_TouchableObject.gameObject, hash );

        if (m_Shadow != null)
        {
            ActivateShadow();
            m_Shadow.IsDragged = true;
        }
    }

    protected virtual void OnMovedBackToStartAnchor()
    {
        m_TouchableObject.transform.position = m_InitialIngredientPosition;

        // An object marked as hiding stays inactive in NONE, and no BACK_TO_IDLE is sent.
        // Otherwise it advances from MOVE_BACK_TO_START_ANCHOR to IDLE.
        if (m_IsMarkedAsHiding)
        {
            m_CurrentState = eIngredientObjectState.NONE;
        }
        else
        {
            m_TouchableObject.IsActive = true;
            InactivityManager.Instance.StartInactivityObject();

            NotifyObservers(eIngredientObjectEvent.BACK_TO_IDLE);

            UpdateToNextState();
        }

        if (m_Shadow != null)
        {
            ActivateShadow();
        }
    }

    protected virtual void AddIngredients()
    {
        NotifyObservers( eIngredientObjectEvent.ADD_INGREDIENTS_START );

        if (m_IngredientAnimation != null)
        {
            // Disable inactivity in the ingredient's animation
            DisableInactivityAnimation();

            // These handlers are removed in OnAnimationSequenceFinished. Each pour must reach that
            // point, or the next AddIngredients subscribes them again and every callback fires
            // twice.
            m_IngredientAnimation.m_OnAnimationSequenceEnded += OnAnimationSequenceFinished;
            m_IngredientAnimation.m_OnAddAnimationStarted    += OnAddIngredientsAnimationStarted;
            m_IngredientAnimation.m_OnAddAnimationEnded      += OnAddIngredientsAnimationEnded;
            m_IngredientAnimation.StartAnimation();
   	    }
    }
	
    protected virtual void OnAddIngredientsAnimationStarted()
    {
        m_IsAddingIngredients = true;

        // If the ingredient was added at runtime, add it to the current recipe so the player can see what is added
        if (m_IsDynamicIngredient)
        {
            // Only runtime-added ingredients are registered with the recipe. It happens once, when
            // the add animation starts, not on every frame.
            RecipeManager.Instance.AddIngredientToRecipe(m_RecipeIngredient.IngredientType, m_RecipeIngredient.Quantity, m_RecipeIngredient.QuantityUnit);                
        }
    }

    protected virtual void OnAddIngredientsAnimationEnded()
    {
        m_IsAddingIngredients = false;
    }

    protected virtual void OnAnimationSequenceFinished()
    {
        if (m_IngredientAnimation != null)
        {
            m_IngredientAnimation.m_OnAnimationSequenceEnded -= OnAnimationSequenceFinished;
            m_IngredientAnimation.m_OnAddAnimationStarted    -= OnAddIngredientsAnimationStarted;
            m_IngredientAnimation.m_OnAddAnimationEnded      -= OnAddIngredientsAnimationEnded;
        }

        // Animate back to the starting point only if it's a multi-part ingredient (pan with spatula, pitcher, etc.)
        if (m_IsMultiComponent)
        {
            // Drop back to the original depth before interpolating, so the object returns at its
            // resting z rather than the lifted drag z.
            m_TouchableObject.transform.position = new Vector3(m_TouchableObject.transform.position.x, m_TouchableObject.transform.position.y, m_InitialIngredientPosition.z);
            m_CurrentAnimation = InterpolationAnimation.InterpolateObject( m_TouchableObject.gameObject, m_InitialIngredientPosition, m_InitialIngredientAngles, m_TouchableObject.transform.localScale, m_AnimationTime, InterpolationAnimation.EaseInOutType.Quad, OnIngredientTransitionEnded );
            m_CurrentAnimation._IsLocal = false;
            m_CurrentAnimation.StartAnimation();			
        }
        // Regular ingredients with one component are returned right away
        else
        {
            // An object marked as hiding goes straight to NONE. That skips EXIT, so the
            // SEQUENCE_FINISHED notification and the m_OnAnimationOver callback never fire for it.
            UpdateToNextState( m_IsMarkedAsHiding ? eIngredientObjectState.NONE : eIngredientObjectState.EXIT );
        }
    }

    protected virtual void OnIngredientsAdded()
    {
        if (m_IngredientAnimation != null)
        {
            m_IngredientAnimation.IsAddingCompleted = true;
            m_IngredientAnimation.StartNextAnimation();
        }
    }

    protected virtual void AddIngredientToContainer( bool isTransfer = false )
    {
        // Amount we need to take to reach the recipe amount in the expected time
        float quantity = m_RecipeIngredient.Quantity;

        // Get the current amount in the package the ingredient was dragged out of
        float amountToAdd = 0.0f;
        if (m_RecipeIngredient.QuantityUnit != eIngredientUnit.UNIT)
        {
            // Per-frame pour rate: the initial quantity spread over m_CurrentAddIngredientDuration
            // seconds. With InitialQuantity 90 and duration 0.9s, a 16ms frame adds about 1.6. A
            // remaining quantity of zero adds nothing, which sends the object straight to the
            // finished check below.
            amountToAdd = quantity == 0 ? quantity : Time.deltaTime / m_CurrentAddIngredientDuration * m_RecipeIngredient.InitialQuantity;       
        }
        else if (m_RecipeIngredient.QuantityUnit == eIngredientUnit.UNIT)
        {
            // Countable ingredients are not poured gradually: the whole remaining quantity goes in
            // at once on the first update.
            amountToAdd = m_RecipeIngredient.Quantity;
        }
        

        if( m_Bowl != null && m_RecipeStep != null )
        {
            // We don't want to overflow the amount of ingredients from the recipe. This will end this ingredient object's waiting point
            if (m_RecipeStep.AddedIngredientsForInstruction.ContainsKey(m_RecipeIngredient.IngredientType) &&
                m_RecipeStep.AddedIngredientsForInstruction[m_RecipeIngredient.IngredientType].Quantity + amountToAdd > m_RecipeIngredient.InitialQuantity &&
                m_RecipeIngredient.QuantityUnit != eIngredientUnit.UNIT)
            {
                amountToAdd = m_RecipeIngredient.InitialQuantity - m_RecipeStep.AddedIngredientsForInstruction[m_RecipeIngredient.IngredientType].Quantity;
            }

            // The ingredient object transfer this ingredient to the bowl
            m_Bowl.AddIngredient(m_RecipeIngredient.IngredientType, amountToAdd, isTransfer);

            // Add it to the list of ingredients for this step
            m_RecipeStep.AddIngredientsForStep(m_RecipeIngredient.IngredientType, amountToAdd, m_RecipeIngredient.QuantityUnit);

            // Remove X amount from the Ingredient Object before we're done
            m_RecipeIngredient.RemoveQuantity( amountToAdd );
        }

        // The Ingredient Object has no more Ingredient to give
        if (m_RecipeIngredient.Quantity <= 0 ||
            (m_RecipeStep.AddedIngredientsForInstruction[m_RecipeIngredient.IngredientType].Quantity == m_RecipeIngredient.InitialQuantity))
        {
            OnIngredientsAdded();
        }
    }

    // When an ingredient has multiple parts, after the animation (of adding ingredients) needs to be played, it returns in place
    protected virtual void OnIngredientTransitionEnded( GameObject transitionObject )
    {
        if( MarkedAsHiding )
        {
            UpdateToNextState(eIngredientObjectState.NONE);
        }
        else
        {
            UpdateToNextState();
        }
    }

    protected virtual void OnAnimationSequenceCompleted( IngredientObject ingredientObject )
    {
        if( m_OnAnimationOver != null )
        {
            m_OnAnimationOver( this );
        }

        NotifyObservers( eIngredientObjectEvent.SEQUENCE_FINISHED );

        // State is set directly, bypassing UpdateToNextState, so OnStateChanged does not run
        // again. Setting IsActive true later moves the object from NONE to IDLE and allows another
        // sequence.
        m_CurrentState = eIngredientObjectState.NONE;

        if( m_TouchableObject != null )
        {
            m_TouchableObject.IsActive = false;

            // Put back the Ingredient Object behind the modules
            m_TouchableObject.transform.position = new Vector3( m_TouchableObject.transform.position.x, m_TouchableObject.transform.position.y, m_InitialIngredientPosition.z + INGREDIENT_POSITIONER_DEPTH_OFFSET );
        }
    }
	
    // The start parameters can shift when the player clicks on the ingredient object because it can be "bumped" (as the central node is currently located outside of the screen)
    protected virtual void OnValidTouchBegan()
    {
        // No inactivity animations are playing while the user is interacting with the app
        // Note: the corresponding StartInactivityObject is done on whole package or the ingredient it self
        //       depending on the owner.
        InactivityManager.Instance.StopAllInactivityObjects();

        // Capture the start pose on every touch, not once. The object can be bumped between
        // touches, and MoveBackToStartAnchor and the multi-part return both go back to this
        // captured pose.
        m_InitialIngredientPosition = m_TouchableObject.transform.position;
        m_InitialIngredientAngles = m_TouchableObject.transform.eulerAngles;
        
        // Bring the object forward while it is held. A negative offset moves it toward the camera,
        // so it draws above the other modules.
        m_TouchableObject.transform.position = new Vector3( m_TouchableObject.transform.position.x, m_TouchableObject.transform.position.y, m_InitialIngredientPosition.z + INGREDIENT_POSITIONER_DEPTH_OFFSET );

        if( m_BowlAnchor != null )
        {
            // Target z follows the object's current, lifted z, so only x/y matter for
            // IsInDraggingZone.
            m_TargetPosition = new Vector3( m_BowlAnchor.position.x, m_BowlAnchor.position.y, m_TouchableObject.transform.position.z );
            if(m_CenterAssetInBowl)
            {
                m_TargetPosition.x = m_Bowl.BowlContentController.CurrentBowlContent.transform.position.x;
            }
        }
		
        NotifyObservers( eIngredientObjectEvent.DRAG_BEGAN );

        // Moves from IDLE to DRAGGED. That state change deactivates the touchable, which prevents
        // a second TouchBegan while the drag is in progress.
        UpdateToNextState();

        if (transform.Find("Tool") == null && transform.Find("Plate") == null && m_Shadow != null)
        {
            m_Shadow.IsDragged = true;
            DesactivateShadow();
        }

        // Ingredient is no longer idle, kill the animation
        if (m_HintAnimation != null)
        {
            m_HintAnimation.StopAnimation();
        }
    }

    protected virtual bool IsInDraggingZone()
    {
        Vector2 objectPositionOn2D = new Vector2(m_TouchableObject.transform.position.x, m_TouchableObject.transform.position.y);
        Vector2 draggableTargetPosition = new Vector2(m_TargetPosition.x, m_TargetPosition.y);

        if( m_Bowl != null )
        {
            // If there's no dragging zone in the bowl, use a the radius strategy
            if( m_Bowl.m_DraggingZone == null )
            {
                // Fallback when the bowl has no collider zone: the drop counts if it lands within
                // 200 units of the target in x/y. With no bowl at all, a drop is never inside.
                if( Vector2.Distance( objectPositionOn2D, draggableTargetPosition ) <= TARGET_RADIUS )
                {
                    return true;
                }
            }
            // Otherwise use the new dragging zone
            else
            {
                // On z as soon as it hits the bound, it is not considered inside the volume (so hit it on the edge...)
                Vector3 pos = new Vector3(objectPositionOn2D.x, objectPositionOn2D.y, m_Bowl.m_DraggingZone.bounds.center.z);
                if (m_Bowl.m_DraggingZone.bounds.Contains(pos))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
	
    protected virtual void InitSpecialIngredient( Bowl bowl )
    {
        if (m_IngredientAnimation != null)
        {
            m_IngredientAnimation.InitAnimatedIngredient( bowl );
        }
    }
}
