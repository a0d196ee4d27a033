/*
 * Button that carries a recipe name and returns every sprite under its close button for fading.
 */
using UnityEngine;

public class RecipeCardButton : UIButton
{
	public string m_RecipeName;

	public UIButton m_CloseButton;

	public BudgeSprite[] SpritesToFade
	{
		get
		{
			return m_CloseButton.gameObject.GetComponentsInChildren<BudgeSprite>();
		}
	}
}
