using UnityEngine;

/// <summary>
/// Builds lunchboxes saved in the gallery: the shape prefab named by the item's shape id is loaded
/// from Resources under the given folder, and the item's saved textures are put on it. Thumbnail
/// builds (the small lunchboxes of the cafeteria and the gallery slots) return their SelneRen; the
/// full resolution build returns the LunchboxShape.
/// </summary>
public static class LunchboxBuilder
{
	private const string TEXTURE_PROPERTY = "_MainTex";

	/// <summary>
	/// Builds the thumbnail lunchbox of the gallery item under the anchor, using the thumbnails
	/// already loaded on the item. Returns null when there is no item, no shape or no prefab.
	/// </summary>
	public static SelneRen LoadLunchbox(string buildPath, GameObject anchor, GalleryItemData galleryItem)
	{
		if (galleryItem == null)
		{
			return null;
		}
		if (string.IsNullOrEmpty(galleryItem.ShapeID))
		{
			galleryItem.LoadShapeID();
		}

		GameObject lunchbox = InstantiateShape(buildPath, galleryItem.ShapeID);
		if (lunchbox == null)
		{
			return null;
		}

		if (anchor != null)
		{
			// The prefab keeps its authored scale under the anchor, as the shape layer does.
			Vector3 scale = lunchbox.transform.localScale;
			lunchbox.transform.parent = anchor.transform;
			lunchbox.transform.localPosition = Vector3.zero;
			lunchbox.transform.localEulerAngles = Vector3.zero;
			lunchbox.transform.localScale = scale;
		}

		SelneRen selneRen = lunchbox.GetComponentInChildren<SelneRen>();
		if (selneRen == null)
		{
			Object.Destroy(lunchbox);
			return null;
		}

		SetTexture(selneRen.SurfaceTexture, galleryItem.Thumbnail);
		SetTexture(selneRen.SurfaceTextureStickers, galleryItem.ThumbnailStickerTexture);
		SetTexture(selneRen.GlitterTexture, galleryItem.ThumbnailGlitter);
		return selneRen;
	}

	/// <summary>
	/// Builds the thumbnail lunchbox of the gallery item at this index (oldest first); null when the
	/// gallery has no such item.
	/// </summary>
	public static SelneRen LoadLunchboxByIndex(string buildPath, GameObject anchor, int galleryItemIndex)
	{
		if (galleryItemIndex < 0)
		{
			return null;
		}
		GalleryItemData galleryItem = GalleryItemManager.Instance.GetGalleryItem(galleryItemIndex);
		if (galleryItem == null)
		{
			return null;
		}
		galleryItem.LoadShapeID();
		galleryItem.LoadThumbnail();
		galleryItem.LoadThumbnailGlitter();
		return LoadLunchbox(buildPath, anchor, galleryItem);
	}

	/// <summary>
	/// Builds the thumbnail lunchbox of the newest gallery item.
	/// </summary>
	public static SelneRen LoadLastLunchboxCreated(string buildPath, GameObject anchor)
	{
		return LoadLunchboxByIndex(buildPath, anchor, GalleryItemManager.Instance.GalleryItems.Count - 1);
	}

	/// <summary>
	/// Builds the full size lunchbox of the gallery item, unparented, with its full resolution
	/// surface, sticker and glitter textures (the item's textures are released afterwards).
	/// </summary>
	public static LunchboxShape LoadFullResLunchbox(string buildPath, GalleryItemData galleryItem)
	{
		if (galleryItem == null)
		{
			return null;
		}
		if (string.IsNullOrEmpty(galleryItem.ShapeID))
		{
			galleryItem.LoadShapeID();
		}

		GameObject lunchbox = InstantiateShape(buildPath, galleryItem.ShapeID);
		if (lunchbox == null)
		{
			return null;
		}

		LunchboxShape lunchboxShape = lunchbox.GetComponentInChildren<LunchboxShape>();
		if (lunchboxShape == null)
		{
			Object.Destroy(lunchbox);
			return null;
		}

		lunchboxShape.ApplySurfaceAndGlitterTextures(galleryItem);
		return lunchboxShape;
	}

	private static GameObject InstantiateShape(string buildPath, string shapeID)
	{
		if (string.IsNullOrEmpty(shapeID))
		{
			return null;
		}
		GameObject prefab = Resources.Load(buildPath + shapeID) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("LunchboxBuilder: no lunchbox prefab at " + buildPath + shapeID);
			return null;
		}
		GameObject lunchbox = Object.Instantiate(prefab) as GameObject;
		lunchbox.name = shapeID;
		return lunchbox;
	}

	private static void SetTexture(Renderer renderer, Texture texture)
	{
		if (renderer != null && texture != null)
		{
			renderer.material.SetTexture(TEXTURE_PROPERTY, texture);
		}
	}
}
