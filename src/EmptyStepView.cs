using UnityEngine;

using TelraTia.Extensions;

/**
 * A step with only text and the next button
 */
public class EmptyStepView : EmptyStepView<EmptyRecipeStep> {}

/**
 * A step with only text and the next button
 */
public class EmptyStepView<T> : RecipeStepView<T> where T : EmptyRecipeStep
{
    public TextMesh m_TextMesh;

    public override void LoadStep()
    {
        base.LoadStep();
        // The text mesh is optional. Without it the step still shows only the Next button.
        if (m_TextMesh != null)
        {
            m_TextMesh.text = m_RecipeStep.SceneText;
        }
        // This step has nothing to complete, so Next is offered as soon as it loads.
        ShowNextButton();
    }
}
