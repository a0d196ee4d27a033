/*
 * Shows a row of appliance buttons built from a name list passed in the view parameters and
 * reports which one the player picked. OnViewLoaded builds and places the buttons and stores
 * optional promo voice lines, and OnViewOpened then plays those lines. Each button registers this
 * menu as its observer, so a button release reaches OnNotify. OnNotify then triggers the CLOSE
 * flow action, carrying the chosen appliance name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu used each time a player can shoose an appliance
/// </summary>
public class ApplianceMenu : View
{
	#region ENUM

	public enum eScreenRatio
	{
		iPhone_16_9,
		iPhone_3_2,
		iPad_4_3
	}

	#endregion // ENUM

	#region CONSTS

	public const string	APPLIANCE_LIST_KEY			= "ApplianceList";
	public const string APPLIANCE_VO_LIST_KEY		= "ApplianceVOList";

	public const string	SELECTED_APPLIANCE_KEY		= "SelectedAppliance";

	protected const string APPLIANCE_BUTTON_PREFAB_NAME				= "ApplianceButton";
	protected const string APPLIANCE_BUTTON_PREFAB_NAME_ENHANCED_EXTENSION	= "Enhanced";
	protected const string EXIT_KEY							= "CLOSE";

	protected const float PERCENTAGE_TO_PLAY_PROMO_VO		= 1.0f;

	#endregion // CONSTS

	#region VARIABLES

	public Vector3	m_OffSet = Vector3.zero;				// Offset to apply to our parent
	public float	m_OffsetBetweenIcons = 200.0f;			// Offset between our icons

	public string	m_ApplianceButtonPrefabName = APPLIANCE_BUTTON_PREFAB_NAME;	// Appliance button prefab name
	public float	m_ButtonScale = 1.0f;

	[SerializeField] protected bool	m_UpdateOffsetOnPhone = false;
	[SerializeField] protected Vector3	m_ApplianceButtonOffset		= Vector3.zero;	// Offset to apply to all buttons
	[SerializeField] protected float	m_PhoneButtonScale			= 2.0f;	// Scale to apply to buttons on phones
	[SerializeField] protected float	m_PhoneButtonOffset			= 400;	// Offset to apply between icons on phones

	protected List<List<BakingVOController.sVOInfo>> m_PromoVOs = new List<List<BakingVOController.sVOInfo>>();

	#endregion // VARIABLES

	#region PROPERTIES

	public Vector3 OffSet
	{
		get { return m_OffSet; }
		set { m_OffSet = value; }
	}

	/// <summary>
	/// Buckets the current width/height ratio by thresholds: 1920x1080 gives 1.777, which is at or
	/// above 1.775, so 16:9; 960x640 gives exactly 1.5, so 3:2; 1024x768 gives 1.333, so 4:3.
	/// </summary>
	public eScreenRatio ScreenRatio
	{
		get
		{
			int width = Screen.width;
			int height = Screen.height;
			float aspect = (float)width/(float)height;
			
			if(aspect >= 1.775f)
			{
				return eScreenRatio.iPhone_16_9;
			}
			else if(aspect >= 1.5f)
			{
				return eScreenRatio.iPhone_3_2;
			}
			else
			{
				return eScreenRatio.iPad_4_3;
			}
		}	
	}

	#endregion // PROPERTIES

	#region View implementation

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		// Read the appliance list
		if (parameters.ContainsKey(APPLIANCE_LIST_KEY))
		{
			// Init menu with appliance list
			InitApplianceMenu((List<string>)parameters[APPLIANCE_LIST_KEY]);
		}
		else
		{
			Debug.LogError("No Appliance List specified");
		}

		// The promo voice list is optional; without it the empty list set at declaration stays,
		// and PlayPromoVOs plays nothing.
		if (parameters.ContainsKey(APPLIANCE_VO_LIST_KEY))
		{		
			m_PromoVOs = (List<List<BakingVOController.sVOInfo>>)parameters[APPLIANCE_VO_LIST_KEY];
		}

		if (!BakingPausePanelController.Instance.IsHidden())
		{
			BakingPausePanelController.Instance.Hide();
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		
		// Only a release (Up) from an appliance button makes a selection; other button states, and
		// notifications from other subjects, get only the base handling.
		if (subject is ApplianceButton && args is ButtonComponent.ButtonState && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.Up)
		{
			OnValidApplianceButtonClicked ((ApplianceButton)subject);
		}
	}

	protected virtual void OnValidApplianceButtonClicked (ApplianceButton applianceButton)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add (SELECTED_APPLIANCE_KEY, applianceButton.m_ApplianceName);

		FlowManager.Instance.TriggerAction (EXIT_KEY, parameters);
	}

	protected override void OnViewOpened()
	{	
		base.OnViewOpened();

		PlayPromoVOs();
	}
	#endregion // View implementation

	#region Appliance Menu implementation
	
	protected virtual void InitApplianceMenu(List<string> appliances)
	{
		// A null list, or fewer than two appliances, logs an error and builds no buttons, so the
		// menu opens empty.
		if (appliances == null || appliances.Count < 2)
		{
			Debug.LogError("Appliance Menu shouldnt be loaded if the number of appliances is under 2");
			return;
		}
		
		// Load the appliance buttons
		LoadApplianceButtons(appliances);
	}
	
	protected virtual void LoadApplianceButtons(List<string> appliances)
	{
		for(int i = 0; i < appliances.Count; ++i)
		{
			ApplianceButton newApplianceButton = null;

			// The first appliance uses the plain prefab name and every later one adds Enhanced to
			// that name. A button whose prefab fails to load is skipped while the others keep
			// their own index, which leaves a gap in the row.
			if (i == 0)
			{
				newApplianceButton = RecipeAssetsLoader.LoadAssetItem<ApplianceButton>(m_ApplianceButtonPrefabName, string.Empty);
			}
			else
			{
				newApplianceButton = RecipeAssetsLoader.LoadAssetItem<ApplianceButton>(m_ApplianceButtonPrefabName + APPLIANCE_BUTTON_PREFAB_NAME_ENHANCED_EXTENSION, string.Empty);
			}

			if(newApplianceButton != null)
			{
				newApplianceButton.transform.localScale = m_ButtonScale * Vector3.one;

				// Registration is what routes this button's state changes to OnNotify.
				newApplianceButton.RegisterObserver(this);

				newApplianceButton.Init(appliances[i]);
				OnApplianceButtonLoaded(newApplianceButton, i, appliances.Count);
			}
		}
	}

	protected virtual void OnApplianceButtonLoaded(ApplianceButton applianceButton, int applianceIndex, int applianceCount)
	{
		applianceButton.transform.parent = transform;
		
		// Centres the row on the parent: with 3 buttons and 200 spacing, xOffset is -200, so x
		// becomes -200, 0 and 200, and m_ApplianceButtonOffset and m_OffSet are then added on top.
		float xOffset = -((float)(applianceCount - 1)*m_OffsetBetweenIcons)/2.0f;
		
		applianceButton.transform.localPosition = new Vector3(xOffset + (float)applianceIndex*m_OffsetBetweenIcons + m_ApplianceButtonOffset.x, m_ApplianceButtonOffset.y, m_ApplianceButtonOffset.z);
		applianceButton.transform.localPosition += m_OffSet;
	}
	#endregion // Appliance Menu implementation

	#region Promo Appliance VO
	protected virtual void PlayPromoVOs()
	{
		// For each tool VO provided - play a promo VO for the user
		foreach (List<BakingVOController.sVOInfo> toolVOs in m_PromoVOs)
		{
			// With PERCENTAGE_TO_PLAY_PROMO_VO at 1.0 the roll always passes, so each non-empty
			// list plays one line; empty lists are skipped, which keeps the index roll below from
			// running on zero entries.
			if (toolVOs.Count > 0 && (Random.Range( 0.0f, 1.0f) <= PERCENTAGE_TO_PLAY_PROMO_VO))
			{ 
				// The integer Range excludes its upper bound, so the index stays within
				// 0..Count-1.
				int VOIndex = Random.Range( 0, toolVOs.Count);
				BakingVOController.Instance.PlayVO(toolVOs[VOIndex]);
			}
		}
	}
	#endregion
}
