/*
 * Represents one requirement of a special order: a type, a value, an icon path and an accomplished
 * flag. UpdateRequestAccomplishment sets the flag from the recipe currently loaded in
 * RecipeManager, Reset clears it, and GetText builds display text from two localization keys.
 */
using UnityEngine;

public class SpecialOrderRequest
{
    private const string LOCALIZED_KEY_REQUEST_GENERIC_TEXT = "SPECIAL_ORDER_REQUEST_{0}";
    private const string LOCALIZED_KEY_REQUEST_GENERIC_VALUE = "SPECIAL_ORDER_REQUEST_{0}_{1}";

    private const string RECIPE_SPECIAL_ORDER = "Recipe";
    private string m_RequestType;
    private string m_RequestValue;
    private string m_IconPath;
    private bool m_IsAccomplished;
    private int m_PositionIndex = 0;

    public SpecialOrderRequest(string requestType, string requestValue, string iconPath, int sortValue = 0)
    {
        m_RequestType = requestType;
        m_RequestValue = requestValue;
        m_IconPath = iconPath;
        m_PositionIndex = sortValue;
    }

    //Accessors
    public bool IsAccomplished { get { return m_IsAccomplished; } }
    public string RequestType { get { return m_RequestType; } }
    public string RequestValue { get { return m_RequestValue; } }
    public string IconPath { get { return m_IconPath; } }
    public int PositionIndex { get { return m_PositionIndex; } }

    ~SpecialOrderRequest()
    {
        m_RequestValue = null;
    }

    public string GetText()
    {
        // With type Fruit and value Banana the keys are SPECIAL_ORDER_REQUEST_Fruit and
        // SPECIAL_ORDER_REQUEST_Fruit_Banana. The first key's text is a format string that
        // receives the second key's text.
        string key = string.Format(LOCALIZED_KEY_REQUEST_GENERIC_TEXT, m_RequestType.ToString());
        string value = string.Format(LOCALIZED_KEY_REQUEST_GENERIC_VALUE, m_RequestType.ToString(), m_RequestValue.ToString());

        return string.Format(LocalizationManager.Instance.GetLocalizedString(key), LocalizationManager.Instance.GetLocalizedString(value));
    }

    public void UpdateRequestAccomplishment()
    {
        // The flag is recomputed from scratch on each call. It is false with no loaded recipe,
        // true for a Recipe-type request whenever a recipe is loaded, and otherwise true when any
        // step's added items contain the request value.
        m_IsAccomplished = false;

        if (RecipeManager.Instance.Recipe != null)
        {
            if (m_RequestType == RECIPE_SPECIAL_ORDER)
            {
                m_IsAccomplished = true;
            }
            else
            {
                for (int i = 0; i < RecipeManager.Instance.Recipe.NbRecipeSteps; ++i)
                {
                    if (IsRequestAccomplished(RecipeManager.Instance.Recipe.GetRecipeStep(i)))
                    {
                        m_IsAccomplished = true;
                        break;
                    }
                }
            }
        }
    }

    public bool IsRequestAccomplishable(RecipeStep step)
    {
        // A request is accomplishable only while not yet accomplished and when the step's
        // special-order type equals this request's type. An empty type on either side gives false.
        if (!IsAccomplished &&
            step != null &&
            !string.IsNullOrEmpty(step.SpecialOrderType) &&
            !string.IsNullOrEmpty(m_RequestType))
        {
            return (step.SpecialOrderType == m_RequestType);
        }

        return false;
    }

    public void Reset()
    {
        m_IsAccomplished = false;
    }

    private bool IsRequestAccomplished(RecipeStep step)
    {
        bool returnValue = false;

        if (step != null && step.AddedItems.ContainsKey(m_RequestValue))
        {
            returnValue = true;
        }

        return returnValue;
    }
}
