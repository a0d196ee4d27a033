/// <summary>
/// Droppable of the lunchbox recipes: an item poured into a bowl or lunchbox. It is loaded and
/// driven like any DroppableIngredient (Init, StartDropping, StopDropping, observers told when the
/// drop completes); subclasses such as NoParticlesSystemDroppableIngredients replace the particle
/// drop with their own.
/// </summary>
public class LunchboxDroppableItem : DroppableIngredient
{
}
