/*
 * Holds one ingredient's data parsed from a dictionary of string attributes: category, intensity,
 * a unit-to-millilitre factor and three RGBA colours. The constructor runs the virtual
 * InitIngredients before recording the single-item flag, and the parsed values are exposed through
 * read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Ingredient
{
    /// <summary>
    /// Value of m_UnitToMl when the attributes give no UnitToMl.
    /// </summary>
    public const float DEFAULT_ML_TO_UNIT_CONVERSION = 50f;

    protected string m_IngredientType;
    protected BakingEnums.eIngredientCategory m_IngredientCategory;
    protected Color m_Tint;
    protected Color m_HighlightTint;
    protected Color m_OutlineTint;
    protected float m_Intensity;
    protected bool m_IsSingleItem;

    protected float m_UnitToMl = DEFAULT_ML_TO_UNIT_CONVERSION;

    public Ingredient(string key, Dictionary<string, string> attributesList, bool isSingleItem = false)
    {
        InitIngredients(key, attributesList);
        m_IsSingleItem = isSingleItem;
    }

    public string IngredientType { get { return m_IngredientType; } }
    public BakingEnums.eIngredientCategory IngredientCategory { get { return m_IngredientCategory; } }
    public Color Tint { get { return m_Tint; } }
    public Color HighlightTint { get { return m_HighlightTint; } }
    public Color OutlineTint { get { return m_OutlineTint; } }
    public float Intensity { get { return m_Intensity; } }
    public float UnitToMl { get { return m_UnitToMl; } }
    public bool IsSingleItem { get { return m_IsSingleItem; } }
    

    protected virtual void InitIngredients(string key, Dictionary<string, string> attributesList)
    {
        
        m_IngredientType = key;
        // The category must match an enum member name exactly, since Enum.IsDefined compares names
        // case-sensitively; an unknown or missing category becomes OTHER and logs an error.
        if (attributesList.ContainsKey("Category"))
        {
            if(Enum.IsDefined(typeof(BakingEnums.eIngredientCategory) , attributesList["Category"]))
            {
                m_IngredientCategory = (BakingEnums.eIngredientCategory)Enum.Parse(typeof(BakingEnums.eIngredientCategory), attributesList["Category"]);
            }
            else
            {
                m_IngredientCategory=BakingEnums.eIngredientCategory.OTHER;
                Debug.LogError("the provided category " + attributesList["Category"] + " of ingredient " + key.ToString() + " is not valid as it is not defined");
            }
        }
        else
        {
            m_IngredientCategory = BakingEnums.eIngredientCategory.OTHER;
            Debug.LogError(" The ingredient must have a category ");
        }

        if (attributesList.ContainsKey("Intensity"))
        {
            // float.Parse uses the invariant culture and throws on bad text; a missing intensity
            // defaults to 1.
            m_Intensity = float.Parse(attributesList["Intensity"], CultureInfo.InvariantCulture);
        }
        else
        {
            m_Intensity = 1;
            Debug.LogWarning(" The ingredient doesn't have an intensity");
        }

        if (attributesList.ContainsKey("UnitToMl"))
        {            
            // Parsed with the invariant culture; bad text throws and the constructor fails.
            m_UnitToMl = float.Parse(attributesList["UnitToMl"], CultureInfo.InvariantCulture);
        }

        // A missing colour attribute leaves that tint at default(Color), all channels zero.
        if (attributesList.ContainsKey("Color"))
        {
            m_Tint = InitColorArray(attributesList["Color"]);
        }
        if (attributesList.ContainsKey("HighlightColor"))
        {
            m_HighlightTint = InitColorArray(attributesList["HighlightColor"]);
        }
        if (attributesList.ContainsKey("OutlineColor"))
        {
            m_OutlineTint = InitColorArray(attributesList["OutlineColor"]);
        }
    }

    protected virtual Color32 InitColorArray(string colorAttribute)
    {
        List<string> strValues = new List<string>();

        if (!string.IsNullOrEmpty(colorAttribute))
        {
            // Expects "r,g,b,a" with bytes 0 to 255; e.g. "255,128,0,255" becomes a Color32 that
            // converts to roughly (1, 0.5, 0, 1) when assigned to a Color field.
            string[] attributes = colorAttribute.Split(',');

            strValues = attributes.ToList();
        }
        
        if (strValues != null)
        {
            if (strValues.Count == 4)
            {
                // byte.Parse uses the current culture and throws on non-numeric text or values
                // above 255.
                byte colorRed = byte.Parse(strValues[0]);
                byte colorGreen = byte.Parse(strValues[1]);
                byte colorBlue = byte.Parse(strValues[2]);
                byte colorAlpha = byte.Parse(strValues[3]);

                return new Color32(colorRed, colorGreen, colorBlue, colorAlpha);
            }
        }
        // Empty text or any count other than four gives opaque white.
        return new Color32(255, 255, 255, 255);
    }

}
