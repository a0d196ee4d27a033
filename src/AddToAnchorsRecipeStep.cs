/*
 * Reads the settings of an anchor-placement step from the XML attributes of its SecurityElement.
 * These are: the anchor type to match, the item type and prefab path used to load items, whether
 * placed items go to RecipeManager, whether Reset removes them, and whether one choice fills every
 * anchor. The step view reads these through the properties, and SelectedItem is the only writable
 * one.
 */
using System;
using System.Security;
using UnityEngine;

public class AddToAnchorsRecipeStep : RecipeStep
{
    // XML tags.
    protected const string ANCHOR_TYPE_TAG = "anchorType";
    protected const string ITEM_TYPE_TAG = "itemType";
    protected const string RECIPE_MANAGER_TYPE_TAG = "addToRecipeManager";
    protected const string ITEM_PREFAB_PATH_TAG = "itemPrefabPath";
    protected const string REMOVE_ITEM_ON_RESET_TAG = "removeItemOnReset";
    protected const string USE_SAME_ITEM_FOR_ALL_ANCHORS_ATTRIBUTE_KEY = "useSameItemForAllAnchors";
    // Recipe step parameters.
    protected string m_AnchorType;
    protected Type m_ItemType;
    protected bool m_AddToRecipeManager;
    protected bool m_UseSameItemForAllAnchors;
    protected string m_ItemPrefabPath = string.Empty;
    protected bool m_RemoveAnchorItemOnReset = true;
    protected string m_SelectedItem = string.Empty;

    public AddToAnchorsRecipeStep(SecurityElement child) : base(child) { }

    public string AnchorType
    {
        get { return m_AnchorType; }
    }

    public Type ItemType
    {
        get { return m_ItemType; }
    }

    public bool AddToRecipeManager
    {
        get { return m_AddToRecipeManager; }
    }

    public string ItemPrefabPath
    {
        get { return m_ItemPrefabPath; }
    }

    public bool RemoveAnchorItemOnReset
    {
        get { return m_RemoveAnchorItemOnReset; }
    }

    public string SelectedItem
    {
        get { return m_SelectedItem; }
        set { m_SelectedItem = value; }
    }

    public bool UseSameItemForAllAnchors
    {
        get { return m_UseSameItemForAllAnchors; }
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        // Reset.
        m_AnchorType = null;
        // Anchor type and item type are cleared before parsing, so an absent attribute leaves them
        // null; the other fields keep their current values.
        m_ItemType = null;

        // Parameters.
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(ANCHOR_TYPE_TAG))
            {
                m_AnchorType = child.Attribute(ANCHOR_TYPE_TAG);
            }

            if (child.Attributes.ContainsKey(ITEM_TYPE_TAG))
            {
                // Type.GetType returns null when the name cannot be resolved, which leaves
                // ItemType null.
                m_ItemType = Type.GetType(child.Attribute(ITEM_TYPE_TAG));
            }

            if (child.Attributes.ContainsKey(RECIPE_MANAGER_TYPE_TAG))
            {
                // bool.Parse accepts only true or false, ignoring case, and throws on anything
                // else. The last attribute uses TryParse instead, which yields false for a bad
                // value.
                m_AddToRecipeManager = bool.Parse(child.Attribute(RECIPE_MANAGER_TYPE_TAG));
            }

            if (child.Attributes.ContainsKey(ITEM_PREFAB_PATH_TAG))
            {
                m_ItemPrefabPath = child.Attribute(ITEM_PREFAB_PATH_TAG);
            }

            if (child.Attributes.ContainsKey(REMOVE_ITEM_ON_RESET_TAG))
            {
                m_RemoveAnchorItemOnReset = bool.Parse(child.Attribute(REMOVE_ITEM_ON_RESET_TAG));
            }

            if (child.Attributes.ContainsKey(USE_SAME_ITEM_FOR_ALL_ANCHORS_ATTRIBUTE_KEY))
            {
                string isTrue = child.Attribute(USE_SAME_ITEM_FOR_ALL_ANCHORS_ATTRIBUTE_KEY);
                bool.TryParse(isTrue, out m_UseSameItemForAllAnchors);
            }
        }
    }
}
