/*
 * Places decorating stickers on the stage, with an optional fixed start scale and an optional cap
 * on how far they can be scaled. Both settings use -1 to mean unset. When a start scale is set,
 * dragged and tapped stickers spawn at that uniform scale and the base anchor scaling of the
 * container is skipped. When it is unset, the item container's world scale is used and the base
 * scaling runs. A set max scale replaces the sticker's maximum ratio and also derives its minimum
 * ratio.
 */
using System;
using UnityEngine;

public class DecoratingStickerOnStageManager : StickerOnStageManager
{
	protected const float MINIMUM_SCALE = 0.5f;

	protected float m_StickerStartScale = -1;
	public float StickerStartScale
	{
		get
		{
			return m_StickerStartScale;
		}
		set
		{
			m_StickerStartScale = value;
		}
	}

	protected float m_StickerMaxScale = -1;
	public float StickerMaxScale
	{
		get
		{
			return m_StickerMaxScale;
		}
		set
		{
			m_StickerMaxScale = value;
		}
	}

	public override DroppedItem AddStickerDragged(ItemContainer itemContainer)
	{
		Vector3 stickerScale = Vector3.one;
		if(m_StickerStartScale != -1)
		{
			stickerScale = new Vector3(m_StickerStartScale, m_StickerStartScale, m_StickerStartScale);
		}
		else
		{
			stickerScale = itemContainer.transform.lossyScale;
		}
		return AddSticker(itemContainer.m_ItemId, itemContainer.transform.position, itemContainer.transform.eulerAngles, stickerScale);
	}

	public override DroppedItem AddStickerFromTap(ItemContainer itemContainer)
	{
		// A tapped sticker lands near the tap anchor, or near the origin without one, jittered on
		// x and y within m_DropItemMaxOffset and never rotated.
		Vector3 stickerPosition = (m_StickerOnStageFromTapPosition == null) ? Vector3.zero : m_StickerOnStageFromTapPosition.position;
		stickerPosition += new Vector3(UnityEngine.Random.Range(-m_DropItemMaxOffset.x, m_DropItemMaxOffset.x), UnityEngine.Random.Range(-m_DropItemMaxOffset.y, m_DropItemMaxOffset.y), 0);
		Vector3 stickerScale = Vector3.one;
		if(m_StickerStartScale != -1)
		{
			stickerScale = new Vector3(m_StickerStartScale, m_StickerStartScale, m_StickerStartScale);
		}
		else
		{
			stickerScale = itemContainer.transform.lossyScale;
		}
		return AddSticker(itemContainer.m_ItemId, stickerPosition, Vector3.zero, stickerScale);
	}

	protected override void SetStickerRatios(TransformableController sticker, GameObject stickerContainer)
	{
		base.SetStickerRatios(sticker, stickerContainer);

		if(m_StickerMaxScale != -1)
		{
			sticker.m_MaxScaleRatio = m_StickerMaxScale;
			// With both values set, for example max 2 and start 0.8, the minimum becomes 1.2. With
			// the start scale unset, the minimum set by the base call is kept. Either way it is
			// clamped to at least MINIMUM_SCALE, which is 0.5.
			float min = (m_StickerStartScale != -1) ? (m_StickerMaxScale - m_StickerStartScale) : sticker.m_MinScaleRatio;
			sticker.m_MinScaleRatio = Mathf.Max(MINIMUM_SCALE, min);
		}
	}

	protected override void ScaleContainerToAnchor(GameObject stickerContainer)
	{
		if(m_StickerStartScale == -1)
		{
			base.ScaleContainerToAnchor(stickerContainer);
		}
	}
}
