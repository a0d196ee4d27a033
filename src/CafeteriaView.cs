/*
 * Links the cafeteria screen's view lifecycle to the cafeteria context. Loading stores the view
 * parameters on the context, re-initialises the lock icons and may hide the food and window.
 * Opening puts the context in its enter state, and closing notifies the context.
 */
using UnityEngine;
using System.Collections.Generic;

public class CafeteriaView : View 
{
    private const string RATE_THIS_APP = "RATE_THIS_APP";
    private const string SALE_POPUP    = "SALE_POPUP";
    
    public CafeteriaContext m_Context;

    [SerializeField]
    private GameObject m_FoodObjects;
    [SerializeField]
    private GameObject m_Window;

    public List<LockedMenuItems> m_LockedMenuItems = new List<LockedMenuItems>();

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        m_Context.m_Parameters = parameters;
        UpdateLockedMenuItems();
        if(!SpecialOrderUIController.IsInstanceNull)
        {
            SpecialOrderUIController.Instance.UnloadSpecialOrderPanel();
        }
        CheckFromFinishedRecipe(parameters);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        m_Context.SetCurrentState(eCafeteriaStateId.ENTER_STATE);
    }

    protected override void OnFocusGain()
    {
        base.OnFocusGain();

        if (m_Parameters.ContainsKey("FROM"))
        {
            // Only a return marked as coming from the rate or sale popup refreshes the current
            // state, while the lock icons are re-initialised on every focus gain.
            if (m_Parameters["FROM"].Equals(RATE_THIS_APP) || m_Parameters["FROM"].Equals(SALE_POPUP))
            {
                (m_Context.CurrentState as CafeteriaState).Refresh();
            }
            
        }
        UpdateLockedMenuItems();
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        m_Context.ViewClosed();
    }

    private void UpdateLockedMenuItems()
    {
        foreach(LockedMenuItems lm in m_LockedMenuItems)
        {
            lm.InitializeLock();
        }
    }

    private void CheckFromFinishedRecipe(Dictionary<string, object> parameters)
    {
        if (parameters.ContainsKey("END_EVENT") &&
            !RecipeManager.IsInstanceNull &&
            !string.IsNullOrEmpty(RecipeManager.Instance.LastRecipeName))
        {
            // END_EVENT is unboxed as an int before the enum cast, so it must have been stored as
            // an int. It is read only when a last recipe name is recorded, and only FINISHED hides
            // the food objects and window.
            RecipeManager.eEndEvents endEvent = (RecipeManager.eEndEvents)(int)parameters["END_EVENT"];
            if (endEvent == RecipeManager.eEndEvents.FINISHED)
            {
                m_FoodObjects.SetActive(false);
                m_Window.SetActive(false);
            }
        }
    }
}
