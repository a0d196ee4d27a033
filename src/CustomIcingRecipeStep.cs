/*
 * Icing recipe step that reads three optional boolean attributes from its XML element on top of
 * the base step's data and exposes them read-only to the step view. Its instruction text and its
 * ingredient text are built the same way, by joining the localized names of the added items.
 */
using System;
using System.Collections.Generic;

using System.Security;

/// <summary>
/// Custom icing recipe step.
/// </summary>
public class CustomIcingRecipeStep : IcingRecipeStep
{
	#region Constants

	/// <summary>
	/// Attribute names read with Boolean.TryParse, so a value that does not parse as a boolean
	/// leaves its flag false instead of throwing.
	/// </summary>
	public const string AUTO_COMPLETE_AND_FINISH_KEY = "autoCompleteAndFinish";
	public const string AUTO_COMPLETE_ON_NEXT_KEY = "autoCompleteOnNext";
	
	#endregion
	
	#region Constants

	/// <summary>
	/// Read with Boolean.Parse, so unlike the two keys above, a value that is present but not a
	/// boolean throws a FormatException while the step loads.
	/// </summary>
	private const string SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE = "selectUpgradeAutomatically";

	#endregion

	#region Fields
	
	protected bool m_AutoCompleteAndFinish;
	protected bool m_AutoCompleteOnNext;

	protected bool m_SelectUpgradeAutomatically;

	#endregion
	
	#region C# Properties
	
	public bool AutoCompleteAndFinish
	{
		get
		{
			return m_AutoCompleteAndFinish;
		}
	}
	
	public bool AutoCompleteOnNext
	{
		get
		{
			return m_AutoCompleteOnNext;
		}
	}

	public bool SelectUpgradeAutomatically
	{
		get
		{
			return m_SelectUpgradeAutomatically;
		}
	}

	#endregion
	
	#region Constructor
	
	public CustomIcingRecipeStep(SecurityElement child) : base (child)
	{
		
	}
	#endregion

	#region Protected Methods
	
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
		
		// Base loading runs first; when the element has no attributes, all three flags keep their
		// default of false.
		if(child.Attributes != null)
		{
			if (child.Attributes.ContainsKey(AUTO_COMPLETE_AND_FINISH_KEY))
			{
				string value = child.Attribute(AUTO_COMPLETE_AND_FINISH_KEY);
				Boolean.TryParse(value, out m_AutoCompleteAndFinish);
			}
			if (child.Attributes.ContainsKey(AUTO_COMPLETE_ON_NEXT_KEY))
			{
				string value = child.Attribute(AUTO_COMPLETE_ON_NEXT_KEY);
				Boolean.TryParse(value, out m_AutoCompleteOnNext);
			}
			if(child.Attributes.ContainsKey(SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE))
			{
				m_SelectUpgradeAutomatically = Boolean.Parse(child.Attribute(SELECT_APPLIANCE_AUTOMATICALLY_ATTRIBUTE));
			}
		}
	}

	#endregion

	#region Public Methods
	public override string GetInstruction()
	{
		string instruction = string.Empty;

		int i = 0;
		// The index skips the separator after the last item, so keys a and b give "A, B" after
		// localization, and no items give an empty string, which is still passed through
		// SetTextToBold.
		foreach(KeyValuePair<string, float> kvp in m_AddedItems)
		{
			instruction += LocalizationManager.Instance.GetLocalizedString(BakingEnums.AssetNameToEnum(kvp.Key));
			if(i < m_AddedItems.Count - 1)
			{
				instruction += ", ";
			}

			++i;
		}

		return SetTextToBold(instruction);
	}

	/// <summary>
	/// Builds the same joined, bolded text as GetInstruction.
	/// </summary>
	public override string GetIngredientText()
	{
		string ingredientText = string.Empty;

		int i = 0;
		foreach(KeyValuePair<string, float> kvp in m_AddedItems)
		{
			ingredientText += LocalizationManager.Instance.GetLocalizedString(BakingEnums.AssetNameToEnum(kvp.Key));
			if(i < m_AddedItems.Count - 1)
			{
				ingredientText += ", ";
			}

			++i;
		}

		return SetTextToBold(ingredientText);
	}
	#endregion
}
