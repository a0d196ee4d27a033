/*
 * Turns taps, drags and drops on item containers into stickers placed on a lunchbox, and plays a
 * one-time wiggle-and-pulse hint on the first sticker placed. The tap, drag and drop handlers
 * first filter out empty ids, recipes and locked rewards. They then ask StickerOnStageManager for
 * room, create the sticker, cap its scale and play a sound. m_IsItemDragged pairs each
 * BeginStickerDrag with one EndStickerDrag on StickerGameManager. The hint is a chain of iTween
 * tweens: each step's completion callback starts the next step by name, and all steps act on
 * m_HintStickerGameObject.
 */
using System.Collections;
using TelraTia.Extensions;
using UnityEngine;

public class CustomStickerItemManager : ItemManager
{
    public PolygonCollider2D m_LunchBoxShapeCollider;
    [SerializeField]
    private AudioClip m_StickerAddSFX;
    private static readonly Vector3 HINT_MAX_SCALE_SIZE = new Vector3(1.15f, 1.15f, 1f);
    private static readonly Vector3 HINT_MIN_SCALE_SIZE = new Vector3(0.85f, 0.85f, 1f);
    /// <summary>
    /// Captured in ThirdRotationComplete just before the scale pulse, so SecondScaleComplete can
    /// return the sticker to its size at that moment; HINT_MAX_SCALE_SIZE and HINT_MIN_SCALE_SIZE
    /// are absolute scales, not multipliers of this one.
    /// </summary>
    private Vector3 m_HintOriginalScale = Vector3.zero;
    private bool m_IsItemDragged;

