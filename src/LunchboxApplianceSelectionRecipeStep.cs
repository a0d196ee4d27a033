/*
 * Appliance selection step that adds one optional flag, selectUpgradeAutomatically. The flag is
 * read from the step element after the base step has loaded and is exposed read-only to the
 * lunchbox selection view.
 */
using System.Security;

/// <summary>
/// Appliance selection recipe step.
/// </summary>
public class LunchboxApplianceSelectionRecipeStep : ApplianceSelectionRecipeStep {
	#region Constants

	protected const string SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE = "selectUpgradeAutomatically";
	
	#endregion

	#region Fields
	
	protected bool m_SelectUpgradeAutomatically;
	#endregion

	#region C# Properties
	
	public bool SelectUpgradeAutomatically
	{
		get
		{
			return m_SelectUpgradeAutomatically;
		}
	}
	
	#endregion
	
	#region Constructor
	
	public LunchboxApplianceSelectionRecipeStep(SecurityElement child) : base (child)
	{
		
	}
	#endregion
	
	#region Protected Methods
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
		
		// Missing attributes leave the flag false; text that is present must parse as true or
		// false, case-insensitively, or bool.Parse throws.
		if(child.Attributes != null && child.Attributes.ContainsKey(SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE))
		{
			m_SelectUpgradeAutomatically = bool.Parse(child.Attribute(SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE));
		}
	}
	#endregion
}
