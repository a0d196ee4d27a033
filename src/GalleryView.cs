/*
 * Calls CleanItem on every gallery item when this view is destroyed.
 */
using UnityEngine;

public class GalleryView : View
{
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		GalleryItemManager.Instance.CleanGallery();
	}
}
