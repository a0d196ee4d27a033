/*
 * Hosts the school yard scene. Awake finds the context among the children when it is not assigned.
 * On load, the view parameters go to the context, music stops and the outdoor ambiance loop
 * starts. Arriving from the movie player also sends user-type, purchase-timer and intro telemetry.
 * Opening starts the context in ENTER_STATE. Closing sends completion telemetry chosen by the
 * previous view, then stops and removes both ambiance loops.
 */
using System.Collections.Generic;
using UnityEngine;

public class SchoolYardView : View
{
	public const string AMBIANCE_LOOPING_SFX_PATH = "Ambiance/SELNEREN_INTRO_SFX_OutsideAmbiance_LOOP";

	public const string NIGHT_AMBIANCE_LOOPING_SFX_PATH = "Ambiance/SELNEREN_SFX_NightAmbiance";
	
	public const string AMBIANCE_LOOPING_SFX_KEY = "AMBIANCE_LOOPING_SFX";
	public const string NIGHT_AMBIANCE_LOOPING_SFX_KEY = "NIGHT_AMBIANCE_LOOPING_SFX";

	[SerializeField]
	private SchoolYardContext					m_Context;
	
	protected override void Awake()
	{
		base.Awake();
		
		if(m_Context == null)
		{
			m_Context = GetComponentInChildren<SchoolYardContext>();
		}
	}
	
	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);
		
		// With no context the parameters are dropped here, but OnViewOpened still uses m_Context
		// directly.
		if (m_Context != null)
		{
			m_Context.ViewParameters = parameters;
		}
		
		AudioManager.Instance.StopMusic(false);
		AudioManager.Instance.PlayLoopingSFX(AMBIANCE_LOOPING_SFX_KEY, AMBIANCE_LOOPING_SFX_PATH);
		
		if (FlowManager.Instance.FromViewKey == "NATIVE_MOVIE_PLAYER")
		{
			// Determine if user is paid or subscription user profile
			if(InAppStoreController.Instance.HasUserPurchasedProducts())
			{
				Telemetry.Session_User_Type("Paid");
			}
			else
			{
				Telemetry.Session_User_Type("Trial");
			}
			
			// Telemetry: IAP request begin timer
			Telemetry.IAP_StartTime();
			
			// Telemetry: IAP_First_Served_Timer_Start
			Telemetry.IAP_First_Served_Timer_Start();

            // SKIPPED is read only when present, and its value must be a bool or the cast throws.
            if (parameters.ContainsKey("SKIPPED"))
            {
                bool skipped = (bool)parameters["SKIPPED"];
                if (skipped)
                {
                    Telemetry.Intro_Budge("Skipped");
                }
                else
                {
                    Telemetry.Intro_Budge("Completed");
                }
            }
		}
	}

	protected override void OnViewOpened()
	{
		base.OnViewOpened();
		
		// ENTER_STATE is the first state of the school yard chain.
		m_Context.SetCurrentState(eSchoolYardStateId.ENTER_STATE);
	}
	
	protected override void OnViewClosed()
	{
		// Telemetry is chosen before base.OnViewClosed runs; any other previous view sends none.
		if (FlowManager.Instance.FromViewKey == "NATIVE_MOVIE_PLAYER")
		{
			// Send out telemetry on Intro cutscene completion.
			Telemetry.Intro_Game("Completed");
		}
		else if (FlowManager.Instance.FromViewKey == "MAIN_MENU")
		{
			Telemetry.Intro_Replay("Completed");
		}
		
		base.OnViewClosed();
		
		AudioManager.Instance.StopLoopingSFX(AMBIANCE_LOOPING_SFX_KEY);
		AudioManager.Instance.RemoveLoopingSFX(AMBIANCE_LOOPING_SFX_KEY);
		
		// The night loop is stopped and removed too, whether or not it was started.
		AudioManager.Instance.StopLoopingSFX(NIGHT_AMBIANCE_LOOPING_SFX_KEY);
		AudioManager.Instance.RemoveLoopingSFX(NIGHT_AMBIANCE_LOOPING_SFX_KEY);
	}
	
	#region Debug functions (not working in release mode)
	/// <summary>
	/// These entries appear in the component's context menu in the Unity editor and load the named
	/// recipe.
	/// </summary>
	[ContextMenu("GoToSandwich")]
    private void SetStateToExit()
    {
        RecipeManager.Instance.LoadRecipe("Sandwich");
    }
	
	[ContextMenu("GoToKebab")]
    private void SetStateToExit2()
    {
        RecipeManager.Instance.LoadRecipe("Kebabs");
    }

	[ContextMenu("GoToSoup")]
    private void SetStateToExit3()
    {
        RecipeManager.Instance.LoadRecipe("Soup");
    }

	[ContextMenu("GoToCupcake")]
    private void SetStateToExit4()
    {
        RecipeManager.Instance.LoadRecipe("Cupcake");
    }
	#endregion
}
