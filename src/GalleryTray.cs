/*
 * Turns taps on gallery item buttons into a callback. OnButtonFire keeps only GalleryItemButton
 * presses whose cell item holds gallery data, and passes that data to m_OnGalleryItemTapAction
 * when one is set.
 */
using UnityEngine;
using System;

public class GalleryTray : ItemManager
{
	public Action<GalleryItemData> m_OnGalleryItemTapAction = null;

	protected override void OnButtonFire(UIButton button)
	{
		if(button is GalleryItemButton)
		{
			GalleryItemButton awardButton = button as GalleryItemButton;
			if(awardButton.m_CellItem != null && awardButton.m_CellItem.GalleryItem != null)
			{
				OnGalleryItemTap(awardButton.m_CellItem.GalleryItem);
			}
		}
	}

	protected virtual void OnGalleryItemTap(GalleryItemData galleryItem)
	{
		if(m_OnGalleryItemTapAction != null)
		{
			m_OnGalleryItemTapAction.Invoke(galleryItem);
		}
	}
}
