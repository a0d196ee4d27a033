// Stand-in for the studio framework's DraggableItemContainerManager: the parent of a draggable scroll list's containers, which copies a container when it is dragged out.
using UnityEngine;

public class DraggableItemContainerManager : MonoBehaviour
{
    // A copy of the container beside it (same parent, local place, name).
    public virtual GameObject Clone(GameObject objToClone)
    {
        return CloneInPlace(objToClone);
    }

    internal static GameObject CloneInPlace(GameObject objToClone)
    {
        Transform original = objToClone.transform;
        GameObject clone = Instantiate(objToClone);
        clone.name = objToClone.name;
        clone.transform.parent = original.parent;
        clone.transform.localPosition = original.localPosition;
        clone.transform.localRotation = original.localRotation;
        clone.transform.localScale = original.localScale;
        return clone;
    }
}
