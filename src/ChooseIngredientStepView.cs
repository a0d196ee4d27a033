using UnityEngine;
using System.Collections.Generic;
using BakingTutorial;
using TelraTia.Extensions;

/// <summary>
/// Base class for the ChooseIngredientStepView
/// </summary>
public class ChooseIngredientStepView : ChooseIngredientStepView<ChooseIngredientRecipeStep>
{

}

/// <summary>
/// This recipe step view is made for handling recipe step where a set of ingredients have to be choosen from.
/// The class looks for a Bowl from the recipe item. This is done in the LoadStep method. The possible ingredient are specified in the RecipeStep's ToChooseIngredientsList
/// </summary>
public class ChooseIngredientStepView<T> : RecipeStepView<T> where T : ChooseIngredientRecipeStep
{
    #region Constants
    protected const float ITEM_ANIMATION_VELOCITY = 850f;
    protected const float PERCENTAGE_TO_PLAY_TIP_VO = 0.5f;
    #endregion

    #region Members 
    public bool m_DisplayIngredientOnRight = true;

    protected List<IngredientObject> m_IngredientObjects = new List<IngredientObject>();
    protected IngredientObject m_ChoosenIngredient;
    protected Bowl m_Bowl;
    protected List<UIButton> m_UIButtons = new List<UIButton>();
    #endregion

    #region Accessors
    /// <summary>
    /// Access to the ChooseIngredientSceneSetup
    /// </summary>
    protected ChooseIngredientSceneSetup CustomSceneSetup
    {
        get
        {
            return SceneSetup as ChooseIngredientSceneSetup;
        }
    }

    public Bowl BowlInView
    {
        get
        {
            return m_Bowl;
        }
    }
    #endregion

