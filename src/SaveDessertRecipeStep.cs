/*
 * Recipe step that reads an optional saveSoupColor flag from its element after base loading. The
 * save dessert view uses this flag to choose between saving soup color data and saving the dessert
 * object.
 */
using System.Security;

/// <summary>
/// Save dessert recipe step.
/// </summary>
public class SaveDessertRecipeStep : RecipeStep {
	#region Constants
	
	private const string SAVE_SOUP_COLOR_ATTRIBUTE = "saveSoupColor";
	
	#endregion

	#region Fields

	protected bool m_SaveSoupColor;
	#endregion

	#region C# Properties

	public bool SaveSoupColor
	{
		get
		{
			return m_SaveSoupColor;
		}
	}
	
	#endregion

	#region Constructor
	public SaveDessertRecipeStep(SecurityElement child) : base(child)
	{

	}
	#endregion
	
	#region Methods
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);

		// Attributes is a Hashtable here, so Contains checks for the key; a value that is not a
		// boolean makes bool.Parse throw.
		if(child.Attributes != null && child.Attributes.Contains(SAVE_SOUP_COLOR_ATTRIBUTE))
		{
			m_SaveSoupColor = bool.Parse(child.Attribute(SAVE_SOUP_COLOR_ATTRIBUTE));
		}
	}
	#endregion
}
