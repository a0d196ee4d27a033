/*
 * Runs a step where the player adds ingredients to a bowl. LoadStep resolves the bowl, then builds
 * IngredientObjects from the step's to-add list and from an optional "Ingredient" step parameter;
 * a UNIT quantity gets one object per unit. It also registers the view as observer of each object.
 * The opening sequence places the ingredients at scene anchors and registers the bowl, and
 * OnStepStarted activates them. OnNotify then turns drag, pour and tap events into prompt keys,
 * events and voice-over. Each ingredient's animation-over callback adds it to the hidden list, and
 * the step finishes once every object is hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security;

/// <summary>
/// Add ingredients step view.
/// </summary>
public class AddIngredientsStepView<T> : RecipeStepView<T> where T : AddIngredientsRecipeStep
{
    #region const

    /// <summary>
    /// Default for m_ItemAnimationVelocity; Awake copies that field into the item positioner once,
    /// so changes made to the field after Awake are not picked up.
    /// </summary>
    protected const float ITEM_ANIMATION_VELOCITY = 850f;
    protected const float PERCENTAGE_TO_PLAY_TIP_VO = .5f;

    /// <summary>
    /// Key passed to PlayCustomVO each time an ingredient reports DRAG_SUCCESSFUL.
    /// </summary>
    private const string INGREDIENT_ADDED_CUSTOM_VO_KEY = "INGREDIENT_ADDED";

    #endregion

    #region enums

    public enum eAddIngredientsPrompts
    {
        ADDING,
        TILT,
        TAPPABLE
    }

    #endregion

    #region fields

    /// <summary>
    /// Event names sent through SendEvent with the ingredient as payload: ready-to-pour on
    /// DRAG_SUCCESSFUL, start-to-pour on ADD_INGREDIENTS_START and POUR_INGREDIENT_START.
    /// </summary>
    public const string EVENT_ON_INGREDIENT_READY_TO_POUR = "ON_INGREDIENT_READY_TO_POUR";
    public const string EVENT_ON_INGREDIENT_START_TO_POUR = "ON_INGREDIENT_START_TO_POUR";

    /// <summary>
    /// Prompt keys written to CurrentPromptKey: ADDING after display and when an ingredient
    /// finishes while others remain, and TILT or TAPPABLE after a successful drag, depending on the
    /// ingredient's subtype.
    /// </summary>
    protected const string ADDING = "ADDING";
    protected const string TILT = "TILT";
    protected const string TAPPABLE = "TAPPABLE";

    /// <summary>
    /// The ingredient sequence bowl.
    /// </summary>
    protected Bowl m_Bowl;

    /// <summary>
    /// The m_ingredient objects.
    /// </summary>
    protected List<IngredientObject> m_IngredientObjects = new List<IngredientObject>();

    /// <summary>
    /// The m_ingredient objects hidden.
    /// </summary>
    protected List<IngredientObject> m_IngredientObjectsHidden = new List<IngredientObject>();

    /// <summary>
    /// The m_display ingredient on right.
    /// </summary>
    public bool m_DisplayIngredientOnRight = true;

    /// <summary>
    /// The m_item animation velocity.
    /// </summary>
    public float m_ItemAnimationVelocity = ITEM_ANIMATION_VELOCITY;

    /// <summary>
    /// When true, StartOpeningSequence also registers m_Bowl at the scene setup's bowl anchor;
    /// subclasses can clear it to keep the bowl out of the opening sequence.
    /// </summary>
    protected bool m_RegisterBowlAsRecipeItem = true;

    /// <summary>
    /// The m_unique selected ingredient object.
    /// </summary>
    protected IngredientObject m_UniqueSelectedIngredientObject;

    /// <summary>
    /// True while the to-add entry for the parameter ingredient was created by LoadIngredientFromParameters.
    /// </summary>
    private bool m_ParameterIngredientAddedToList = false;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the custom scene setup.
    /// </summary>
    /// <value>The custom scene setup.</value>
    protected AddIngredientsSceneSetup CustomSceneSetup
    {
        // Null when the assigned scene setup is of another type, in which case
        // StartOpeningSequence registers no items itself.
        get { return SceneSetup as AddIngredientsSceneSetup; }
    }

    public Bowl BowlInView
    {
        get { return m_Bowl; }
    }

    #endregion

    #region Methods

    #region OVERRIDE METHODS

    ///Intializes 
    protected override void Awake()
    {
        base.Awake();
        // Pushes the configured velocity into the positioner that animates items in and out of
        // view.
        m_ItemPositionner.m_ItemMovementVelocity = m_ItemAnimationVelocity;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Destroys every ingredient GameObject in the list, including persistent ones reused from
        // RecipeManager, then drops the list. The per-item null check skips objects Unity has
        // already destroyed.
        if (m_IngredientObjects != null)
        {
            foreach (IngredientObject ingredientObj in m_IngredientObjects)
            {
                if (ingredientObj != null)
                {
                    Destroy(ingredientObj.gameObject);
                }
            }
            m_IngredientObjects.Clear();
            m_IngredientObjects = null;
        }

        m_UniqueSelectedIngredientObject = null;
    }

    public override void LoadStep()
    {
        base.LoadStep();

        // Without a recipe step nothing is built and m_IngredientObjects stays empty.
        if (m_RecipeStep != null)
        {
            // The bowl must be resolved before any ingredient is created, because SetupIngredient
            // hands m_Bowl to each IngredientObject.
            if (m_Bowl == null)
            {
                m_Bowl = RecipeManager.Instance.GetRecipeItem<Bowl>(
                    RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(),
                    BakingEnums.eComponentTypes.BOWL);
            }

            // Each entry of every key becomes at least one object: a key holding two entries calls
            // CreateIngredientFromXml with indices 0 and 1.
            foreach (KeyValuePair<string, List<RecipeIngredient>> kvp in m_RecipeStep.ToAddIngredientsList)
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    CreateIngredientFromXml(kvp.Key, i);
                }
            }

            // Runs after the loop, so an entry it inserts for the parameter ingredient is not
            // built a second time during this load, and the dictionary is not changed while it is
            // being enumerated.
            LoadIngredientFromParameters();

            // Every object, the parameter one included, stays inactive until InitIngredients. The
            // view subscribes to each object's events here, and dragging is enabled up front.
            for (int i = 0; i < m_IngredientObjects.Count; i++)
            {
                m_IngredientObjects[i].IsActive = false;
                m_IngredientObjects[i].RegisterObserver(this);
                m_IngredientObjects[i].m_TouchableObject.IsDraggable = true;
            }
        }
    }

    /// <summary>
    /// Observer notify.
    /// </summary>
    /// <param name="subject"> Invoke object. </param>
    /// <param name="args"> Miscelaneous arguments of any type. </param>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is IngredientObject)
        {
            IngredientObject ingredientObject = subject as IngredientObject;

            #region IngredientObject Actions

            // Generic ingredient events are handled here; tappable actions use a separate enum and
            // are checked in the block below.
            if (args is IngredientObject.eIngredientObjectEvent)
            {
                switch ((IngredientObject.eIngredientObjectEvent)args)
                {
                    // Starting a drag pauses the prompt and subscribes to the animation-over
                    // callback, which tracks hidden ingredients and step completion. A
                    // unique-selectable ingredient also locks out every other ingredient.
                    case IngredientObject.eIngredientObjectEvent.DRAG_BEGAN:
                        PausePrompt();
                        ingredientObject.m_OnAnimationOver += OnIngredientAnimationOver;

                        if (ingredientObject.TouchableObject.IsUniqueSelectable)
                        {
                            OnUniqueIngredientObjectDragged(ingredientObject);
                        }

                        InactivityManager.Instance.StopAllInactivityObjects();
                        break;
                    // The drag was abandoned. Unsubscribing stops a later animation from marking
                    // this ingredient done. If it held the unique selection, every other
                    // ingredient not in state NONE is reactivated.
                    case IngredientObject.eIngredientObjectEvent.BACK_TO_IDLE:

                        ingredientObject.m_OnAnimationOver -= OnIngredientAnimationOver;
                        ResumePrompt();

                        if (m_UniqueSelectedIngredientObject != null && m_UniqueSelectedIngredientObject == ingredientObject)
                        {
                            foreach (IngredientObject io in m_IngredientObjects)
                            {
                                if (io != m_UniqueSelectedIngredientObject && io.CurrentState != IngredientObject.eIngredientObjectState.NONE)
                                {
                                    io.IsActive = true;
                                }
                            }
                        }
                        break;
                    // Unsubscribes the callback and sets ADDING only while some ingredient is
                    // outside NONE and EXIT; it then unlocks the others the same way as
                    // BACK_TO_IDLE.
                    case IngredientObject.eIngredientObjectEvent.SEQUENCE_FINISHED:

                        ingredientObject.m_OnAnimationOver -= OnIngredientAnimationOver;

                        if (!AllIngredientsAdded())
                        {
                            m_RecipeStep.CurrentPromptKey = ADDING;
                            ResumePrompt();
                        }

                        if (m_UniqueSelectedIngredientObject != null && m_UniqueSelectedIngredientObject == ingredientObject)
                        {
                            foreach (IngredientObject io in m_IngredientObjects)
                            {
                                if (io != m_UniqueSelectedIngredientObject && io.CurrentState != IngredientObject.eIngredientObjectState.NONE)
                                {
                                    io.IsActive = true;
                                }
                            }
                        }
                        break;
                    case IngredientObject.eIngredientObjectEvent.DRAG_SUCCESSFUL:
                        SendEvent(EVENT_ON_INGREDIENT_READY_TO_POUR, ingredientObject);

                        // TappableIngredientObject is tested first; an ingredient of neither
                        // subtype keeps the current prompt key.
                        if (ingredientObject is TappableIngredientObject)
                        {
                            m_RecipeStep.CurrentPromptKey = TAPPABLE;
                        }
                        else if (ingredientObject is TiltableIngredientObject)
                        {
                            m_RecipeStep.CurrentPromptKey = TILT;
                        }

                        PlayCustomVO(INGREDIENT_ADDED_CUSTOM_VO_KEY);

                        ResumePrompt();
                        break;

                    case IngredientObject.eIngredientObjectEvent.ADD_INGREDIENTS_START:
                        SendEvent(EVENT_ON_INGREDIENT_START_TO_POUR, ingredientObject);
                        break;
                    case IngredientObject.eIngredientObjectEvent.POUR_INGREDIENT_PAUSED:
                        // Pouring stopped midway, so the prompt comes back; POUR_INGREDIENT_START
                        // pauses it again.
                        ResumePrompt();
                        break;
                    case IngredientObject.eIngredientObjectEvent.POUR_INGREDIENT_START:
                        SendEvent(EVENT_ON_INGREDIENT_START_TO_POUR, subject as TiltableIngredientObject);
                        PausePrompt();
                        break;
                }
            }
            #endregion

            #region TappableIngredientObject Actions

            // Tapped switches to the TAPPABLE prompt; AllIngredientTapped returns to ADDING unless
            // every ingredient is already done.
            if (subject is TappableIngredientObject && args is TappableIngredientObject.eTappableIngredientAction)
            {
                switch ((TappableIngredientObject.eTappableIngredientAction)args)
                {
                    case TappableIngredientObject.eTappableIngredientAction.AllIngredientTapped:

                        if (!AllIngredientsAdded())
                        {
                            m_RecipeStep.CurrentPromptKey = ADDING;
                            ResumePrompt();
                        }

                        break;
                    case TappableIngredientObject.eTappableIngredientAction.Tapped:

                        m_RecipeStep.CurrentPromptKey = TAPPABLE;
                        ResumePrompt();
                        break;
                }
            }

            #endregion
        }
    }

    /// <summary>
    /// Check if all ingredients have been added.
    /// </summary>
    /// <returns></returns>
    protected virtual bool AllIngredientsAdded()
    {
        // True only when every object is in state NONE or EXIT; an empty list yields true.
        for (int ingredientObjectIndex = 0; ingredientObjectIndex < m_IngredientObjects.Count; ingredientObjectIndex++)
        {
            if (m_IngredientObjects[ingredientObjectIndex].CurrentState != IngredientObject.eIngredientObjectState.NONE &&
                m_IngredientObjects[ingredientObjectIndex].CurrentState != IngredientObject.eIngredientObjectState.EXIT)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Loads the ingredient from parameters.
    /// </summary>
    protected virtual void LoadIngredientFromParameters()
    {
        if (m_RecipeStep.StepParameters != null && m_RecipeStep.StepParameters.ContainsKey("Ingredient"))
        {
            // The "Ingredient" parameter must hold a RecipeIngredient, or the cast throws.
            RecipeIngredient loadedIngredient = (RecipeIngredient)m_RecipeStep.StepParameters["Ingredient"];
            IngredientObject ingredientObject = null;

            // A persistent ingredient that RecipeManager keeps for this type is reused and only
            // attached to this view; otherwise a new one is loaded from the step's prefab path.
            if (RecipeManager.Instance.PersistantIngredients.ContainsKey(loadedIngredient.IngredientType))
            {
                ingredientObject = RecipeManager.Instance.PersistantIngredients[loadedIngredient.IngredientType] as IngredientObject;
                SetupIngredient(ingredientObject);
            }
            else
            {
                ingredientObject = LoadIngredients(loadedIngredient);
            }

            // The entry is added only when the XML did not already list this type, and the flag
            // records this so that RemoveParameterIngredients deletes the entry again on Reset.
            if (!m_RecipeStep.ToAddIngredientsList.ContainsKey(loadedIngredient.IngredientType))
            {
                m_RecipeStep.ToAddIngredientsList.Add(ingredientObject.RecipeIngredient.IngredientType, new List<RecipeIngredient>() { ingredientObject.RecipeIngredient });
                m_ParameterIngredientAddedToList = true;
            }

            // Adds the parameter ingredient to the recipe on each load; RemoveParameterIngredients
            // takes it out again on Reset.
            RecipeManager.Instance.AddIngredientToRecipe(
                ingredientObject.RecipeIngredient.IngredientType,
                ingredientObject.RecipeIngredient.Quantity,
                ingredientObject.RecipeIngredient.QuantityUnit);
        }
    }

    /// <summary>
    /// Start the bake series.
    /// </summary>
    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        // Activates the ingredients and starts any automatic moves before the prompt resumes.
        InitIngredients();

        ResumePrompt();
    }

    /// <summary>
    /// Inits the ingredients and start their events.
    /// </summary>
    protected virtual void InitIngredients()
    {
        // Starts inactivity tracking and activates every ingredient. Those flagged
        // m_MoveToAnchorOnStart are deactivated again, animated to the bowl's add anchor with
        // inactivity stopped, and finish through the same callback as dragged ones.
        InactivityManager.Instance.StartInactivityObject();
        SetIngredientsActive(true);

        foreach (IngredientObject io in m_IngredientObjects)
        {
            if (io.m_MoveToAnchorOnStart)
            {
                io.IsActive = false;
                io.MoveToAnchorPosition(m_Bowl.m_AddIngredientAnchor);

                io.m_OnAnimationOver += OnIngredientAnimationOver;
                InactivityManager.Instance.StopAllInactivityObjects();
            }
        }
    }

    /// <summary>
    /// Processes the ingredient touch.
    /// </summary>
    /// <param name="ingredientObject">Ingredient object.</param>
    protected virtual void OnUniqueIngredientObjectDragged(IngredientObject ingredientObject)
    {
        // Records the dragged ingredient as the unique selection and deactivates all the others;
        // BACK_TO_IDLE or SEQUENCE_FINISHED for this same ingredient restores the ones not in
        // state NONE.
        m_UniqueSelectedIngredientObject = ingredientObject;
        foreach (IngredientObject io in m_IngredientObjects)
        {
            if (io != m_UniqueSelectedIngredientObject)
            {
                io.IsActive = false;
            }
        }
    }

    /// <summary>
    /// Sets the ingredients active.
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    protected virtual void SetIngredientsActive(bool isActive)
    {
        for (int i = 0; i < m_IngredientObjects.Count; i++)
        {
            m_IngredientObjects[i].IsActive = isActive;
        }
    }

    /// <summary>
    /// Starts the animation sequence.
    /// </summary>
    protected override void StartOpeningSequence()
    {
        // Without an AddIngredientsSceneSetup no items are registered here and only the base
        // sequence runs.
        if (CustomSceneSetup != null)
        {
            // i advances with each ingredient, so ingredient n is placed at anchor n.
            int i = 0;
            Transform t;
            Transform bowlTransform = CustomSceneSetup.m_BowlAnchor; ;
            foreach (IngredientObject io in m_IngredientObjects)
            {
                if (i >= CustomSceneSetup.IngredientAnchors.Count)
                {
                    // Not enough anchors, so spawn them at the last maker.
                    Debug.LogWarning("More recipe items than anchors! Using previous anchors.");
                    // Steps i back to the last anchor index. With three anchors, the fourth
                    // ingredient (i = 3) stops at i = 2. Because i++ below sets it back to 3,
                    // every later ingredient also uses the last anchor.
                    for (; i >= CustomSceneSetup.IngredientAnchors.Count && i >= 0; i--)
                    {
                        // Get the index marker above the item.
                    }
                }
                else if (CustomSceneSetup.IngredientAnchors.Count == 0)
                {
                    Debug.LogWarning("At least one ingredient anchor is required.", gameObject);
                }

                t = CustomSceneSetup.IngredientAnchors[i];
                // Each ingredient takes its anchor's position and scale, with the negation of
                // m_DisplayIngredientOnRight and true as the final flag; the bowl passes true and
                // the scene setup's m_SlideBowlInOut instead.
                RegisterRecipeItem(io, t.position, t.localScale, !m_DisplayIngredientOnRight, true);
                i++;
            }

            //Slide Bowl in
            if (m_RegisterBowlAsRecipeItem)
            {
                RegisterRecipeItem(m_Bowl, bowlTransform.position, bowlTransform.localScale, true, CustomSceneSetup.m_SlideBowlInOut);
            }

        }

        // Runs whether or not a scene setup was found.
        base.StartOpeningSequence();
    }

    protected override void OnDisplayCompleted()
    {
        // Rebuilds the inactivity list with one entry per ingredient and sets ADDING before
        // calling the base.
        InactivityManager.Instance.ClearList();
        foreach (IngredientObject io in m_IngredientObjects)
        {
            InactivityManager.Instance.AddInactivityObject(io.gameObject);
        }
        m_RecipeStep.CurrentPromptKey = ADDING;
        base.OnDisplayCompleted();
    }

    protected override void StartClosingSequence()
    {
        // Deactivates every ingredient so none can be dragged while the view closes; the list may
        // already be null after OnDestroy.
        if (m_IngredientObjects != null)
        {
            for (int i = 0; i < m_IngredientObjects.Count; i++)
            {
                if (m_IngredientObjects[i] != null)
                {
                    m_IngredientObjects[i].IsActive = false;
                }

            }
        }

        base.StartClosingSequence();
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        //Put this here for safe.
        RemoveIngredientsFromBowl();
        // Order matters: RemoveParameterIngredients reads the parameter entry's InitialQuantity
        // before deleting it. Quantities are restored afterwards, so only entries still in
        // ToAddIngredientsList are reset.
        RemoveParameterIngredients();

        ResetIngredientsQuantities();
    }

    #endregion

    /// <summary>
    /// Grab callback from an ingredient object.
    /// </summary>
    /// <param name="ingredientObject">Ingredient object.</param>
    protected virtual void OnIngredientAnimationOver(IngredientObject ingredientObject)
    {
        // Each ingredient enters the hidden list at most once, so repeated callbacks for the same
        // ingredient cannot finish the step early.
        if (m_IngredientObjectsHidden.Count == 0 || !m_IngredientObjectsHidden.Contains(ingredientObject))
        {
            m_IngredientObjectsHidden.Add(ingredientObject);
        }

        InactivityManager.Instance.RemoveInactivityObject(ingredientObject.gameObject);

        // The step ends when the hidden count reaches the object count. With three ingredients,
        // the third distinct one to finish calls OnStepFinish. Each earlier one is hidden on its
        // own, and inactivity tracking and the prompt resume.
        if (m_IngredientObjectsHidden.Count == m_IngredientObjects.Count)
        {
            OnStepFinish();
        }
        else
        {
            InactivityManager.Instance.StartInactivityObject();
            m_ItemPositionner.HideSingleItem(ingredientObject, null);
            ResumePrompt();
        }
    }

    protected virtual void UnitIngredientPositioner(RecipeIngredient ingredient)
    {
        // One object per unit: Quantity 3 loads three objects sharing the same RecipeIngredient,
        // and Quantity 0 loads none.
        for (int i = 0; i < ingredient.Quantity; i++)
        {
            LoadIngredients(ingredient);
        }
    }

    protected virtual IngredientObject LoadIngredients(RecipeIngredient recipeIngredient)
    {
        // Loads the prefab named by the ingredient type under the step's prefab path, parents it
        // at the view's origin and leaves it inactive; SetupIngredient then adds it to
        // m_IngredientObjects.
        IngredientObject ingredientObject = RecipeAssetsLoader.LoadAssetItem<IngredientObject>(recipeIngredient.IngredientType, m_RecipeStep.IngredientPrefabPath);
        ingredientObject.InitIngredient(recipeIngredient);
        ingredientObject.transform.parent = transform;
        ingredientObject.transform.localPosition = Vector3.zero;
        ingredientObject.gameObject.SetActive(false);

        SetupIngredient(ingredientObject);

        return ingredientObject;
    }

    protected virtual void OnApplicationFocus(bool focused)
    {
        // Losing focus cancels all touches, so a drag begun beforehand does not stay in progress.
        if (!focused)
        {
            TouchManager.Instance.CancelAllTouches();
        }
    }

    /// <summary>
    /// Creates the ingredients base on the xml data.
    /// </summary>
    protected virtual void CreateIngredientFromXml(string ingredientType, int index = 0)
    {
        // Throws if the type or index is absent; LoadStep passes only keys and indices taken from
        // this same dictionary.
        RecipeIngredient ingredient = m_RecipeStep.ToAddIngredientsList[ingredientType][index];

        // Only UNIT quantities are split into one object per unit; any other unit yields a single
        // object for the whole amount.
        if (ingredient.QuantityUnit == BakingEnums.eIngredientUnit.UNIT)
        {
            UnitIngredientPositioner(ingredient);
        }
        else
        {
            LoadIngredients(ingredient);
        }
    }

    /// <summary>
    /// Setups the ingredient with parameters.
    /// </summary>
    /// <param name="ingredientObject">Ingredient object.</param>
    protected virtual void SetupIngredient(IngredientObject ingredientObject)
    {
        // m_Bowl must already be set. Newly loaded and reused persistent ingredients both pass
        // through here, so both get the same bowl and step.
        ingredientObject.SetIngredientParameters(m_Bowl, (AddIngredientsRecipeStep)m_RecipeStep, false);
        m_IngredientObjects.Add(ingredientObject);
    }

    protected virtual void ResetIngredientsQuantities()
    {
        if (m_RecipeStep != null)
        {
            foreach (KeyValuePair<string, List<RecipeIngredient>> kvp in m_RecipeStep.ToAddIngredientsList)
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    // Restores each entry's Quantity to its InitialQuantity, so a replay starts
                    // from the amounts the step was loaded with.
                    m_RecipeStep.ToAddIngredientsList[kvp.Key][i].Quantity = m_RecipeStep.ToAddIngredientsList[kvp.Key][i].InitialQuantity;
                }
            }
        }
    }

    protected virtual void RemoveParameterIngredients()
    {
        //If this Recipestep has Ingredient Parameter, BAKE Ingredient using Instruction must Re-Init.
        if (m_RecipeStep.StepParameters != null && m_RecipeStep.StepParameters.ContainsKey("Ingredient"))
        {
            RecipeIngredient parameterIngredient = (RecipeIngredient)m_RecipeStep.StepParameters["Ingredient"];
            string tempIngredientType = parameterIngredient.IngredientType;
            // When the flag is set, LoadIngredientFromParameters created the entry, so its
            // InitialQuantity is read before the entry is removed and the flag is cleared.
            // Otherwise the amount comes from the parameter ingredient itself.
            if (m_ParameterIngredientAddedToList)
            {
                RecipeManager.Instance.RemoveIngredientFromRecipe(tempIngredientType, m_RecipeStep.ToAddIngredientsList[tempIngredientType][0].InitialQuantity);
                m_RecipeStep.ToAddIngredientsList.Remove(tempIngredientType);
                m_ParameterIngredientAddedToList = false;
            }
            else
            {
                RecipeManager.Instance.RemoveIngredientFromRecipe(tempIngredientType, parameterIngredient.InitialQuantity);
            }
        }
    }

    protected virtual void RemoveIngredientsFromBowl()
    {
        if (m_RecipeStep != null)
        {
            // The bowl is looked up the same way as in LoadStep when it has not been set yet.
            if (m_Bowl == null)
            {
                m_Bowl = RecipeManager.Instance.GetRecipeItem<Bowl>(
                    RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(),
                    BakingEnums.eComponentTypes.BOWL);
            }

            // Each amount recorded for the instruction is subtracted by adding its negative
            // quantity. The dictionary is then cleared so a second Reset does not subtract it
            // again.
            foreach (RecipeIngredient ing in m_RecipeStep.AddedIngredientsForInstruction.Values)
            {
                m_Bowl.AddIngredient(ing.IngredientType, -ing.Quantity, false);
            }

            m_RecipeStep.AddedIngredientsForInstruction.Clear();
        }
    }

    #endregion
}
