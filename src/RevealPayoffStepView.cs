/// <summary>
/// Concrete view for the payoff reveal step, closing the generic RevealPayoffStepView over
/// RevealPayoffRecipeStep.
/// </summary>
public class RevealPayoffStepView : RevealPayoffStepView<RevealPayoffRecipeStep>
{
}
