/*
 * Step data for threading onto a skewer. It reads an optional skewerPrefabPath attribute and
 * builds both its ingredient text and its instruction as a bold, comma-separated list of the
 * localized names of the added items.
 */
using System;
using System.Collections.Generic;
using System.Security;
public class ThreadingRecipeStep : RecipeStep
{
    protected const string SKEWER_OBJECT_PATH_TAG = "skewerPrefabPath";
    private string m_SkewerPrefabPath;
    public string SkewerPrefabPath
    {
        get
        {
            return this.m_SkewerPrefabPath;
        }
    }

    public ThreadingRecipeStep(SecurityElement child) : base(child)
    {
        
    }

    public override string GetIngredientText()
    {
        int listedCount = 0;
        string ingredientText = string.Empty;
        Dictionary<string, float>.Enumerator enumerator = this.m_AddedItems.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<string, float> current = enumerator.Current;
            // The key is "INGREDIENT_" followed by the enum name of the asset; the float amounts
            // are not used.
            string key = string.Format("{0}{1}", "INGREDIENT_", BakingEnums.AssetNameToEnum(current.Key));
            string localizedString = LocalizationManager.Instance.GetLocalizedString(key);
            ingredientText += localizedString;
            listedCount++;
            // The counter keeps a comma off the last name: two items give "A, B", and an empty
            // dictionary gives bold empty text.
            if (listedCount < this.m_AddedItems.Count)
            {
                ingredientText += ", ";
            }
        }
        return RecipeStep.SetTextToBold(ingredientText);
    }

    public override string GetInstruction()
    {
        return this.GetIngredientText();
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
        if (child.Attributes != null && child.Attributes.ContainsKey("skewerPrefabPath"))
        {
            this.m_SkewerPrefabPath = child.Attribute("skewerPrefabPath");
        }
    }

}
