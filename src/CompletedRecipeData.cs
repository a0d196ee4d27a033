/// <summary>
/// A finished recipe as the gallery keeps it: localized title, ingredient and instruction texts
/// with their headers, the special order it completed (or null) and the recipe name.
/// </summary>
public class CompletedRecipeData
{
    protected string m_RecipeTitle;
    protected string m_IngredientHeader;
    protected string m_Ingredients;
    protected string m_InstructionHeader;
    protected string m_Instructions;
    protected SpecialOrder m_SpecialOrder;
    protected string m_RecipeName;

    public CompletedRecipeData(string recipeTitle, string ingredientHeader, string ingredients, string instructionHeader, string instructions, SpecialOrder specialOrder, string recipeName)
    {
        m_RecipeTitle = recipeTitle;
        m_IngredientHeader = ingredientHeader;
        m_Ingredients = ingredients;
        m_InstructionHeader = instructionHeader;
        m_Instructions = instructions;
        m_SpecialOrder = specialOrder;
        m_RecipeName = recipeName;
    }

    public string RecipeTitle { get { return m_RecipeTitle; } }
    public string IngredientHeader { get { return m_IngredientHeader; } }
    public string Ingredients { get { return m_Ingredients; } }
    public string InstructionHeader { get { return m_InstructionHeader; } }
    public string Instructions { get { return m_Instructions; } }
    public SpecialOrder SpecialOrder { get { return m_SpecialOrder; } }
    public string RecipeName { get { return m_RecipeName; } }
}
