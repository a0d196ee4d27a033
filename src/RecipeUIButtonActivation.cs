/// <summary>
/// Used in the soup microwave scene.
/// Microwave pressed button event calls this class to load the next recipe's scene
/// </summary>
public class RecipeUIButtonActivation : UIButton
{
	/// <summary>
	/// Loads the recipe named by the action key; an empty or null key loads nothing.
	/// </summary>
	public override void OnButtonFire()
	{
		base.OnButtonFire();
		
		if (!string.IsNullOrEmpty(m_ActionKey))
		{
			RecipeManager.Instance.LoadRecipe(m_ActionKey);
		}
	}
}
