using UnityEngine;

/// <summary>
/// Marks the container of a sticker (or decoration) that was dropped on stage. The sticker's
/// visual is its first child; the sticker managers find placed stickers by this component.
/// </summary>
public class DroppedItem : MonoBehaviour
{
    [SerializeField]
    protected string m_ItemId = string.Empty;

    /// <summary>
    /// Id of the tray item the sticker was made from.
    /// </summary>
    public string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }
}
