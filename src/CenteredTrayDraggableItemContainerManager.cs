using UnityEngine;

/// <summary>
/// Clone stops any running tween on the original, clones it, then strips the hover component from
/// the original.
/// </summary>
public class CenteredTrayDraggableItemContainerManager : DraggableItemContainerManager
{
    public override GameObject Clone(GameObject objToClone)
    {
        // Stop tweening from finishing early
        // (from itemContainer scale because of the hover mouse over)
        iTween.Stop(objToClone);

        // clone
        GameObject clonedObj = base.Clone(objToClone);

        // remove the hover animation from the original object
        ItemSelectedHover itemHover = objToClone.GetComponent<ItemSelectedHover>();

        if (itemHover != null)
        {
            // The hover component is removed only after base.Clone has copied the object.
            Object.Destroy(itemHover);
        }

        return clonedObj;
    }
}
