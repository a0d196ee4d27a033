using System.Text;

/// <summary>
/// The game's shared enums (recipe component types, ingredient units and categories) and the
/// conversion between asset names (CapitalizedCamelCase, e.g. "BrownSugar") and enum-style names
/// (UPPER_SNAKE, e.g. "BROWN_SUGAR") used for localization keys, flow actions and enum parsing.
/// </summary>
public static class BakingEnums
{
    /// <summary>
    /// Type of a recipe component (XML Component@type); EnumToAssetName gives the prefab folder.
    /// </summary>
    public enum eComponentTypes
    {
        BOWL,
        DESSERT,
        APPLIANCE_TOOL,
        RECIPE_ITEM,
        INGREDIENT
    }

    /// <summary>
    /// Unit of an ingredient quantity (XML quantity@type). UNIT counts pieces; DROP counts drops of
    /// food colouring.
    /// </summary>
    public enum eIngredientUnit
    {
        UNIT,
        DROP
    }

    /// <summary>
    /// Category of an ingredient (Ingredients.xml attribute "Category").
    /// </summary>
    public enum eIngredientCategory
    {
        OTHER,
        LIQUID,
        SOLID,
        POWDER
    }

    /// <summary>
    /// CapitalizedCamelCase asset name to UPPER_SNAKE: "AddIngredientsRecipeStep" gives
    /// "ADD_INGREDIENTS_RECIPE_STEP", "Start" gives "START", "DisplayCompleted" gives
    /// "DISPLAY_COMPLETED". A word starts at a capital that follows a lower-case letter or a digit,
    /// or at the last capital of an acronym ("RGBColor" gives "RGB_COLOR"). Text that is already
    /// upper case keeps its words; spaces become underscores. Null or empty gives empty.
    /// </summary>
    public static string AssetNameToEnum(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder(assetName.Length + 8);
        for (int i = 0; i < assetName.Length; i++)
        {
            char current = assetName[i];
            if (current == ' ' || current == '_' || current == '-')
            {
                if (builder.Length > 0 && builder[builder.Length - 1] != '_')
                {
                    builder.Append('_');
                }
                continue;
            }

            if (char.IsUpper(current) && builder.Length > 0 && builder[builder.Length - 1] != '_')
            {
                char previous = assetName[i - 1];
                bool nextIsLower = i + 1 < assetName.Length && char.IsLower(assetName[i + 1]);
                if (char.IsLower(previous) || char.IsDigit(previous) || (char.IsUpper(previous) && nextIsLower))
                {
                    builder.Append('_');
                }
            }

            builder.Append(char.ToUpperInvariant(current));
        }

        return builder.ToString().TrimEnd('_');
    }

    /// <summary>
    /// The inverse of AssetNameToEnum: UPPER_SNAKE to CapitalizedCamelCase, "APPLIANCE_TOOL" gives
    /// "ApplianceTool" and "BOWL" gives "Bowl". Null or empty gives empty.
    /// </summary>
    public static string EnumToAssetName(string enumName)
    {
        if (string.IsNullOrEmpty(enumName))
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder(enumName.Length);
        string[] words = enumName.Split('_');
        foreach (string word in words)
        {
            if (word.Length == 0)
            {
                continue;
            }
            builder.Append(char.ToUpperInvariant(word[0]));
            builder.Append(word.Substring(1).ToLowerInvariant());
        }

        return builder.ToString();
    }
}
