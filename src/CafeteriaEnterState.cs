/*
 * Picks where the cafeteria goes on entry and switches straight to that state within OnBegin.
 * FromWhichScene reads the context's parameters and the previous view to classify the entry. Along
 * the way it resets the special order's requests or sets the InGameHomeButton or FullCycle flag
 * that later states read. The switch then starts music, trims the lunchbox gallery or snaps the
 * camera, and stores the next state id that GetNextStateId also returns.
 */
using UnityEngine;

/// <summary>
/// Controls The transition from Recipe Selection to Zoomed into the Recipe Selection Table
/// </summary>
public class CafeteriaEnterState : CafeteriaState
{
    private const string SCHOOL_YARD = "SCHOOL_YARD";
    private const string FINISHED_RECIPE = "FinishedRecipe";

    [TypeSafeEnum(typeof(eCafeteriaStateId))]
    private string m_NextState = string.Empty;

    [SerializeField]
    private LunchboxGalleryController m_LunchBoxGalleryController = null;

    [SerializeField]
    [Header("Zoom Info: Recipe Card Selection")]
    [Tooltip("This needs to be the same as in the zoom state for RecipeCardSelection.")] private Transform m_ZoomLocation = null;

    [SerializeField]
    [Tooltip("This needs to be the same as in the zoom state for RecipeCardSelection.")] private float m_Size = 192.0f;

    /// <summary>
    /// Begins this State
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        switch (FromWhichScene())
        {
            case SCHOOL_YARD:
                m_CafeteriaContext.PlayMusic();
                m_NextState = eCafeteriaStateId.ENTERFROMCLASSROOM_STATE;
                break;
            case FINISHED_RECIPE:

                if (null != m_LunchBoxGalleryController)
                {
                    // A negative index falls back to the last gallery item: with index -1 and five
                    // items, item 4 is removed.
                    int itemIndex = RecipeManager.m_GalleryItemIndex < 0 ? GalleryItemManager.Instance.GalleryItems.Count - 1 : RecipeManager.m_GalleryItemIndex;
                    
                    m_LunchBoxGalleryController.RemoveItemByAddedIndex(itemIndex);
                }

                m_NextState = eCafeteriaStateId.GRABLUNCHBOX_STATE;
                break;
            default:
                m_CafeteriaContext.PlayMusic();
                // Jumps the camera straight to the card table with no zoom, so m_ZoomLocation must
                // be assigned for this branch.
                CafeteriaZoom.ForceCameraTo(m_Size, m_ZoomLocation.position);
                m_NextState = eCafeteriaStateId.RECIPECARDSELECTION_STATE;
                break;
        }

        m_CurrentContext.SetCurrentState(m_NextState);
    }

    /// <summary>
    /// Name of the next state. Mainly name change for readability.
    /// </summary>
    /// <returns> The next state Id </returns>
    public override string GetNextStateId()
    {
        return m_NextState;
    }

    private string FromWhichScene()
    {
        // A recipe end event counts only when a recipe manager exists and has a last recipe name.
        // Otherwise the entry is classified from the previous view's key, and m_Parameters must
        // already be assigned.
        if (m_CafeteriaContext.m_Parameters.ContainsKey("END_EVENT") && !RecipeManager.IsInstanceNull && !string.IsNullOrEmpty(RecipeManager.Instance.LastRecipeName))
        {
            RecipeManager.eEndEvents endEvent = (RecipeManager.eEndEvents)m_CafeteriaContext.m_Parameters["END_EVENT"];

            RecipeManager.Instance.Recipe.CurrentSpecialOrder.ResetRequests();
            if (endEvent == RecipeManager.eEndEvents.FINISHED)
            {
                return FINISHED_RECIPE;
            }
            else
            {
                // Any end event other than FINISHED returns empty, which falls to the default
                // branch in OnBegin.
                m_CafeteriaContext.InGameHomeButton = true;
                return string.Empty;
            }
        }
        else
        {
            m_CafeteriaContext.FullCycle = m_CafeteriaContext.m_Parameters.ContainsKey("FULL CYCLE");
            return FlowManager.Instance.FromViewKey;
        }
    }
}
