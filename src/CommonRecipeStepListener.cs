/*
 * Base listener that forwards item additions and denials to the special-order UI. For anchor
 * placements and ingredient selections it stores the ingredient name and starts a 0.75-second
 * timer. When the timer completes, the OnIngredientSelected hook receives the name stored most
 * recently.
 */
using UnityEngine;


public class CommonRecipeStepListener : RecipeStepListener {

    public bool m_ForceShow;

    /// <summary>
    /// The timer is advanced from Update and its completion event is wired in Awake and removed in
    /// OnDestroy.
    /// </summary>
    private Timer m_Timer = new Timer (0.75f);
    private string m_SelectedIngredient;

    #region INHERITED HOOK METHODS
    protected virtual void Update() {
        m_Timer.Update ();
    }

    protected virtual void Awake () {
        m_Timer.m_OnDone += PerformSelection;
    }

    protected virtual void OnDestroy () {
        m_Timer.m_OnDone -= PerformSelection;
    }

    public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter = null) {
        base.OnRecipeStepEvent<T>(stepView, recipeStep, eventName, parameter);
        
        if(stepView != null) {
            switch (eventName) {
                case "ADD_ITEM_EVENT":
                    // The explicit cast throws if the parameter is a non-string object; null
                    // passes through.
                    var specialOrder = (string) parameter;                    
                    SpecialOrderUIController.Instance.SpecialOrderUI.OnItemAdded(specialOrder, m_ForceShow);
                    break;
                case "ADD_ITEM_DENIED_EVENT":
                    SpecialOrderUIController.Instance.SpecialOrderUI.OnItemAdded(null, false);          
                    break;
                case "ADDED_TO_ANCHOR":
                case "INGREDIENT_SELECTED":
                    // Each new event replaces the stored name, and a non-string parameter stores
                    // null.
                    m_SelectedIngredient = parameter as string;
                    m_Timer.Start();
                    break;
            }
        }
    }
    #endregion

    #region PROTECTED METHODS
    protected virtual void OnIngredientSelected (string ingredientName) {

    }
    #endregion

    #region PRIVATE METHODS
    private void PerformSelection () {
        OnIngredientSelected (m_SelectedIngredient);
    }
    #endregion
}
