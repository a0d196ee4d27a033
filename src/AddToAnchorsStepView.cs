/*
 * Lets the player fill scene anchors with items picked from a tray. When the view loads, it
 * registers the anchor container; when item display starts, it collects the scene anchors whose
 * type matches the step. A tray tap fills the first free anchor, or every anchor when one item is
 * used for all. A drop fills the anchor under the item. Once no anchor is free, the next button
 * appears, and finishing the step sends the last selected item id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Closed, non-generic form; Unity cannot attach a generic MonoBehaviour as a component.
/// </summary>
public class AddToAnchorsStepView : AddToAnchorsStepView<AddToAnchorsRecipeStep> { }

public class AddToAnchorsStepView<T> : RecipeStepView<T>, IBakingTrayListener where T : AddToAnchorsRecipeStep
{
    public enum eStepPromptEvent
    {
        Choose
    }

    /// <summary>
    /// Sent from OnStepFinish with the last selected item id as payload.
    /// </summary>
    public const string EVENT_ANCHOR_ITEM_FINALIZED = "ANCHOR_ITEM_FINALIZED";

    protected const string ANCHOR_CONTAINER_TAG = "AnchorObject";
    protected const bool DISPLAY_INGREDIENT_FROM_RIGHT = true;
    protected const string CHOOSE = "Choose";

    public AudioClip[] m_RandomItemSetSFX; // To be used to play when ingredient is added.

    /// <summary>
    /// Round-robin cursor into m_Anchors, used only when no anchor is free; Reset sets it back to
    /// 0.
    /// </summary>
    protected int m_CurrentAnchorId;
    protected List<RecipeItemAnchor> m_Anchors = new List<RecipeItemAnchor>();
    /// <summary>
    /// Gets the custom scene setup.
    /// </summary>
    /// <value>The custom scene setup.</value>
    protected AddToAnchorsSceneSetup CustomSceneSetup
    {
        get { return SceneSetup as AddToAnchorsSceneSetup; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_Anchors != null)
        {
            m_Anchors.Clear();
            m_Anchors = null;
        }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);

        // The container is found through the step component tagged AnchorObject, and it is
        // registered only when both it and the scene setup's anchor exist.
        RecipeItem bowl = RecipeManager.Instance.GetRecipeItem(m_RecipeStep.RetrieveComponentIDByTag(ANCHOR_CONTAINER_TAG));

        if (CustomSceneSetup != null)
        {
            Transform t = CustomSceneSetup.m_AnchorContainerAnchor;
            if (bowl != null && t != null)
            {
                RegisterRecipeItem(bowl, t.position, t.localScale, DISPLAY_INGREDIENT_FROM_RIGHT, true);
            }
        }
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        if (m_TrayController != null)
        {
            m_TrayController.OpenTray();
        }
        else
        {
            Debug.LogError("m_TrayController is null.", gameObject);
        }

        m_RecipeStep.CurrentPromptKey = CHOOSE;
        ResumePrompt();
    }

    protected override void OnStepFinish()
    {
        SendEvent(EVENT_ANCHOR_ITEM_FINALIZED, m_RecipeStep.SelectedItem);
        base.OnStepFinish();
    }

    protected override void OnItemDisplayStarted()
    {
        base.OnItemDisplayStarted();
        // FindAnchors appends, so anchors collected earlier stay in the list.
        FindAnchors();
    }

    protected override void LoadTray()
    {
        base.LoadTray();
        if (m_TrayController != null)
        {
            // Makes this view receive the tray's tap, drag and drop callbacks.
            m_TrayController.TrayListener = this;
        }
    }

    protected override void Reset()
    {
        //Here would unload the step setup.
        base.Reset();

        // Anchors are searched for again only when the list is empty, which avoids duplicate
        // entries; each anchor's item is then destroyed.
        if (m_RecipeStep.RemoveAnchorItemOnReset)
        {
            // Must keep track of anchor objects for reset.
            // Since they are spawned after the recipe continues.
            if (m_Anchors == null || m_Anchors.Count == 0)
            {
                FindAnchors();
            }

            for (int i = 0; i < m_Anchors.Count; i++)
            {
                if (m_Anchors[i] != null)
                {
                    m_Anchors[i].RemoveItem();
                }
            }
        }

        ResumePrompt();
        m_CurrentAnchorId = 0;
    }

    protected virtual void RegisterToRecipeManager(string id, object item)
    {
        RecipeManager.Instance.RegisterRecipeItem(id, item);
    }

    protected virtual void UnregisterToRecipeManager(string id, object item)
    {
        RecipeManager.Instance.UnregisterRecipeItem(id, item);
    }

    protected virtual void LoadAndPlaceItem(ItemContainer itemContainer, RecipeItemAnchor anchor)
    {
        if (anchor != null)
        {
            // Unregistering uses the anchor's current id and item before they are removed. If the
            // new item fails to load, the anchor stays empty and nothing is registered.
            if (m_RecipeStep.AddToRecipeManager)
            {
                UnregisterToRecipeManager(anchor.ItemId, anchor.Item);
            }

            RemoveItem(anchor.ItemId); // To fix item sticking.
            anchor.RemoveItem();

            object item = LoadItem(itemContainer.m_ItemId);
            if (item != null)
            {
                anchor.SetItem(itemContainer.m_ItemId, item);
                OnItemSetToAnchor(itemContainer.m_ItemId);

                AddItem(anchor.ItemId); // To fix item sticking.

                if (m_RecipeStep.AddToRecipeManager)
                {
                    RegisterToRecipeManager(itemContainer.m_ItemId, item);
                }
            }
        }
    }

    protected virtual void OnItemSetToAnchor(string itemID)
    {
        if (m_RandomItemSetSFX != null && m_RandomItemSetSFX.Length > 0)
        {
            // Integer Random.Range excludes its maximum, so the index always lies within the
            // array.
            int index = UnityEngine.Random.Range(0, m_RandomItemSetSFX.Length);
            if (null != m_RandomItemSetSFX[index])
            {
                AudioManager.Instance.PlaySFX(m_RandomItemSetSFX[index]);
            }
        }

        // SelectedItem holds the most recently placed item id; the next button appears once no
        // found anchor is free.
        m_RecipeStep.SelectedItem = itemID;

        if (AreAnchorsFull())
        {
            ShowNextButton();
        }
    }

    protected virtual void FindAnchors()
    {
        // Collects active anchors in loaded scenes and keeps only those whose AnchorType matches
        // the step.
        RecipeItemAnchor[] anchors = (RecipeItemAnchor[])FindObjectsOfType(typeof(RecipeItemAnchor));
        foreach (var anchor in anchors)
        {
            if (anchor.AnchorType == m_RecipeStep.AnchorType)
            {
                m_Anchors.Add(anchor);
            }
        }
    }

    protected virtual RecipeItemAnchor FindAvailableAnchor()
    {
        for (int i = 0; i < m_Anchors.Count; i++)
        {
            if (m_Anchors[i] != null && m_Anchors[i].IsAvailable)
            {
                return m_Anchors[i];
            }
        }

        // When every anchor is full, the cursor cycles: with three anchors and the cursor at 3, it
        // resets to 0, anchor 0 is returned and refilled, and the cursor moves to 1.
        if (m_CurrentAnchorId >= m_Anchors.Count)
        {
            m_CurrentAnchorId = 0;
        }

        return m_Anchors[m_CurrentAnchorId++];
    }

    protected virtual bool AreAnchorsFull()
    {
        // Null entries are skipped, so an empty list counts as full.
        for (int i = 0; i < m_Anchors.Count; i++)
        {
            if (m_Anchors[i] != null && m_Anchors[i].IsAvailable)
            {
                return false;
            }
        }

        return true;
    }

    protected virtual object LoadItem(string itemName)
    {
        if (!string.IsNullOrEmpty(itemName))
        {
            return RecipeAssetsLoader.LoadAssetItem(m_RecipeStep.ItemType, itemName, m_RecipeStep.ItemPrefabPath);
        }

        return null;
    }

    protected virtual bool CheckAndSetOverAnchor(ItemContainer itemContainer)
    {
        for (int i = 0; i < m_Anchors.Count; i++)
        {
            if (m_Anchors[i] != null)
            {
                // The container's z is set to the anchor's, so only x and y decide the test; the
                // first anchor whose box collider contains that point receives the item.
                BoxCollider m_AnchorCollider = m_Anchors[i].GetComponent<BoxCollider>();

                Vector3 containerPos = itemContainer.transform.position;
                containerPos.z = m_Anchors[i].transform.position.z;
                if (m_AnchorCollider.bounds.Contains(containerPos))
                {
                    LoadAndPlaceItem(itemContainer, m_Anchors[i]);
                    return true;
                }
            }
        }

        return false;
    }

    protected virtual void AddToAllAnchors(ItemContainer itemContainer)
    {
        foreach (var anchor in m_Anchors)
        {
            LoadAndPlaceItem(itemContainer, anchor);
        }
    }

    #region Validation

    protected override bool HasCompletedSpecialOrderRequest()
    {
        AddToAnchorsRecipeStep addToAnchorsRecipeStep = m_RecipeStep as AddToAnchorsRecipeStep;
        // A step of another type, or one with no special order values, passes; otherwise the
        // selected item must be among the requested values.
        if (addToAnchorsRecipeStep == null)
        {
            return true;
        }

        List<string> specialOrderRequestValues = GetSpecialOrderRequestValues();
        if (specialOrderRequestValues == null || specialOrderRequestValues.Count == 0)
        {
            return true;
        }

        return specialOrderRequestValues.Contains(addToAnchorsRecipeStep.SelectedItem);
    }

    #endregion

    #region Bowl Tray Events

    public virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
        if (m_RecipeStep.UseSameItemForAllAnchors)
        {
            AddToAllAnchors(itemContainer);
        }
        else
        {
            LoadAndPlaceItem(itemContainer, FindAvailableAnchor());
        }
        ResumePrompt();
    }

    public virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }

    public virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
        // A drop outside every anchor highlights the currently selected item in the tray.
        if (!CheckAndSetOverAnchor(itemContainer) && m_TrayController != null)
        {
            m_TrayController.HighlightItem(m_RecipeStep.SelectedItem);
        }
        ResumePrompt();
    }
    #endregion Bowl Tray Events
}
