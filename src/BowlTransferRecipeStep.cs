/*
 * Holds the settings of a step that moves contents from one bowl to another, parsed from a
 * SecurityElement. LoadStep reads optional attributes into fields and keeps the defaults when an
 * attribute is absent: a transfer percentage of 1, fill ratios of -1 and an empty resource path.
 * It then resolves the source and destination bowl IDs through RetrieveComponentIDByTag. The view
 * reads these values through read-only properties. The three ingredient dictionaries are handed
 * out as the live objects, and AddIngredient is the helper that adds quantities to them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security;

/// <summary>
/// This recipe steps defines transfers of items (ingredients, mixture or property on mixture) from a bowl to another.
/// </summary>
public class BowlTransferRecipeStep : RecipeStep
{
    #region Constants
    /// <summary>
    /// Attribute names looked up on the step element in LoadStep; each one is optional.
    /// </summary>
    public const string TRANSFER_PERCENTAGE_ATTRIBUTE_KEY = "transferPercentage";
    public const string BOWL_TO_BEFORE_FILL_KEY = "bowlToBeforeFill";
    public const string BOWL_FROM_BEFORE_FILL_KEY = "bowlFromBeforeFill";
    public const string BOWL_TO_AFTER_FILL_KEY = "bowlToAfterFill";
    public const string MOVE_TO_POURING_ANCHOR_KEY = "moveToPouringAnchor";
    public const string TRANSFER_SPECIAL_INGREDIENTS_DROPPABLE_PATH_KEY = "transferSpecialIngredientsDroppablePath";
    public const string FINAL_BOWL_TRANSFER_IN_STEP = "finalBowlTransferInStep";
    #endregion

    #region Members
    protected string m_BowlFrom = string.Empty;
    protected string m_BowlTo = string.Empty;
    protected Dictionary<string, float> m_AddedIngredientsToBowl = new Dictionary<string, float>();
    protected Dictionary<string, float> m_RemovedIngredientsFromBowl = new Dictionary<string, float>();
    protected Dictionary<string, float> m_AddedFoodColoringToBowl = new Dictionary<string, float>();
    /// <summary>
    /// Stays 1 when the element has no transferPercentage attribute; the view copies it onto the
    /// source bowl's controller.
    /// </summary>
    protected float m_TransferPercentage = 1f;
    protected bool m_MoveToPouringAnchor;
    /// <summary>
    /// -1 means "not set": the view compares against -1 to decide whether to override a bowl's
    /// current liquid ratio, so a real value of -1 cannot be configured.
    /// </summary>
    protected float m_BowlTo_BeforeFill = -1f;
    protected float m_BowlFrom_BeforeFill = -1f;
    protected float m_BowlTo_AfterFill = -1f;
    protected string m_TransferSpecialIngredientsDroppablePath = string.Empty;
    #endregion

    #region Constuctor
    /// <summary>
    /// The element is only forwarded to the base constructor; no attribute is read here.
    /// </summary>
    public BowlTransferRecipeStep(SecurityElement child) : base(child) { }
    #endregion

    #region Properties
    public bool FinalBowlTransferInStep
    {
        get
        {
            return m_FinalBowlTransferInStep;
        }
    }

    public float TransferPercentage
    {
        get
        {
            return m_TransferPercentage;
        }
    }

    public float BowlTo_BeforeFill
    {
        get
        {
            return m_BowlTo_BeforeFill;
        }
    }

    public float BowlFrom_BeforeFill
    {
        get
        {
            return m_BowlFrom_BeforeFill;
        }
    }

    public float BowlTo_AfterFill
    {
        get
        {
            return m_BowlTo_AfterFill;
        }
    }

    public string BowlFrom
    {
        get
        {
            return m_BowlFrom;
        }
        // The private setters have empty bodies, so assignments through them are ignored; the
        // values come only from the fields LoadStep writes.
        private set
        { }
    }

    public string BowlTo
    {
        get
        {
            return m_BowlTo;
        }
        private set
        { }
    }
    /// <summary>
    /// Returns the live dictionary, so changes made by callers, for example through AddIngredient,
    /// are seen by every later reader.
    /// </summary>
    public Dictionary<string, float> AddedIngredientsToBowl
    {
        get
        {
            return m_AddedIngredientsToBowl;
        }
    }
    public Dictionary<string, float> RemovedIngredientsFromBowl
    {
        get
        {
            return m_RemovedIngredientsFromBowl;
        }
    }

    public Dictionary<string, float> AddedFoodColoringToBowl
    {
        get
        {
            return m_AddedFoodColoringToBowl;
        }
    }

    public bool MoveToPouringAnchor
    {
        get
        {
            return m_MoveToPouringAnchor;
        }
    }

    public string TransferSpecialIngredientsDroppablePath
    {
        get
        {
            return m_TransferSpecialIngredientsDroppablePath;
        }
    }
    #endregion

    #region RecipeStep members
    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        // With no attributes at all, every field keeps its default, and the bowl IDs below are
        // still resolved.
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(TRANSFER_PERCENTAGE_ATTRIBUTE_KEY))
            {
                string transferValue = child.Attribute(TRANSFER_PERCENTAGE_ATTRIBUTE_KEY);
                // float.Parse below uses the invariant culture; float.Parse and bool.Parse throw on malformed
                // text, so one bad attribute aborts loading the step.
                m_TransferPercentage = float.Parse(transferValue, CultureInfo.InvariantCulture);
            }

            if (child.Attributes.ContainsKey(BOWL_TO_BEFORE_FILL_KEY))
            {
                string bowlToBeforeFill = child.Attribute(BOWL_TO_BEFORE_FILL_KEY);
                m_BowlTo_BeforeFill = float.Parse(bowlToBeforeFill, CultureInfo.InvariantCulture);
            }

            if (child.Attributes.ContainsKey(BOWL_FROM_BEFORE_FILL_KEY))
            {
                string bowQFromBeforeFill = child.Attribute(BOWL_FROM_BEFORE_FILL_KEY);
                m_BowlFrom_BeforeFill = float.Parse(bowQFromBeforeFill, CultureInfo.InvariantCulture);
            }

            if (child.Attributes.ContainsKey(BOWL_TO_AFTER_FILL_KEY))
            {
                string bowlToAfterFill = child.Attribute(BOWL_TO_AFTER_FILL_KEY);
                m_BowlTo_AfterFill = float.Parse(bowlToAfterFill, CultureInfo.InvariantCulture);
            }

            if (child.Attributes.ContainsKey(MOVE_TO_POURING_ANCHOR_KEY))
            {
                string moveToPouringAnchor = child.Attribute(MOVE_TO_POURING_ANCHOR_KEY);
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // whitespace; any other text throws.
                m_MoveToPouringAnchor = bool.Parse(moveToPouringAnchor);
            }

            if (child.Attributes.ContainsKey(TRANSFER_SPECIAL_INGREDIENTS_DROPPABLE_PATH_KEY))
            {
                // Stored as given; the view appends a special ingredient's key to it when it loads
                // resources.
                m_TransferSpecialIngredientsDroppablePath = child.Attribute(TRANSFER_SPECIAL_INGREDIENTS_DROPPABLE_PATH_KEY);
            }

            if (child.Attributes.ContainsKey(FINAL_BOWL_TRANSFER_IN_STEP))
            {
                string finalBowlTransferStr = child.Attribute(FINAL_BOWL_TRANSFER_IN_STEP);
                m_FinalBowlTransferInStep = bool.Parse(finalBowlTransferStr);
            }
        }

        // Runs whether or not attributes exist; RetrieveComponentIDByTag is inherited, so its
        // result for a missing tag depends on the base class.
        m_BowlFrom = RetrieveComponentIDByTag("BowlFrom");
        m_BowlTo = RetrieveComponentIDByTag("BowlTo");
    }
    #endregion

    #region Members
    /// <summary>
    /// Sums quantities per key: adding ("sugar", 2) and then ("sugar", 3) leaves 5. It works on
    /// whichever dictionary is passed. A negative quantity subtracts, and a null dictionary or null
    /// key throws.
    /// </summary>
    public virtual void AddIngredient(Dictionary<string, float> ingredients, string type, float quantity)
    {
        if (!ingredients.ContainsKey(type))
        {
            ingredients.Add(type, quantity);
        }
        else
        {
            ingredients[type] += quantity;
        }

    }
    #endregion

    #region Variables
    /// <summary>
    /// False unless the finalBowlTransferInStep attribute sets it in LoadStep; exposed through
    /// FinalBowlTransferInStep.
    /// </summary>
    private bool m_FinalBowlTransferInStep = false;
    #endregion
}
