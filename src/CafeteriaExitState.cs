public class CafeteriaExitState : CafeteriaState
{
    /// <summary>
    /// Inits this state
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (false == RecipeManager.IsInstanceNull)
        {
            RecipeManager.Instance.m_LastSpecialOrder = null;
        }
    }

    /// <summary>
    /// Begins this state
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        // Ends at once; this state only clears the last special order in Init.
        StartEndPhase(null);
    }

    /// <summary>
    /// Ends this State
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
    }
}
