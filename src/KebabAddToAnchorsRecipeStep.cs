/*
 * Extends the add-to-anchors step data with a second anchor type and a second item prefab path,
 * read from the anchorType2 and itemPrefabPath2 attributes of the step's XML element.
 */
using System;
using System.Security;
public class KebabAddToAnchorsRecipeStep : AddToAnchorsRecipeStep
{
    protected const string SECOND_ANCHOR_TYPE_TAG = "anchorType2";
    protected const string SECOND_ITEM_PREFAB_PATH_TAG = "itemPrefabPath2";
    protected string m_SecondAnchorType;
    protected string m_SecondItemPrefabPath = string.Empty;

    public string SecondAnchorType
    {
        get
        {
            return this.m_SecondAnchorType;
        }
    }

    public string SecondItemPrefabPath
    {
        get
        {
            return this.m_SecondItemPrefabPath;
        }
    }

    public KebabAddToAnchorsRecipeStep(SecurityElement child) : base(child)
    {
        
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
        // Cleared before parsing, so a step without anchorType2 has a null second anchor type; the
        // prefab path instead keeps its empty-string default when absent.
        this.m_SecondAnchorType = null;
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey("anchorType2"))
            {
                this.m_SecondAnchorType = child.Attribute("anchorType2");
            }
            if (child.Attributes.ContainsKey("itemPrefabPath2"))
            {
                this.m_SecondItemPrefabPath = child.Attribute("itemPrefabPath2");
            }
        }
    }
}