    #region View members    
    /// <summary>
    /// Overload of the base Awake, do not forget to call it if you override it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_ItemPositionner.m_ItemMovementVelocity = ITEM_ANIMATION_VELOCITY;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_IngredientObjects != null)
        {
            foreach (IngredientObject ingredient in m_IngredientObjects)
            {
                // The chosen ingredient survives this view because it is carried into the next
                // step.
                if (ingredient != null && ingredient != m_ChoosenIngredient)
                {
                    GameObject.Destroy(ingredient.gameObject);
                }
            }

            m_IngredientObjects.Clear();
            m_IngredientObjects = null;
        }
        m_ChoosenIngredient = null;
    }

    /// <summary>
    /// Do not forget to call this base implementation if you override LoadStep().
    /// Instanciate items based on information in the RecipeStepXXX
    /// </summary>
    public override void LoadStep()
    {
        base.LoadStep();
        if (m_RecipeStep != null)
        {
            if (!string.IsNullOrEmpty(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)))
            {
                m_Bowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl;
            }

            foreach (string ingr in m_RecipeStep.ToChooseIngredientsList.Keys)
            {
                CreateIngredient(ingr);
            }

            for (int i = 0; i < m_IngredientObjects.Count; ++i)
            {
                m_IngredientObjects[i].IsActive = false;
                m_IngredientObjects[i].m_TouchableObject.IsDraggable = false;
            }

            CreateSelectors();
        }
    }

    /// <summary>
    /// It is implied that subject is one of the selection buttons and args is its state.
    /// A pressed button chooses the matching IngredientObject in the view.
    /// </summary>
    public override void OnNotify(ISubject subject, System.Object args)
    {
        base.OnNotify(subject, args);

        if (subject is UIButton && args is ButtonComponent.ButtonState && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.Pressed)
        {
            // Button IDs are indexes into m_IngredientObjects, set in CreateSelectors, so the list
            // order must not change after selectors are made.
            m_ChoosenIngredient = m_IngredientObjects[(subject as UIButton).m_UIButtonID];
            InactivityManager.Instance.StopAllInactivityObjects();
            OnNextStep();
        }
    }


    /// <summary>
    /// This method is overloaded to destroy the selection buttons.
    /// </summary>
    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        // Selection buttons are destroyed when the view closes so they stop notifying a closed
        // view.
        OnLoadSelectionButtons();
    }

    protected override void OnNextStep()
    {
        OnStepChanged();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (m_ChoosenIngredient != null)
        {
            parameters.Add("Ingredient", m_ChoosenIngredient.RecipeIngredient);
            // Replaces any ingredient of this type already kept, for example when choosing
            // again after returning to this step.
            RecipeManager.Instance.PersistantIngredients[m_ChoosenIngredient.RecipeIngredient.IngredientType] = m_ChoosenIngredient;
            PrepareChoosenIngredient();
        }

        m_StepState = eStepState.GOING_TO_NEXT;
        RecipeManager.Instance.GoToNextStep(parameters);
    }

    /// <summary>
    /// This will reset the ingredients if we come back from the next step
    /// </summary>
    /// <param name="parameters"></param>
    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        if (parameters.ValueEquals("STEP_NAVIGATION_KEY", "PREVIOUS_STEP"))
        {
            Reset();
        }
    }

    protected override void StartOpeningSequence()
    {
        if (CustomSceneSetup != null)
        {
            // Register using recipe prefab parent offset anchors
            List<Transform> anchors = CustomSceneSetup.m_IngredientAnchors;
            if (anchors != null)
            {
                for (int i = 0; i < m_IngredientObjects.Count; i++)
                {
                    IngredientObject iObject = m_IngredientObjects[i];
                    if (iObject != null)
                    {
                        // Index i also indexes anchors, so fewer anchors than ingredients throws
                        // here.
                        RegisterRecipeItem(iObject, anchors[i].position, anchors[i].localScale, !m_DisplayIngredientOnRight, true);

                        // hack to fix animation when start the recipe step
                        iObject.gameObject.SetActive(false);
                    }
                }
            }

            Transform bowlAnchor = CustomSceneSetup.m_BowlAnchor;
            if (m_Bowl != null && bowlAnchor != null)
            {
                RegisterRecipeItem(m_Bowl, bowlAnchor.position, bowlAnchor.localScale, true, true);
            }
        }

        base.StartOpeningSequence();
    }

    /// <summary>
    /// Overloaded to start the inactivity for each of the ingredient
    /// </summary>
    protected override void OnDisplayCompleted()
    {
        base.OnDisplayCompleted();

        InactivityManager.Instance.ClearList();
        foreach (IngredientObject ingredientTochange in m_IngredientObjects)
        {
            InactivityManager.Instance.AddInactivityObject(ingredientTochange.gameObject);
        }
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        InactivityManager.Instance.StartInactivityObject();
    }

    protected override void StartClosingSequence()
    {
        if (m_IngredientObjects != null)
        {
            for (int i = 0; i < m_IngredientObjects.Count; ++i)
            {
                if (m_IngredientObjects[i] != null)
                {
                    m_IngredientObjects[i].IsActive = false;
                }
            }
        }

        base.StartClosingSequence();
    }

    protected virtual void LoadIngredients(string type)
    {
        IngredientObject item = RecipeAssetsLoader.LoadAssetItem<IngredientObject>(type, string.Empty);
        item.InitIngredient(m_RecipeStep.ToChooseIngredientsList[type]);
        item.transform.localPosition = Vector3.zero;
        m_IngredientObjects.Add(item);
    }

    #endregion

    #region Members
    /// <summary>
    /// Overloaded to reset the _choosenIngredient as well
    /// </summary>
    protected override void Reset()
    {
        if(m_ChoosenIngredient != null)
        {
            // Keeps the returned ingredient from moving itself to an anchor when the step resets.
            m_ChoosenIngredient.m_MoveToAnchorOnStart = false;
        }

        base.Reset();
    }

    /// <summary>
    /// This method will deactivate the choosen ingredient and unregister it from the item positionnner
    /// </summary>
    protected virtual void PrepareChoosenIngredient()
    {
        m_ChoosenIngredient.IsActive = false;
        // Detached from this view's hierarchy so it is not destroyed with the view.
        m_ChoosenIngredient.transform.parent = null;
        m_ItemPositionner.UnregisterItem(m_ChoosenIngredient);
        m_ChoosenIngredient.UnregisterObserver(this);
    }

    /// <summary>
    /// This method will create the ingredient of the given type.
    /// </summary>
    /// <param name="ingredientType"> Type of ingredient to create.</param>
    protected virtual void CreateIngredient(string ingredientType)
    {
        LoadIngredients(ingredientType);
    }

    /// <summary>
    /// This method will create the selectors to select the ingredients.
    /// </summary>
    protected virtual void CreateSelectors()
    {
        for (int i = 0; i < m_IngredientObjects.Count; ++i)
        {
            GameObject go = new GameObject("SelectionButton");
            go.AddComponent<BoxCollider>();

            UIButton button = go.AddComponent<UIButton>();
            button.m_UIButtonID = i;
            button.m_SwallowsTouches = true;
            // The button copies the ingredient's collider and touch priority, and sits one unit
            // nearer on z, so it takes the touch before the ingredient.
            button.m_TouchPriority = m_IngredientObjects[i].TouchableObject.TouchPriority;
            go.GetComponent<BoxCollider>().size = m_IngredientObjects[i].TouchableObject.GetComponent<BoxCollider>().size;
            go.GetComponent<BoxCollider>().center = m_IngredientObjects[i].TouchableObject.GetComponent<BoxCollider>().center;
            go.transform.parent = m_IngredientObjects[i].TouchableObject.transform;
            go.transform.localPosition = new Vector3(0, 0, -1f);
            button.RegisterObserver(this);
            m_UIButtons.Add(button);
        }
    }

    protected virtual void OnLoadSelectionButtons()
    {
        // Iterates backwards and destroys immediately so no button remains for the rest of the
        // frame.
        for (int i = m_UIButtons.Count - 1; i >= 0; --i)
        {
            m_UIButtons[i].UnregisterObserver(this);
            GameObject.DestroyImmediate(m_UIButtons[i].gameObject);
        }
        m_UIButtons.Clear();
    }
    #endregion
}
