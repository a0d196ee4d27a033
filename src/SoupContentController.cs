/*
 * Loads soup special ingredients from the soup layer path and stacks them on an anchor. The first
 * sits at the anchor's origin and each later one sits 0.1 nearer in z than the one before. Without
 * an anchor, placement falls back to the base.
 */
using UnityEngine;

public class SoupContentController : BowlContentController
{
    private const string LAYER_PATH = "SpecialIngredient/IngredientLayer/Soup";
    private const float NEW_INGREDIENT_Z_DIFFERENCE = -0.1f;

    public Transform m_SpecialIngredientAnchorPoint;

    private SpecialIngredient m_PreviousSpecialIngredient;

    protected override SpecialIngredient LoadSpecialIngredient(string ingredientType)
    {
        return RecipeAssetsLoader.LoadAssetItem<SpecialIngredient>(ingredientType, LAYER_PATH);
    }

    protected override void PositionSpecialIngredient(SpecialIngredient specialIngredient)
    {
        // The fallback does not update m_PreviousSpecialIngredient.
        if (m_SpecialIngredientAnchorPoint == null)
        {
            base.PositionSpecialIngredient(specialIngredient);

            return;
        }

        specialIngredient.transform.parent = m_SpecialIngredientAnchorPoint;

        if (null != m_PreviousSpecialIngredient)
        {
            // Starting at 0, the second ingredient gets z -0.1 and the third -0.2. If the previous
            // one was destroyed, Unity's null check is true and stacking restarts at 0.
            specialIngredient.transform.localPosition = new Vector3(0, 0, m_PreviousSpecialIngredient.transform.localPosition.z + NEW_INGREDIENT_Z_DIFFERENCE);
        }
        else
        {
            specialIngredient.transform.localPosition = Vector3.zero;
        }

        m_PreviousSpecialIngredient = specialIngredient;
        specialIngredient.transform.localEulerAngles = Vector3.zero;
        specialIngredient.transform.localScale = Vector3.one;
    }
}
