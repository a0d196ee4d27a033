/// <summary>
/// Before opening, shows the special order section unless a recipe manager exists and asks to hide
/// the challenge.
/// </summary>
public class LunchboxPausePanel : PausePanel
{
    protected override void OnPreOpen()
    {
        base.OnPreOpen();
        if (!RecipeManager.IsInstanceNull)
        {
            m_SpecialOrderParent.gameObject.SetActive(!RecipeManager.Instance.HideChallenge);
        }
    }
}
