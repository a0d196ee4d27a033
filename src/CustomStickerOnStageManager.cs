/*
 * Extends the sticker stage so stickers it adds are handed to the lunchbox's StickerLayer, and
 * stickers it removes are dropped from it too. The tap and drag entry points remember the source
 * container. AddSticker then reads that container to give the sticker its touch-end sound and
 * lunchbox link, and clears it afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomStickerOnStageManager : StickerOnStageManager 
{

    private static CustomStickerOnStageManager m_Instance;
    private ItemContainer m_CurrentItemContainer;

    public LunchboxManager m_LunchboxManager;

    /// <summary>
    /// Applied to every sticker AddSticker returns, replacing the scale argument it was given.
    /// </summary>
    private readonly Vector3 TRANSFORMABLE_CONTROLLER_STARTING_SCALE = new Vector3(0.875f, 0.875f, 1.0f);

    public static CustomStickerOnStageManager Instance 
    {
        get 
        {
            // Found in the scene on first use and cached; stays null if no instance exists.
            if (m_Instance == null)
                m_Instance = FindObjectOfType<CustomStickerOnStageManager>();
            return m_Instance;
        }
    }

    public override void RemoveOldestSticker() 
    {
        base.RemoveOldestSticker();
        m_LunchboxManager.StickerLayer.RemoveOldestSticker();
    }

    public override DroppedItem AddStickerDragged(ItemContainer itemContainer)
    {
        // Stored for the AddSticker override below, which copies the container's touch-end sound
        // onto the sticker and then clears this field.
        m_CurrentItemContainer = itemContainer;
        return base.AddStickerDragged(m_CurrentItemContainer);
    }

    public override DroppedItem AddStickerFromTap(ItemContainer itemContainer)
    {
        m_CurrentItemContainer = itemContainer;
        return base.AddStickerFromTap(m_CurrentItemContainer);
    }

    public override DroppedItem AddSticker(string stickerId, Vector3 position, Vector3 rotation, Vector3 scale, Dictionary<string, string> parameters = null)
    {
        var d = base.AddSticker(stickerId, position, rotation, scale, parameters);
        d.transform.localScale = TRANSFORMABLE_CONTROLLER_STARTING_SCALE;

        // Wires up the sticker at index 0 of m_StickersOnStage; with an empty list nothing is
        // wired and the stored container is kept.
        if (m_StickersOnStage.Count > 0)
        {
            GameObject stickerGameObject = m_StickersOnStage[0];

            StickerTouchBehaviour stb = stickerGameObject.GetComponent<StickerTouchBehaviour>();
            if (stb != null && m_CurrentItemContainer != null)
            {
                stb.m_LunchboxManager       = m_LunchboxManager;
                stb.m_SFXTouchEnd = m_CurrentItemContainer.m_SFXTouchEnded;
            }

            MeshRenderer[] stickerMeshRenderers = stickerGameObject.GetComponentsInChildren<MeshRenderer>();

            WorldSpaceMask worldSpaceMask = null;
            // Every MeshRenderer without a WorldSpaceMask gets one, so StickerLayer can clip each
            // rendered part to the lunchbox shape.
            foreach(MeshRenderer meshRenderer in stickerMeshRenderers)
            {
                worldSpaceMask = meshRenderer.GetComponent<WorldSpaceMask>();
                if (worldSpaceMask == null)
                {
                    meshRenderer.gameObject.AddComponent<WorldSpaceMask>();
                }
            }

            // 0.2 is the clipping alpha StickerLayer gives this sticker's masks.
            m_LunchboxManager.StickerLayer.AddSticker(stickerGameObject, 0.2f);
            m_CurrentItemContainer = null;
        }

        return d;
    }

    public override void RemoveSticker(GameObject stickerContainer)
    {
        // The layer forgets the sticker before the base removal runs.
        m_LunchboxManager.StickerLayer.RemoveSticker(stickerContainer);
        base.RemoveSticker(stickerContainer);
    }
}
