/*
 * Concrete drag-to-anchors view bound to DragToAnchorsRecipeStep.
 */
using UnityEngine;

public class DragToAnchorsStepView : DragToAnchorsStepView<DragToAnchorsRecipeStep>
{
}
