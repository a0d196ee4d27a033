public class CafeteriaEmptyState : CafeteriaState
{
    /// <summary>
    /// time in seconds the player waits before spawning on the selected recipe
    /// </summary>
    private const float DELAY_TIME = 2.0f;

    /// <summary>
    /// Two seconds after the state begins, the end phase runs and OnEnd loads the selected recipe.
    /// </summary>
    private Timer m_Timer = new Timer(DELAY_TIME);

    /// <summary>
    /// Inits this state
    /// </summary>
    public override void Init()
    {
        base.Init();
        SetupTimer();
    }

    /// <summary>
    /// Begins this state
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        m_Timer.Start();
    }

    /// <summary>
    /// Ends this state
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();

        // SelectedFood must already be set, normally by the card selection state, before this
        // state ends.
        RecipeManager.Instance.LoadRecipe((m_CurrentContext as CafeteriaContext).SelectedFood); 
    }

    /// <summary>
    /// Updates this state
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();
        if (m_Timer != null)
            m_Timer.Update();
    }

    private void SetupTimer()
    {
        m_Timer.m_OnDone += StartEndPhase;
    }
}
