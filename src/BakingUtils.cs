using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared by the bowls and steps: quantities per ingredient category, unit conversion,
/// average tints of a bowl's content, fractions for the recipe text and hierarchy look-ups.
/// </summary>
public static class BakingUtils
{
    /// <summary>
    /// Denominators a fraction is written with in the recipe text.
    /// </summary>
    private static readonly int[] FRACTION_DENOMINATORS = new int[] { 2, 3, 4, 8 };

    /// <summary>
    /// Sum of the amounts of the ingredients of one category. With convertToMillimeters the
    /// amounts are taken as recipe units of each ingredient (the unit the current recipe gives
    /// it) and converted; otherwise they are summed as they are. Unknown ingredients are skipped.
    /// </summary>
    public static float GetQuantity(Dictionary<string, float> ingredients, BakingEnums.eIngredientCategory category, bool convertToMillimeters)
    {
        float total = 0f;
        if (ingredients == null)
        {
            return total;
        }

        foreach (KeyValuePair<string, float> pair in ingredients)
        {
            if (IsOfCategory(pair.Key, category))
            {
                if (convertToMillimeters)
                {
                    BakingEnums.eIngredientUnit unit = BakingEnums.eIngredientUnit.UNIT;
                    Dictionary<string, RecipeIngredient> recipeIngredients = RecipeManager.Instance.CurrentRecipeIngredients;
                    if (recipeIngredients != null && recipeIngredients.ContainsKey(pair.Key))
                    {
                        unit = recipeIngredients[pair.Key].QuantityUnit;
                    }
                    total += ConvertToMillimiters(pair.Key, pair.Value, unit);
                }
                else
                {
                    total += pair.Value;
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Sum of the quantities of the recipe ingredients of one category, converted with each
    /// ingredient's own unit when convertToMillimeters is set.
    /// </summary>
    public static float GetQuantity(Dictionary<string, RecipeIngredient> ingredients, BakingEnums.eIngredientCategory category, bool convertToMillimeters)
    {
        float total = 0f;
        if (ingredients == null)
        {
            return total;
        }

        foreach (KeyValuePair<string, RecipeIngredient> pair in ingredients)
        {
            if (pair.Value != null && IsOfCategory(pair.Key, category))
            {
                total += convertToMillimeters ? ConvertToMillimiters(pair.Key, pair.Value.Quantity, pair.Value.QuantityUnit) : pair.Value.Quantity;
            }
        }
        return total;
    }

    /// <summary>
    /// Bowl amount of a recipe quantity: a UNIT is worth the ingredient's UnitToMl (50 when the
    /// ingredient table gives none); drops are kept as drops.
    /// </summary>
    public static float ConvertToMillimiters(string ingredientType, float quantity, BakingEnums.eIngredientUnit unit)
    {
        if (unit == BakingEnums.eIngredientUnit.UNIT)
        {
            return quantity * RecipeManager.Instance.GetIngredientUnitToMillimeter(ingredientType);
        }
        return quantity;
    }

    /// <summary>
    /// Tint of a mixture: the ingredient tints averaged by amount times intensity. Ingredients
    /// that lie in the bowl as pieces (special ingredients) colour it only as far as those pieces
    /// are mixed in. White when nothing tints.
    /// </summary>
    public static Color GetAverageTint(Dictionary<string, float> ingredients, Dictionary<string, List<SpecialIngredient>> specialIngredients)
    {
        Color sum = new Color(0f, 0f, 0f, 0f);
        float totalWeight = 0f;

        if (ingredients != null)
        {
            foreach (KeyValuePair<string, float> pair in ingredients)
            {
                Ingredient ingredient = GetIngredient(pair.Key);
                if (ingredient == null)
                {
                    continue;
                }

                float weight = pair.Value * ingredient.Intensity;
                if (specialIngredients != null && specialIngredients.ContainsKey(pair.Key) && specialIngredients[pair.Key].Count > 0)
                {
                    weight *= GetAverageMixedRatio(specialIngredients[pair.Key]);
                }

                if (weight > 0f)
                {
                    sum += ingredient.Tint * weight;
                    totalWeight += weight;
                }
            }
        }

        return totalWeight > 0f ? sum / totalWeight : Color.white;
    }

    /// <summary>
    /// Tint of a blended smoothie: every ingredient counts in full, and pieces whose ingredient is
    /// not in the amounts (pieces copied from another container) count as UnitToMl each.
    /// </summary>
    public static Color GetSmoothieAverageTint(Dictionary<string, float> ingredients, Dictionary<string, List<SpecialIngredient>> specialIngredients)
    {
        Color sum = new Color(0f, 0f, 0f, 0f);
        float totalWeight = 0f;

        if (ingredients != null)
        {
            foreach (KeyValuePair<string, float> pair in ingredients)
            {
                Ingredient ingredient = GetIngredient(pair.Key);
                if (ingredient != null && pair.Value * ingredient.Intensity > 0f)
                {
                    sum += ingredient.Tint * (pair.Value * ingredient.Intensity);
                    totalWeight += pair.Value * ingredient.Intensity;
                }
            }
        }

        if (specialIngredients != null)
        {
            foreach (KeyValuePair<string, List<SpecialIngredient>> pair in specialIngredients)
            {
                if (pair.Value == null || (ingredients != null && ingredients.ContainsKey(pair.Key)))
                {
                    continue;
                }
                Ingredient ingredient = GetIngredient(pair.Key);
                if (ingredient != null)
                {
                    float weight = pair.Value.Count * ingredient.UnitToMl * ingredient.Intensity;
                    if (weight > 0f)
                    {
                        sum += ingredient.Tint * weight;
                        totalWeight += weight;
                    }
                }
            }
        }

        return totalWeight > 0f ? sum / totalWeight : Color.white;
    }

    /// <summary>
    /// A quantity as recipe text: whole part and the nearest of halves, thirds, quarters and
    /// eighths, e.g. 0.5 gives "1/2", 1.5 gives "1 1/2", 2 gives "2" and 0.75 gives "3/4".
    /// </summary>
    public static string ConvertFloatToFraction(float value)
    {
        string sign = value < 0f ? "-" : string.Empty;
        value = Mathf.Abs(value);

        int whole = (int)Math.Floor(value);
        float rest = value - whole;

        int bestNumerator = 0;
        int bestDenominator = 1;
        float bestError = rest;
        foreach (int denominator in FRACTION_DENOMINATORS)
        {
            int numerator = (int)Math.Round(rest * denominator);
            float error = Mathf.Abs(rest - (float)numerator / denominator);
            if (error < bestError - 0.0001f)
            {
                bestError = error;
                bestNumerator = numerator;
                bestDenominator = denominator;
            }
        }

        if (bestNumerator == bestDenominator)
        {
            whole++;
            bestNumerator = 0;
        }

        if (bestNumerator == 0)
        {
            return sign + whole.ToString();
        }

        string fraction = bestNumerator + "/" + bestDenominator;
        return whole > 0 ? sign + whole + " " + fraction : sign + fraction;
    }

    /// <summary>
    /// Half the height of the object's renderers (its colliders when it has none), so a tool can
    /// be placed with its bottom at a point. Zero when it has neither.
    /// </summary>
    public static float GetHeightExtent(GameObject obj)
    {
        if (obj == null)
        {
            return 0f;
        }

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds.extents.y;
        }

        Collider[] colliders = obj.GetComponentsInChildren<Collider>();
        if (colliders.Length > 0)
        {
            Bounds bounds = colliders[0].bounds;
            for (int i = 1; i < colliders.Length; i++)
            {
                bounds.Encapsulate(colliders[i].bounds);
            }
            return bounds.extents.y;
        }

        return 0f;
    }

    /// <summary>
    /// The first transform named name in root's hierarchy, root included, searched depth first.
    /// A null or empty name gives root; a name not found gives null.
    /// </summary>
    public static Transform FindTransformInHierarchy(Transform root, string name)
    {
        if (root == null || string.IsNullOrEmpty(name))
        {
            return root;
        }
        if (root.name == name)
        {
            return root;
        }

        for (int i = 0; i < root.childCount; i++)
        {
            Transform found = FindTransformInHierarchy(root.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static bool IsOfCategory(string ingredientType, BakingEnums.eIngredientCategory category)
    {
        Ingredient ingredient = GetIngredient(ingredientType);
        return ingredient != null && ingredient.IngredientCategory == category;
    }

    private static Ingredient GetIngredient(string ingredientType)
    {
        Dictionary<string, Ingredient> ingredients = RecipeManager.Instance.Ingredients;
        if (ingredientType != null && ingredients != null && ingredients.ContainsKey(ingredientType))
        {
            return ingredients[ingredientType];
        }
        return null;
    }

    private static float GetAverageMixedRatio(List<SpecialIngredient> pieces)
    {
        float total = 0f;
        int count = 0;
        foreach (SpecialIngredient piece in pieces)
        {
            if (piece != null)
            {
                total += piece.MixedRatio;
                count++;
            }
        }
        return count > 0 ? total / count : 0f;
    }
}
