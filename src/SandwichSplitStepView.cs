/// <summary>
/// Concrete view for the sandwich split step, closing the generic SandwichSplitStepView over
/// SandwichSplitRecipeStep.
/// </summary>
public class SandwichSplitStepView : SandwichSplitStepView<SandwichSplitRecipeStep>
{
}
