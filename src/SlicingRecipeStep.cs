/*
 * Recipe step loaded from an XML element that also reads an optional useFlippedKnifes attribute;
 * it stays false when the attribute is absent.
 */
using System.Security;

public class SlicingRecipeStep : RecipeStep
{
	public const string USE_FLIPPED_KNIFES_ATTRIBUTE = "useFlippedKnifes";

	protected bool m_UseFlippedKnifes;
	public bool UseFlippedKnifes 
	{
		get
		{
			return m_UseFlippedKnifes;
		}
	}

	public SlicingRecipeStep( SecurityElement child ) : base( child ) {}

	protected override void LoadStep( SecurityElement child )
	{
		base.LoadStep( child );

		if( child.Attributes != null && child.Attributes.ContainsKey( USE_FLIPPED_KNIFES_ATTRIBUTE ) )
		{
			// Unparseable text makes TryParse write false.
			bool.TryParse( child.Attribute( USE_FLIPPED_KNIFES_ATTRIBUTE ), out m_UseFlippedKnifes );
		}
	}
}
