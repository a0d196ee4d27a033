using System;
using System.Globalization;

/// <summary>
/// An amount of one ingredient in a recipe, a step or an ingredient object. Quantity is what is
/// left (pouring removes from it); InitialQuantity is the full amount asked for (additions raise
/// both).
/// </summary>
public class RecipeIngredient
{
    protected string m_IngredientType;
    protected float m_Quantity;
    protected float m_InitialQuantity;
    protected BakingEnums.eIngredientUnit m_QuantityUnit;

    public RecipeIngredient(string ingredientType, float quantity, BakingEnums.eIngredientUnit unit)
    {
        m_IngredientType = ingredientType;
        m_Quantity = quantity;
        m_InitialQuantity = quantity;
        m_QuantityUnit = unit;
    }

    /// <summary>
    /// The quantity text of the XML: a number ("2", "0.5") or a fraction ("1/2", "1 1/2").
    /// </summary>
    public RecipeIngredient(string ingredientType, string quantity, BakingEnums.eIngredientUnit unit)
        : this(ingredientType, ParseQuantity(quantity), unit)
    {
    }

    public string IngredientType
    {
        get { return m_IngredientType; }
    }

    public float Quantity
    {
        get { return m_Quantity; }
        set { m_Quantity = value; }
    }

    public float InitialQuantity
    {
        get { return m_InitialQuantity; }
    }

    public BakingEnums.eIngredientUnit QuantityUnit
    {
        get { return m_QuantityUnit; }
    }

    /// <summary>
    /// The current quantity written as a fraction for the recipe text, e.g. 1.5 gives "1 1/2".
    /// </summary>
    public string Fraction
    {
        get { return BakingUtils.ConvertFloatToFraction(m_Quantity); }
    }

    public void AddQuantity(float quantity)
    {
        m_Quantity += quantity;
        m_InitialQuantity += quantity;
    }

    public void RemoveQuantity(float quantity)
    {
        m_Quantity -= quantity;
    }

    /// <summary>
    /// Throws FormatException on text that is neither a number nor a fraction.
    /// </summary>
    private static float ParseQuantity(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            throw new FormatException("Empty ingredient quantity.");
        }

        float total = 0f;
        string[] parts = text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string part in parts)
        {
            int slash = part.IndexOf('/');
            if (slash > 0)
            {
                float numerator = float.Parse(part.Substring(0, slash), NumberStyles.Float, CultureInfo.InvariantCulture);
                float denominator = float.Parse(part.Substring(slash + 1), NumberStyles.Float, CultureInfo.InvariantCulture);
                total += numerator / denominator;
            }
            else
            {
                total += float.Parse(part, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
        return total;
    }
}
