/*
 * A UI button that carries a recipe name set in the Inspector.
 */
using UnityEngine;

public class RecipeButton : UIButton
{
    [SerializeField]
    private string m_RecipeName;

    public string RecipeName
    {
        get { return m_RecipeName; }
    }
}
