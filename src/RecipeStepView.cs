/*
 * Binds the generic step view to RecipeStep without adding members.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeStepView : RecipeStepView<RecipeStep>
{
    public RecipeStepView() {}
}
