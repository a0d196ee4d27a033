/*
 * Recipe step for revealing the payoff. It is built from an XML element and turns off both the
 * more-apps option and the pause panel.
 */
using System.Security;

public class RevealPayoffRecipeStep : RecipeStep
{
    public RevealPayoffRecipeStep(SecurityElement child)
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
