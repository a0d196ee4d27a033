/*
 * Chooses the appliance for a lunchbox selection step. When the step lets the player select, it
 * either auto-loads the upgrade or standard tool or falls back to the base menu. Otherwise it
 * reuses the appliance already recorded in the recipe for this appliance type. The non-generic
 * class fixes the step type.
 */
using UnityEngine;

/// <summary>
/// Appliance selection step view.
/// </summary>
public class LunchboxApplianceSelectionStepView : LunchboxApplianceSelectionStepView <LunchboxApplianceSelectionRecipeStep>
{
	#region Constructor
	public LunchboxApplianceSelectionStepView()
	{

	}
	#endregion
}

/// <summary>
/// Appliance selection step view.
/// </summary>
public class LunchboxApplianceSelectionStepView <T> : ApplianceSelectionStepView <T> where T : LunchboxApplianceSelectionRecipeStep
{
	private const string AUTO_SELECT_UPGRADE_CONFIGURATION_KEY = "SelectPaidToolAutomatically";

	#region Constructor
	public LunchboxApplianceSelectionStepView()
	{

	}
	#endregion
	
	#region Methods
	protected override void LoadApplianceMenu()
	{
		if(m_RecipeStep.SelectAppliance)
		{
			string upgradedFosting = m_RecipeStep.Appliances[m_RecipeStep.Appliances.Count - 1];
			string standard = m_RecipeStep.Appliances[0];

			bool autoLoadUnlockedAppliance = ConfigurationManager.Instance.GetBoolValue(AUTO_SELECT_UPGRADE_CONFIGURATION_KEY, false);
			bool CanLoadUnlockedAppliance = LockableItem.IsItemUnlocked(upgradedFosting);

			// Auto-loading needs both the step flag and the SelectPaidToolAutomatically
			// configuration value. The last entry is loaded if unlocked, else the first, so [a, b]
			// with b locked loads a.
			if(m_RecipeStep.SelectUpgradeAutomatically && autoLoadUnlockedAppliance)
			{
				AutoLoadAppliance(CanLoadUnlockedAppliance ? upgradedFosting : standard);
			}
			else
			{
				base.LoadApplianceMenu();
			}
		}
		else if(RecipeManager.Instance.Recipe.SelectedAppliances.ContainsKey(m_RecipeStep.ApplianceType))
		{
			string applianceName = RecipeManager.Instance.Recipe.SelectedAppliances[m_RecipeStep.ApplianceType];
			InitAppliance(LoadApplianceTool(applianceName));
		}
		else
		{
			Debug.LogError("No appliance selected.");
		}
	}

	private void AutoLoadAppliance(string applianceName)
	{
		string applianceType = m_RecipeStep.ApplianceType;
		
		// Records the choice only when both names are non-empty and the type has no entry yet,
		// then loads and initializes the tool either way.
		if(!string.IsNullOrEmpty(applianceName) &&
		   !string.IsNullOrEmpty(applianceType) &&
		   !RecipeManager.Instance.Recipe.SelectedAppliances.ContainsKey(applianceType))
		{
			RecipeManager.Instance.Recipe.SelectedAppliances.Add(applianceType, applianceName);
		}
		
		ApplianceTool appliance = LoadApplianceTool(applianceName);
		InitAppliance(appliance);
	}
	#endregion
}
