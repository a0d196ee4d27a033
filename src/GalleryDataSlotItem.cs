/*
 * Holds the gallery item shown in one slot. Assigning an item loads its shape ID, thumbnail and
 * glitter, builds a lunchbox under the slot's anchor from the thumbnail build path, and sizes the
 * lunchbox's mask relative to that anchor.
 */
using UnityEngine;

public class GalleryDataSlotItem : MonoBehaviour
{
	
	protected GalleryItemData m_GalleryItem;

	public GalleryItemData GalleryItem
	{
		get{ return m_GalleryItem;}
	}

	[SerializeField]
	private Transform m_ItemAnchor = null;

	[SerializeField]
	private UIButton m_Button;

	public UIButton Button
	{
		get{ return m_Button;}
	}

	[SerializeField]
	private string m_ThumbailBuildPath = "Prefabs/Cafeteria/";

	public virtual bool SetGalleryItem(GalleryItemData galleryItem)
	{
		// The item is stored before any check, so a null item or a failed build still replaces the
		// previous item.
		m_GalleryItem = galleryItem;
		if(m_GalleryItem != null)
		{
			if(m_ItemAnchor != null)
			{
				m_GalleryItem.LoadShapeID();
				m_GalleryItem.LoadThumbnail();
				m_GalleryItem.LoadThumbnailGlitter();
				SelneRen lunchbox = LunchboxBuilder.LoadLunchbox(m_ThumbailBuildPath, m_ItemAnchor.gameObject, m_GalleryItem);
				if(lunchbox!=null)
				{
					lunchbox.m_ScalingParent = m_ItemAnchor;
					lunchbox.SetMaskSize();
					return true;
				}
			}
		}
		// Returns false for a null item, a missing anchor or a lunchbox that could not be built.
		return false;
	}
}
