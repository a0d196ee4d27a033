/*
 * A recipe step loaded from an XML element, with an optional boolean attribute for using an
 * appliance when dipping; when the attribute is absent the flag is false.
 */
using System;
using System.Security;

public class DippingRecipeStep : RecipeStep
{
	public const string USE_APPLIANCE_ATTRIBUTE_KEY = "useApplianceForDipping";

	protected bool m_UseApplianceForDipping = false;
	public bool UseApplianceForDipping
	{
		get
		{
			return m_UseApplianceForDipping;
		}
	}
	
	public DippingRecipeStep (SecurityElement child) : base (child)
	{
	}

	protected override void LoadStep (SecurityElement child)
	{
		base.LoadStep (child);
		
		if((child.Attributes != null) && child.Attributes.ContainsKey(USE_APPLIANCE_ATTRIBUTE_KEY))
		{
			// bool.Parse accepts only true or false text and throws on anything else.
			m_UseApplianceForDipping = bool.Parse(child.Attribute(USE_APPLIANCE_ATTRIBUTE_KEY));
		}
	}
}
