/*
 * Recipe step that adds one optional boolean attribute to the revealing step, read from the step's
 * XML element after the base class has loaded it. If the attribute is absent the option stays
 * false.
 */
using System.Security;

public class DipAndRevealRecipeStep : RevealingRecipeStep
{
	public const string AUTO_COMPLETE_AND_FINISH_KEY	= "autoCompleteAndFinish";
	
	protected bool m_AutoCompleteAndFinish				= false;
	
	public DipAndRevealRecipeStep(SecurityElement child): base(child)
	{}
	
	public bool AutoCompleteAndFinish
	{
		get { return m_AutoCompleteAndFinish; }
	}
    
    public override bool CanShowMoreApps
    {
        get { return m_CanShowMoreApps; }
    }
	
	protected override void LoadStep (SecurityElement child)
	{
		base.LoadStep (child);
		
		if (null != child.Attributes && child.Attributes.ContainsKey(AUTO_COMPLETE_AND_FINISH_KEY))
		{
			string autoCompleteAndFinish = child.Attribute(AUTO_COMPLETE_AND_FINISH_KEY);
			// bool.TryParse writes false into the field when the text is not a boolean, so a
			// malformed value turns the option off.
			bool.TryParse(autoCompleteAndFinish, out m_AutoCompleteAndFinish);
		}
	}
}
