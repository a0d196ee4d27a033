/*
 * On press, runs base handling, then asks the current view to take focus at the quit step, naming
 * that view's key as origin.
 */
using System.Collections.Generic;

public class HomeButton : OffSetUIButton 
{
	public override void OnButtonFire()
	{
		base.OnButtonFire();

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("FROM", FlowManager.Instance.CurrentView.Key);
		parameters.Add("STEP_NAVIGATION_KEY", "QUIT_STEP");
			
		FlowManager.Instance.CurrentView.GainFocus(parameters);
	}
}
