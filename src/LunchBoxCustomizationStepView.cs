/// <summary>
/// Customization step view bound to the customization recipe step
/// </summary>
public class LunchBoxCustomizationStepView : LunchBoxCustomizationStepView<LunchBoxCustomizationRecipeStep>
{
}
