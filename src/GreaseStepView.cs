using UnityEngine;

using TelraTia.Extensions;

/**
 * Step with a revealing canvas and a grease tool
 */
public class GreaseStepView : GreaseStepView<GreaseRecipeStep> {}

/**
 * Step with a revealing canvas and a grease tool, use it to override types
 */
public class GreaseStepView<T> : RevealingStepView<T> where T : RevealingRecipeStep
{
    protected override void Start()
    {
        base.Start();
        // The grease item tag is set only after the base Start has run.
        this.m_ItemTag = "GreaseObject";
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        GreaseTool greaseTool = this.m_RevealingTool as GreaseTool;
        // The tool is handed the canvases it must wipe once the step starts.
        greaseTool.Canvas = this.m_Canvas;
    }

    /// <summary>
    /// This step places no buttons.
    /// </summary>
    protected override void LoadAndPlaceButtons()
    {
    }

    protected override void OnItemDisplayStarted()
    {
        base.OnItemDisplayStarted();

        foreach(RevealingCanvas canvas in m_Canvas)
        {
            // Each canvas is drawn in white for both of its colours.
            canvas.SetColors(Color.white, Color.white);
        }
    }

    protected override void OnRevealingCompleted()
    {
        // Every canvas is cleared to white before the tool is removed and the step advances.
        foreach(RevealingCanvas canvas in m_Canvas)
        {
            canvas.Clear(Color.white);
        }

        UnregisterRecipeItem(m_RevealingTool);
        OnNextStep();
    }
}
