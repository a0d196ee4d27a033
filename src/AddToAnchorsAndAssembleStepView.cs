/*
 * Defines a recipe step that reads an optional assemblingType attribute on top of the anchor
 * step's own loading. It also defines a listener that passes recipe step events on to its base,
 * and a view type that binds the generic assemble view to this step. The step's text methods show
 * the first added item's key in bold once any item has been added.
 */
using System.Security;
using UnityEngine;

public class AddToAnchorsAndAssembleRecipeStep : AddToAnchorsRecipeStep
{
    protected const string ASSEMBLING_TYPE_TAG = "assemblingType";
    private string m_AssemblingType = string.Empty;

    public AddToAnchorsAndAssembleRecipeStep(SecurityElement child) : base(child)
    {
    }

    public string AssemblingType { get { return m_AssemblingType; } }

    public override string GetIngredientText()
    {
        // The loop returns on its first pass, so only the first entry of m_AddedItems is used;
        // with no entries the base ingredient text is returned.
        foreach(var item in m_AddedItems)
        {
            return SetTextToBold(item.Key);
        }

        return base.GetIngredientText();
    }
    public override string GetInstruction()
    {
        foreach (var item in m_AddedItems)
        {
            return SetTextToBold(item.Key);
        }

        return base.GetIngredientText();
    }
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        if ((child.Attributes != null) && child.Attributes.ContainsKey(ASSEMBLING_TYPE_TAG))
        {
            m_AssemblingType = child.Attribute(ASSEMBLING_TYPE_TAG);
        }
    }
}

public class AddToAnchorsAndAssembleRecipeStepListener : CommonRecipeStepListener
{ 
    public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter)
    {
        base.OnRecipeStepEvent<T>(stepView, recipeStep, eventName, parameter);

        if (null != stepView)
        {
            switch (eventName)
            {
                case "ADDED_TO_ANCHOR":
                    break;
            }
        }
    }
    private void OnItemAddedToAnchor(string itemId)
    {
    }
}

public class AddToAnchorsAndAssembleStepView : AddToAnchorsAndAssembleStepView<AddToAnchorsAndAssembleRecipeStep>
{
}
