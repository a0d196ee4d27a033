/*
 * Recipe step that reads three optional attributes from its XML element. They set the completion
 * threshold, the name of the child that holds the canvases, and whether all canvases must be
 * filled. Attributes that are absent leave the defaults of 0, null and false.
 */
using System.Globalization;
using System.Security;

public class RevealingRecipeStep : RecipeStep
{
    public const string REVEALING_COMPLETION_THRESHOLD_KEY = "completionThreshold";

    public const string CANVAS_PARENT_KEY = "canvasParent";

    public const string MUST_FILL_ALL_CANVAS_KEY = "mustFillAllCanvas";

    protected float m_CompletionThreshold = 0f;

    protected string m_CanvasParent = null;

    protected bool m_CompleteOnAllCanvasFilled = false;

    public float CompletionThreshold
    {
        get
        {
            return m_CompletionThreshold;
        }
    }

    public string CanvasParent
    {
        get
        {
            return m_CanvasParent;
        }
    }

    public bool CompleteOnAllCanvasFilled
    {
        get
        {
            return m_CompleteOnAllCanvasFilled;
        }
        set
        {
            m_CompleteOnAllCanvasFilled = value;
        }
    }

    public RevealingRecipeStep(SecurityElement child)
        : base(child)
    {
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);
        if (child.Attributes != null)
        {
            if (child.Attributes.ContainsKey(REVEALING_COMPLETION_THRESHOLD_KEY))
            {
                string value = child.Attribute(REVEALING_COMPLETION_THRESHOLD_KEY);
                // Invariant culture means "0.75" always parses with a dot; if the value can't be
                // parsed, TryParse sets the threshold to 0.
                float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_CompletionThreshold);
            }
            if (child.Attributes.ContainsKey(CANVAS_PARENT_KEY))
            {
                // A child transform name searched under the target item; null or empty means every
                // canvas under the item is used.
                m_CanvasParent = child.Attribute(CANVAS_PARENT_KEY);
            }
            if (child.Attributes.ContainsKey(MUST_FILL_ALL_CANVAS_KEY))
            {
                string mustFillAllValue = child.Attribute(MUST_FILL_ALL_CANVAS_KEY);
                // Accepts "true" or "false" in any letter case; any other text sets the flag to
                // false.
                bool.TryParse(mustFillAllValue, out m_CompleteOnAllCanvasFilled);
            }
        }
    }
}
