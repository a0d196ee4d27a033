/*
 * Keeps the lunchbox's placed stickers as children of this layer and clips them to the lunchbox
 * shape through WorldSpaceMask components. OnShapeSet stores the shape's mask texture and pushes
 * it to every sticker. UpdateStickerMask repeats that after the lunchbox is transformed, and
 * AddSticker masks a single new sticker. The mask scale is computed from the shape's current
 * transform scales each time.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickerLayer : LunchboxLayer 
{

    private const string SAVE_STICKERS_KEY = "StickersSaveKey";

    private Dictionary<GameObject, Vector3> m_OriginalStickerPositions;

    [SerializeField]
    private Transform m_WorldSpaceMaskAnchor;
    private Texture2D m_Mask;

    /// <summary>
    /// Base mask size, multiplied by three transform scales in GetMaskScale.
    /// </summary>
    private readonly Vector2 RAW_LUNCHBOX_MASK_TEXTURE_SIZE = new Vector2(1024, 768);

    // NEW STICKER LAYERS
    private List<GameObject> m_Stickers = new List<GameObject>();

    // At least this distance needs to pass before a sticker is considered "moved"
    private const float STICKER_POSITION_DELTA = 0.01f;


    public List<GameObject> Stickers
    {
        get
        {
            return m_Stickers;
        }
    }

    public void OnShapeSet(Texture2D shapeMask) {
        m_Mask = shapeMask;
        UpdateStickerMask();
    }


    ////////////// USE THIS METHOD AFTER TRANSFORMING THE LUNCHBOX
    public void UpdateStickerMask() {
        Vector2 maskScale = GetMaskScale();
        // Null entries are skipped, since a destroyed sticker compares equal to null in Unity and
        // stays in the list until RemoveSticker takes it out.
        foreach (GameObject sticker in m_Stickers) {
            if (sticker != null) {
                // The true argument includes inactive children, so masks on hidden parts are
                // updated too.
                WorldSpaceMask[] wsms = sticker.GetComponentsInChildren<WorldSpaceMask>(true);
                foreach (WorldSpaceMask wsm in wsms) {
                    wsm.SetMask(m_WorldSpaceMaskAnchor, m_Mask, maskScale);
                }
            }
        }
    }

    public void ChangeStickerClippingAlpha(float newAlpha) {
        foreach (GameObject sticker in m_Stickers) {
            if (sticker != null) {
                WorldSpaceMask[] wsms = sticker.GetComponentsInChildren<WorldSpaceMask>(true);
                foreach (WorldSpaceMask wsm in wsms) {
                    wsm.SetAlpha(newAlpha);
                }
            }
        }
    }


    public virtual void AddSticker(GameObject sticker, float maskAlpha = 0.0f) {
        m_Stickers.Add(sticker);

        // Assigning transform.parent keeps the world position and adjusts local scale; the saved z
        // and scale restore the sticker's previous local values, while x and y keep the
        // world-preserving result.
        float z = sticker.transform.localPosition.z;
        var originalScale = sticker.transform.localScale;
        sticker.transform.parent = transform;
        sticker.transform.localPosition = new Vector3(sticker.transform.localPosition.x, sticker.transform.localPosition.y, z);
        sticker.transform.localScale = originalScale;
        WorldSpaceMask[] wsms = sticker.GetComponentsInChildren<WorldSpaceMask>(true);
        Vector2 maskScale = GetMaskScale();
        foreach (WorldSpaceMask wsm in wsms) {
            wsm.SetMask(m_WorldSpaceMaskAnchor, m_Mask, maskScale);
            // maskAlpha defaults to 0; CustomStickerOnStageManager passes 0.2.
            wsm.SetAlpha(maskAlpha);
        }
    }

    ///////////// USE THIS METHOD WHEN REMOVING A STICKER
    public virtual void RemoveSticker(GameObject sticker) {
        // Only the list entry is removed; the GameObject is neither destroyed nor unparented here.
        if (m_Stickers.Contains(sticker))
            m_Stickers.Remove(sticker);

    }

    public void RemoveOldestSticker() {
    }

    private Vector2 GetMaskScale() {
        // Per axis: raw size × shape mask transform scale × shape layer scale × this layer's
        // parent scale; for example, 1024 × 0.5 × 1 × 2 gives 1024 on x.
        return new Vector2(
            RAW_LUNCHBOX_MASK_TEXTURE_SIZE.x * LunchboxManagerParent.ShapeLayer.LunchboxShape.MaskScalingTransform.localScale.x *
                LunchboxManagerParent.ShapeLayer.transform.localScale.x * transform.parent.localScale.x,
            RAW_LUNCHBOX_MASK_TEXTURE_SIZE.y * LunchboxManagerParent.ShapeLayer.LunchboxShape.MaskScalingTransform.localScale.y *
                LunchboxManagerParent.ShapeLayer.transform.localScale.y * transform.parent.localScale.y);
    }
}
