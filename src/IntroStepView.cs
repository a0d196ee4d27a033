/// <summary>
/// Intro step view.
/// </summary>
public class IntroStepView : IntroStepView <IntroRecipeStep>
{
	#region Constructor
	public IntroStepView()
	{
		
	}
	#endregion
}

/// <summary>
/// Intro step view.
/// </summary>
public class IntroStepView <T> : RecipeStepView <T> where T : IntroRecipeStep {
	/// <summary>
	/// Event name sent when the special order popup reports that it opened.
	/// </summary>
	public const string EVENT_PANEL_OPENED = "PANEL_OPENED";

	#region Constructor
	public IntroStepView()
	{
		
	}
	#endregion

	#region Events Delegates
	/// <summary>
	/// Reacts only to popup panel actions: Closed advances to the next step and Opened raises
	/// EVENT_PANEL_OPENED. Every other notification reaches only the base handler.
	/// </summary>
	public override void OnNotify (ISubject subject, object args) {
		base.OnNotify (subject, args);

		if(subject is SpecialOrderScenePopup && args is SpecialOrderScenePopup.ePanelAction)
		{
			switch(((SpecialOrderScenePopup.ePanelAction)args))
			{
			case SpecialOrderScenePopup.ePanelAction.Closed:
				OnNextStep();
				break;
			case SpecialOrderScenePopup.ePanelAction.Opened:
				SendEvent(EVENT_PANEL_OPENED);
				break;
			}
		}
	}
	#endregion
}
