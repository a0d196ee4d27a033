/*
 * Runs the zoomed-in recipe card table: four card buttons that stay disabled until Refresh, and a
 * notification handler that turns a card press into either a store visit or the chosen recipe.
 * OnBegin decides which popup or interstitial shows first. The real begin work lives in Refresh,
 * which is also hooked to an initialization event so a held-back start can resume later. OnEnd
 * undoes Refresh and clears the context's parameters, and GetNextStateId always leads to the zoom
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to control the recipe card selection. This corresponds to the cards that appear when zoomed in into the cafeteria
/// </summary>
public class CafeteriaRecipeCardSelectionState : CafeteriaState
{
    private const string STOP_ANIMATION = "Stop";
    private const string PLAY_ANIMATION = "PlateHover";
    private const string DONE = "Done";

    [Header("Recipe Buttons")]

    [SerializeField]
    protected RecipeCardButton m_SandwichButton = null;
    [SerializeField]
    protected RecipeCardButton m_KebabsButton = null;
    [SerializeField]
    protected RecipeCardButton m_CupcakeButton = null;
    [SerializeField]
    protected RecipeCardButton m_SoupButton = null;

    [Header("Others")]
    [SerializeField]
    private MainMenuUIController m_MainMenuUIController;

    [SerializeField]
    private Renderer m_BackgroundRenderer;

    protected override void Awake()
    {
        base.Awake();

        // Cards start inert so they cannot be tapped before the state reaches Refresh.
        ToggleActivity(false);
    }
    
    /// <summary>
    /// Inits this state
    /// </summary>
    public override void Init()
    {
        // Forces the background fully opaque while keeping its color.
        if (m_BackgroundRenderer != null)
        {
            Color col = m_BackgroundRenderer.material.color;
            col.a = 1;
            m_BackgroundRenderer.material.color = col;
        }
        
        base.Init();

        // Removing before adding keeps a single subscription even if Init runs more than once.
        SwrveComponent.m_OnSwrveInitialized -= Refresh;
        SwrveComponent.m_OnSwrveInitialized += Refresh;

        m_CafeteriaContext.ToughtBubble.gameObject.SetActive(false);

        m_CafeteriaContext.NorleRiaAnimation.Play("idle_zoom", null, null, null, 0f, WrapMode.Loop);
    }

    /// <summary>
    /// Begins this State
    /// </summary>
    public override void OnBegin()
    {
        if (m_CafeteriaContext.m_Parameters.ContainsKey("LAUNCH_ACTIVATED"))
        {
            // When the rate popup shows, nothing more happens here, so the cards stay disabled
            // until something calls Refresh, such as the initialization event.
            if (!RateThisAppManager.Instance.TriggerPopup())
            {
                if (SalePopupView.ShowSaleInCurrentCountry() && !NorleRiaLockableItem.IsPackUnlocked("UnlockAll"))
                {
                    FlowManager.Instance.TriggerAction("GO_TO_SALE_POPUP");
                }
                else
                {
                    // only show an ad once the player has completed a full game loop.
                    if (SaveManager.Instance.CompletedGameLoop)
                    {
                        CBWrapper.ShowInterstitial("Launch");
                    }

                    Refresh();
                }
            }
        }
        else
        {
            // Finishing a full recipe cycle marks the game loop complete before showing an
            // interstitial. The home button path shows one only once a loop has been completed.
            if (m_CafeteriaContext.FullCycle)
            {
                SaveManager.Instance.CompletedGameLoop = true;
                CBWrapper.ShowInterstitial("MainMenu");
            }
            else if (m_CafeteriaContext.InGameHomeButton)
            {
                if (SaveManager.Instance.CompletedGameLoop)
                {
                    CBWrapper.ShowInterstitial("HomeButton");
                }
            }


            Refresh();
        }
    }

    /// <summary>
    /// Ends this State
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
        SwrveComponent.m_OnSwrveInitialized -= Refresh;

        m_MainMenuUIController.Hide();
        ToggleActivity(false);

        // Clearing the parameters keeps one-off keys such as LAUNCH_ACTIVATED from changing the
        // next OnBegin.
        m_CafeteriaContext.m_Parameters.Clear();
    }

    public override string GetNextStateId()
    {
        return eCafeteriaStateId.ZOOM_STATE;
    }

    /// <summary>
    /// refreshes this state
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        ToggleActivity(true);

        // The base begin runs here rather than in OnBegin, so it is delayed along with the cards
        // whenever a popup holds the start back.
        base.OnBegin();

        m_MainMenuUIController.Show();

    }

    #region Callbacks

    private void CardSelected(RecipeCardButton button)
    {
        // A locked card with no free or trial runs opens the store for that recipe's product
        // instead of selecting it.
        if (!GenericFunctions.CheckRecipeUnlockedFreeOrTrialRunsAvailable(button.m_RecipeName))
        {
            string product = GenericFunctions.MapRecipeNameToProductId(button.m_RecipeName);
  
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("Product", product);

            FlowManager.Instance.TriggerAction("GO_TO_INFO_STORE", parameters);
        }
        else
        {
            // Setting SelectedFood also loads that food into the thought bubble. The state then
            // ends, and GetNextStateId names the zoom state as next.
            m_CafeteriaContext.SelectedFood = button.m_RecipeName;
            m_CafeteriaContext.Zoom = DONE;
            StartEndPhase(null);
        }
    }

    #endregion

    /// <summary>
    /// Toggles Activity of Buttons
    /// </summary>
    /// <param name="active"></param>
    private void ToggleActivity(bool active = false)
    {
        // Each of the four buttons must be assigned and carry a BoxCollider, or this throws.
        m_SandwichButton.gameObject.GetComponent<BoxCollider>().enabled = active;
        m_KebabsButton.gameObject.GetComponent<BoxCollider>().enabled = active;
        m_CupcakeButton.gameObject.GetComponent<BoxCollider>().enabled = active;
        m_SoupButton.gameObject.GetComponent<BoxCollider>().enabled = active;

        if (active)
        {
            PlayAnimation(m_SandwichButton);
            PlayAnimation(m_KebabsButton);
            PlayAnimation(m_CupcakeButton);
            PlayAnimation(m_SoupButton);
        }
        else
        {
            m_SandwichButton.GetComponentInChildren<Animation>().Play(STOP_ANIMATION);
            m_KebabsButton.GetComponentInChildren<Animation>().Play(STOP_ANIMATION);
            m_CupcakeButton.GetComponentInChildren<Animation>().Play(STOP_ANIMATION);
            m_SoupButton.GetComponentInChildren<Animation>().Play(STOP_ANIMATION);
        }
    }

    /// <summary>
    /// Gives random bounce time on selection creen cards (for visual effect)
    /// </summary>
    /// <param name="button"></param>
    private void PlayAnimation(RecipeCardButton button)
    {
        string recipe = button.m_RecipeName;

        // Only free or unlocked recipes get the hover animation here.
        if (GenericFunctions.IsPackFree(GenericFunctions.MapRecipeNameToProductId(recipe)) || NorleRiaLockableItem.IsPackUnlocked(GenericFunctions.MapRecipeNameToProductId(recipe)))
        {
            Animation animation = button.GetComponentInChildren<Animation>();

            if (animation != null)
            {
                animation.Play(PLAY_ANIMATION);
                // Starting at a random point in the clip keeps the cards out of step: with a 2
                // second clip, each card starts somewhere between 0 and 2 seconds. Random is
                // qualified because System is also imported.
                animation[PLAY_ANIMATION].time = UnityEngine.Random.Range(0F, animation[PLAY_ANIMATION].length);
            }
        }
    }
    
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Buttons are checked in order and only the first one fired is handled; unassigned buttons
        // are skipped.
        if (m_SandwichButton != null && m_SandwichButton.IsFired(subject, args))
        {
            CardSelected(m_SandwichButton);
        }
        else if (m_KebabsButton != null && m_KebabsButton.IsFired(subject, args))
        {
            CardSelected(m_KebabsButton);
        }
        else if (m_CupcakeButton != null && m_CupcakeButton.IsFired(subject, args))
        {
            CardSelected(m_CupcakeButton);
        }
        else if (m_SoupButton != null && m_SoupButton.IsFired(subject, args))
        {
            CardSelected(m_SoupButton);
        }
    }
}
