/*
 * Lunch box drag-to-anchors recipe step, passing its SecurityElement to the base constructor.
 */
using System.Security;
using UnityEngine;

public class LunchBoxDragToAnchorsRecipeStep : DragToAnchorsRecipeStep
{
	public LunchBoxDragToAnchorsRecipeStep(SecurityElement child) : base(child) {}
}
