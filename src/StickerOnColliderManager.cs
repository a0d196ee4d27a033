/*
 * Restricts sticker placement to a 2D polygon collider on the current decorating step's bounding
 * object. While a sticker is dragged, its mesh renderers are gathered on the first move and shown
 * at half alpha whenever its position is outside the collider. A dragged drop outside the collider
 * returns no sticker, and a sticker released outside is removed. The collider is looked up lazily
 * and retried on each check until it is found; while none is found, every position counts as
 * outside.
 */
using UnityEngine;

public class StickerOnColliderManager : StickerOnStageManager
{
	private MeshRenderer[] m_CurrentMeshRenderers;
	private PolygonCollider2D m_Collider;
	private bool m_IsItemDragged;
	private float m_InvalidPlacementAlpha = 0.5f;
	private float m_ValidPlacementAlpha = 1.0f;

	public override DroppedItem AddStickerDragged(ItemContainer itemContainer)
	{
		if(IsStickerInCollider(itemContainer.gameObject))
		{
			return AddSticker(itemContainer.m_ItemId, itemContainer.transform.position, itemContainer.transform.eulerAngles, itemContainer.transform.lossyScale);
		}

		return null;
	}

	protected override void OnStickerTouchMove(GameObject stickerObj, Vector3 touchPosition)
	{
		base.OnStickerTouchMove(stickerObj, touchPosition);

		if(!m_IsItemDragged)
		{
			m_IsItemDragged = true;
			m_CurrentMeshRenderers = stickerObj.GetComponentsInChildren<MeshRenderer>();
		}

		if(IsStickerInCollider(stickerObj))
		{
			SetMeshRenderersAlpha(m_ValidPlacementAlpha);
		}
		else
		{
			SetMeshRenderersAlpha(m_InvalidPlacementAlpha);
		}
	}

	protected override void OnStickerTouchEnded(GameObject stickerObj, Vector3 touchPosition)
	{
		base.OnStickerTouchEnded(stickerObj, touchPosition);

		if(!IsStickerInCollider(stickerObj))
		{
			RemoveSticker(stickerObj);
		}

		// Resetting here makes the next drag collect renderers again for whichever sticker it
		// moves.
		m_IsItemDragged = false;
		m_CurrentMeshRenderers = null;
	}

	protected virtual void RetrieveStickerCollider()
	{
		// Finds the bounding object by its name with Unity's clone suffix, which assumes an
		// instantiated copy exists.
		GameObject boundingObject = GameObject.Find(((DecoratingRecipeStep)RecipeManager.Instance.GetCurrentRecipeStep()).BoundingObject + "(Clone)");

		if(boundingObject != null)
		{
			m_Collider = boundingObject.GetComponentInChildren<PolygonCollider2D>();
		}
	}

	private bool IsStickerInCollider(GameObject stickerObj)
	{
		if(m_Collider == null)
		{
			RetrieveStickerCollider();
		}
		if(m_Collider != null)
		{
			return m_Collider.OverlapPoint(stickerObj.transform.position);
		}
		else
		{
			return false;
		}
	}

	private void SetMeshRenderersAlpha(float alpha)
	{
		foreach(MeshRenderer meshRenderer in m_CurrentMeshRenderers)
		{
			Color color = meshRenderer.material.color;
			color.a = alpha;
			meshRenderer.material.color = color;
		}
	}
}
