/*
 * Builds a sandwich in a bowl-style controller. On Start it shows every ingredient layer, then
 * places the bread chosen in the step nicknamed BreadSelection under the bottom anchor. Special
 * ingredients are loaded by id from a fixed asset path, and their add and remove events go to the
 * ingredient layer controller. The base placement step is skipped.
 */
using UnityEngine;
using RecipeData;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Content controller for building a sandwich
/// </summary>
public class SandwichContentController : BowlContentController
{
    private const string BREAD_SELECTION_STEP_NICKNAME = "BreadSelection";
    private const string BREAD_DEFAULT = "BrownBread";
    private const string LAYER_PATH = "SpecialIngredient/IngredientLayer/Sandwich";
    private const string SANDWICH_CONTENTS_KEY = "SANDWICH_CONTENTS";

    [SerializeField]
    private IngredientLayerController m_IngredientLayerController = null;
    [SerializeField]
    private Transform m_BottomBreadAnchor = null;

    public Transform IngredientLayer
    {
        get {
            // Null when no layer controller is assigned.
            return ((null != m_IngredientLayerController) ? m_IngredientLayerController.transform : null);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Layers are shown before the bread is loaded, so a restart begins from a fully layered
        // state.
        ResetLayers();
        LoadContentFromBreadSelectionStep();
    }

    public void AddSpecialIngredientById(string ingredientId)
    {
        SpecialIngredient specialIngredient = LoadSpecialIngredient(ingredientId);
        // When loading yields null nothing is positioned or added.
        if (null != specialIngredient)
        {
            PositionSpecialIngredient(specialIngredient);
            AddSpecialIngredientObject(ingredientId, specialIngredient);
        }
    }

    public virtual void ResetLayers()
    {
        // Requires m_IngredientLayerController; unlike the add and remove forwards, this has no
        // null check.
        m_IngredientLayerController.ShowLayers();
    }

    /*
     * PROTECTED
     */
    protected override SpecialIngredient LoadSpecialIngredient(string ingredientType)
    {
        // The ingredient id is used as the asset name under LAYER_PATH.
        return RecipeAssetsLoader.LoadAssetItem<SpecialIngredient>(ingredientType, LAYER_PATH);
    }

    protected override void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {
        base.OnSpecialIngredientAdded(specialIngredient);

        if (null != m_IngredientLayerController)
        {
            m_IngredientLayerController.OnSpecialIngredientAdded(specialIngredient);
        }
    }

    protected override void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {
        base.OnSpecialIngredientRemoved(specialIngredient);

        if (null != m_IngredientLayerController)
        {
            m_IngredientLayerController.OnSpecialIngredientRemoved(specialIngredient);
        }
    }

    /// <summary>
    /// Empty override, so the base class never moves special ingredients.
    /// </summary>
    protected override void PositionSpecialIngredient(SpecialIngredient specialIngredient)
    {
        // do nothing and override from base class
    }

    protected void HideLayers(float ratio)
    {
        // Passes the ratio straight through and, like ResetLayers, needs the layer controller
        // assigned.
        m_IngredientLayerController.HideLayers(ratio);
    }

    /*
     * PRIVATE
     */
    private void LoadContentFromBreadSelectionStep()
    {
        // The cast yields null when the step is missing or of another type, and then no bread is
        // added.
        AddToAnchorsRecipeStep step = RecipeManager.Instance.Recipe.GetRecipeStep(BREAD_SELECTION_STEP_NICKNAME) as AddToAnchorsRecipeStep;
        if (null != step)
        {
            List<string> itemNames = step.AddedItems.Keys.ToList();
            if (itemNames != null && itemNames.Count > 0)
            {
                // we only care about the first one in the list ("shouldn't be more than 1 bottom part anyway)
                GameObject breadPart = LoadItemFromAddToAnchorsStep(step, itemNames[0]) as GameObject;
                // The "as" cast leaves null when the asset is not a GameObject, and
                // AddItemToBreadAnchor ignores null.
                AddItemToBreadAnchor(breadPart);
            }
        }
    }

    private void AddItemToBreadAnchor(GameObject item)
    {
        if (null != item)
        {
            // Parenting keeps the world position, so local position and rotation are zeroed to
            // snap the bread onto the anchor.
            item.transform.parent = m_BottomBreadAnchor;
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
        }
    }

    private object LoadItemFromAddToAnchorsStep(AddToAnchorsRecipeStep step, string itemName)
    {
        // Returns null when the step is null or the name is empty, otherwise whatever the loader
        // gives for the step's type and prefab path.
        return ((null != step) && !string.IsNullOrEmpty(itemName)) ? RecipeAssetsLoader.LoadAssetItem(step.ItemType, itemName, step.ItemPrefabPath) : null;
    }
}
