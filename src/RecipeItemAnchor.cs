/*
 * Holds one placed item for a scene anchor of a given type. SetItem destroys any previous item,
 * marks the anchor taken and parents the new item at the anchor's origin. RemoveItem destroys the
 * item and frees the anchor.
 */
using UnityEngine;

/// <summary>
/// The step view reads this BoxCollider to decide whether a dropped item lies over the anchor.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class RecipeItemAnchor : MonoBehaviour
{
    protected object m_Item = null;
    protected string m_ItemId = null;
    [SerializeField]
    protected string m_AnchorType = string.Empty;
    protected bool m_Available = true;

    public bool IsAvailable
    {
        get { return m_Available; }
    }

    public object Item
    {
        get { return m_Item; }
    }

    public string ItemId
    {
        get { return m_ItemId; }
    }

    public string AnchorType
    {
        get { return m_AnchorType; }
    }

    public virtual void SetItem(string id, object item)
    {
        RemoveItem();

        m_Available = false;
        m_Item = item;
        m_ItemId = id;
        PlaceItem(item);
    }

    public virtual void RemoveItem()
    {
        if (m_Item != null)
        {
            if (m_Item is Component)
            {
                DestroyImmediate(((Component)m_Item).gameObject);
            }
            else
            {
                DestroyImmediate((GameObject)m_Item);
            }

            m_Available = true;
            m_Item = null;

            // On low-end devices, freeing an anchor also unloads unused assets and forces a
            // garbage collection.
            if (HardwareManager.Instance.IsLowEndDevice())
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }
    }

    /// <summary>
    /// Zeroes local position and rotation and sets unit scale, so the item takes on the anchor's
    /// transform.
    /// </summary>
    protected virtual void PlaceItem(object item)
    {
        // Need to set the parent while the model is displayed.
        ((GameObject)item).transform.parent = transform;
        ((GameObject)item).transform.localPosition = Vector3.zero;
        ((GameObject)item).transform.localEulerAngles = Vector3.zero;
        ((GameObject)item).transform.localScale = Vector3.one;
    }
}
