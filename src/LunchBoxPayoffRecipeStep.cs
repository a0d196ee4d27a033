/*
 * A lunch box payoff step that never shows more apps or the pause panel, plus a view class bound
 * to it.
 */
using System.Security;

public class LunchBoxPayoffRecipeStep : PayoffRecipeStep
{
    public LunchBoxPayoffRecipeStep(SecurityElement child)
        : base(child)
    {
    }
    public override bool CanShowMoreApps
    {
        get
        {
            return false;
        }
    }
    public override bool ShowPausePanel()
    {
        return false;
    }
}

/// <summary>
/// Fixes the generic view's type argument to the lunch box step.
/// </summary>
public class LunchBoxPayoffStepView : LunchBoxPayoffStepView<LunchBoxPayoffRecipeStep>
{
}
