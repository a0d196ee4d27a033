/// <summary>
/// Concrete lunch box drag-to-anchors view bound to LunchBoxDragToAnchorsRecipeStep, with nothing
/// added.
/// </summary>
public class LunchBoxDragToAnchorsStepView : LunchBoxDragToAnchorsStepView<LunchBoxDragToAnchorsRecipeStep>
{
}