    private const float STICKER_SCALE = 1.25f;
    private const float HINT_ROTATION_DURATION = 2f;
    private const float HINT_SCALE_DURATION = 2f;
    private const float HINT_ROTATIONAL_DEGREES = 15f;
    private GameObject m_HintStickerGameObject;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Halts any hint tween still running on the sticker, so the callback chain ends together
        // with this manager.
        if (null != m_HintStickerGameObject)
        {
            iTween.Stop(m_HintStickerGameObject);
        }
    }

    protected override void OnItemTouchTap(ItemContainer itemContainer)
    {
        // A locked reward item fails here, and CanPlaceSticker plays the gift sequence instead;
        // empty ids and recipes are dropped before the base tap handling runs.
        if (!CanPlaceSticker(itemContainer.m_ItemId))
        {
            return;
        }

        base.OnItemTouchTap(itemContainer);

        // Only unlocked items reach EndStickerTap; when the stage is full no sticker is added, but
        // the tap is still ended and the drag flag is cleared.
        if (LockableItem.IsItemUnlocked(itemContainer.m_ItemId))
        {
            if (StickerOnStageManager.Instance.CanAddStickers())
            {
                DroppedItem droppedItem = StickerOnStageManager.Instance.AddStickerFromTap(itemContainer);
                this.SetMaxScaleTransformableComponent(droppedItem);

                if (null != m_StickerAddSFX)
                {
                    AudioManager.Instance.PlaySFX(m_StickerAddSFX);
                }

                // The hint flag is static on RecipeManager and StickerPlacementHint sets it
                // itself, so only the first sticker placed while it is false gets the hint.
                if (!RecipeManager.m_StickerHintHasPlayed)
                {
                    StickerPlacementHint(droppedItem.gameObject);
                }
            }

            StickerGameManager.Instance.EndStickerTap(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
            m_IsItemDragged = false;
        }
    }

    protected override void OnItemTouchDrop(ItemContainer itemContainer)
    {
        if (!CanPlaceSticker(itemContainer.m_ItemId))
        {
            // A rejected drop still closes a drag that OnItemTouchDrag opened, so each
            // BeginStickerDrag gets its EndStickerDrag.
            if (m_IsItemDragged)
            {
                StickerGameManager.Instance.EndStickerDrag(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
                m_IsItemDragged = false;
            }

            return;
        }

        base.OnItemTouchDrop(itemContainer);

        // Placement needs all three: the container's polygon overlaps the lunchbox shape, the
        // touch is outside the deletion area, and the stage has room; otherwise the drag just ends
        // with no sticker.
        if (this.IsInsideCollider(itemContainer)
            && !StickerGameManager.Instance.IsInDeletionArea(itemContainer.CurrentTouchedPosition)
            && StickerOnStageManager.Instance.CanAddStickers())
        {
            DroppedItem droppedItem = StickerOnStageManager.Instance.AddStickerDragged(itemContainer);
            this.SetMaxScaleTransformableComponent(droppedItem);

            if (null != m_StickerAddSFX)
            {
                AudioManager.Instance.PlaySFX(m_StickerAddSFX);
            }

            if (!RecipeManager.m_StickerHintHasPlayed)
            {
                StickerPlacementHint(droppedItem.gameObject);
            }
        }

        StickerGameManager.Instance.EndStickerDrag(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
        m_IsItemDragged = false;
    }

    protected override void OnItemTouchDrag(ItemContainer itemContainer)
    {
        // Same filter as the start of CanPlaceSticker but without the reward check, so locked
        // items can still be dragged; the gift sequence only plays on tap or drop.
        if (string.IsNullOrEmpty(itemContainer.m_ItemId) || GenericFunctions.IsRecipe(itemContainer.m_ItemId))
        {
            return;
        }

        base.OnItemTouchDrag(itemContainer);

        // The flag makes BeginStickerDrag run once per drag, on the first drag event rather than
        // on every move.
        if (!m_IsItemDragged)
        {
            m_IsItemDragged = true;
            StickerGameManager.Instance.BeginStickerDrag();
        }
    }

    /// <summary>
    /// Returns true only for default items and for items whose achievement is complete. For any
    /// other non-recipe item it also plays the gift-selected sequence, when the current view is a
    /// LunchBoxStickerStepView.
    /// </summary>
    private bool CanPlaceSticker(string itemID)
    {
        if (string.IsNullOrEmpty(itemID) || GenericFunctions.IsRecipe(itemID))
        {
            return false;
        }
        
        bool isAchievementComplete = RewardManager.IsAchievementComplete(itemID);
        bool isDefaultItem = RewardManager.IsDefaultItem(itemID);

        if (!isDefaultItem && !isAchievementComplete)
        {
            LunchBoxStickerStepView lunchboxStickerStepView =
                    FlowManager.Instance.CurrentView as LunchBoxStickerStepView;

            if (null != lunchboxStickerStepView)
            {
                lunchboxStickerStepView.PlayGiftSelectedSequence();
            }

            return false;
        }

        return true;
    }

    private void SetMaxScaleTransformableComponent(DroppedItem item)
    {
        TransformableController transformableComponent = item.GetComponent<TransformableController>();

        if (null != transformableComponent)
        {
            // Sets the controller's maximum scale ratio to STICKER_SCALE (1.25); items without a
            // TransformableController are left as they are.
            transformableComponent.m_MaxScaleRatio = CustomStickerItemManager.STICKER_SCALE;
        }
    }

    private bool IsInsideCollider(ItemContainer itemContainer)
    {
        // Uses the first PolygonCollider2D under the container; a container without one never
        // counts as inside, so dropping it places nothing.
        PolygonCollider2D containerCollider2D = itemContainer.GetComponentInChildren<PolygonCollider2D>();

        if (null != containerCollider2D)
        {
            return containerCollider2D.IsCollidingWithPolygon(m_LunchBoxShapeCollider);
        }

        return false;
    }

    private void StickerPlacementHint(GameObject selectedSticker)
    {
        // Set before the tweens start, so another placement during the animation does not start a
        // second hint.
        RecipeManager.m_StickerHintHasPlayed = true;
        m_HintStickerGameObject = selectedSticker;

        Hashtable ht = new Hashtable();
        ht.Add("time", 0.5f);
        ht.Add("rotation", new Vector3(0f, 0f, HINT_ROTATIONAL_DEGREES));
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "FirstRotationComplete");
        // Step 1 of 6: rotate to +15 degrees in 0.5 s. iTween calls the oncomplete method by name
        // on this manager's GameObject, so renaming FirstRotationComplete or its sibling methods
        // breaks the chain.
        iTween.RotateTo(m_HintStickerGameObject, ht);
    }


    //The following are iTween methods for our hinting sequence.
    private void FirstRotationComplete()
    {
        Hashtable ht = new Hashtable();
        ht.Add("time", 1f);
        // Step 2: swing through zero to -30 degrees (15 × -2) over 1 s, a 45-degree sweep given
        // twice the time of the 15-degree moves.
        ht.Add("rotation", new Vector3(0f, 0f, HINT_ROTATIONAL_DEGREES * -2f));
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "SecondRotationComplete");
        iTween.RotateTo(m_HintStickerGameObject, ht);
    }

    private void SecondRotationComplete()
    {
        Hashtable ht = new Hashtable();
        ht.Add("time", 0.5f);
        // Step 3: back to zero in 0.5 s; rotation targets are absolute, so the sticker ends with
        // zero local rotation whatever it had before.
        ht.Add("rotation", new Vector3(0f, 0f, 0f));
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "ThirdRotationComplete");
        iTween.RotateTo(m_HintStickerGameObject, ht);
    }

    private void ThirdRotationComplete()
    {
        m_HintOriginalScale = m_HintStickerGameObject.transform.localScale;

        Hashtable ht = new Hashtable();
        ht.Add("time", 0.5f);
        // Step 4: grow to 1.15 × 1.15 in 0.5 s.
        ht.Add("scale", HINT_MAX_SCALE_SIZE);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "FirstScaleComplete");
        iTween.ScaleTo(m_HintStickerGameObject, ht);
    }

    private void FirstScaleComplete()
    {
        Hashtable ht = new Hashtable();
        ht.Add("time", 1f);
        // Step 5: shrink to 0.85 × 0.85 over 1 s.
        ht.Add("scale", HINT_MIN_SCALE_SIZE);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "SecondScaleComplete");
        iTween.ScaleTo(m_HintStickerGameObject, ht);
    }

    private void SecondScaleComplete()
    {
        Hashtable ht = new Hashtable();
        ht.Add("time", 0.5f);
        // Step 6: return to the saved scale; no oncomplete is set, so the chain stops here. For
        // example, a sticker at 0.875 goes 0.875 → 1.15 → 0.85 → 0.875.
        ht.Add("scale", m_HintOriginalScale);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInOutQuad);

        iTween.ScaleTo(m_HintStickerGameObject, ht);
    }
}
