/*
 * Keeps the saved gallery items in memory as a lazily created singleton that loads stored items on
 * first access. AddToGallery appends items oldest first and trims the front of the list once it
 * exceeds the item limit. Every removal path ends in ReorderItems, which drops nulls and rewrites
 * each ItemIndex to its list position, so index and position stay equal. CleanGallery and
 * CleanItemFullResolution release item data without removing any items.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GalleryItemManager
{
	private const int DEFAULT_NB_ITEMS = 25;

	private List<GalleryItemData> m_GalleryItemsData = new List<GalleryItemData>();
	public IList<GalleryItemData> GalleryItems
	{
		get{ return m_GalleryItemsData.AsReadOnly(); }
	}

	//----------------------------------------------------
	//
	// SINGLETON
	//
	//----------------------------------------------------

	private static GalleryItemManager m_Instance = null;
	public static GalleryItemManager Instance
	{
		get{ if(m_Instance == null){ m_Instance = new GalleryItemManager(); } return m_Instance; }
	}

	private GalleryItemManager()
	{
		Load();
	}

	~GalleryItemManager()
	{
	}



	//----------------------------------------------------
	//
	// PUBLIC
	//
	//----------------------------------------------------

	public int GetNbTotalItems()
	{
		// The private overload overwrites this default, so the method returns 8.
		int nbItems = DEFAULT_NB_ITEMS;
		GetNbTotalItems(ref nbItems);
		return nbItems;
	}

	public bool AddToGallery(Texture2D thumbnail, Dictionary<string, object> parameters)
	{
		// The new item takes the next index, so it is the newest. For example, at the limit of 8
		// it gets index 8 and the count becomes 9. Item 0 is then removed and the rest are
		// renumbered 0 to 7.
		m_GalleryItemsData.Add(new GalleryItemData(m_GalleryItemsData.Count, thumbnail, parameters));

		if(m_GalleryItemsData.Count > GetNbTotalItems())
		{
			RemoveFromGallery(0);
		}

		return true;
	}

	public void ResetGallery()
	{
		// Walks backwards so each removal leaves the indices still to visit unchanged.
		for(int i = m_GalleryItemsData.Count - 1; i >= 0; --i)
		{
			RemoveFromGallery(i);
		}
	}

	public bool RemoveFromGallery(int itemIndex)
	{
		if(itemIndex < m_GalleryItemsData.Count)
		{
			m_GalleryItemsData[itemIndex].CleanItem();
			m_GalleryItemsData[itemIndex].DeleteItem();
			m_GalleryItemsData[itemIndex] = null;
			m_GalleryItemsData.RemoveAt(itemIndex);
		}
		// Runs even when the index was past the end, so the list is renumbered anyway.
		ReorderItems();
		return true;
	}

	public GalleryItemData GetGalleryItem(int itemIndex)
	{
		if(itemIndex < m_GalleryItemsData.Count)
		{
			return m_GalleryItemsData[itemIndex];
		}
		// An index at or past the count gives null.
		return null;
	}

	public void CleanGallery()
	{
		// Unlike RemoveFromGallery, this keeps the items in the list and never calls DeleteItem.
		foreach(GalleryItemData galleryItemData in m_GalleryItemsData)
		{
			if(galleryItemData != null)
			{
				galleryItemData.CleanItem();
			}
		}
	}
	
	//----------------------------------------------------
	//
	// INTERNAL
	//
	//----------------------------------------------------

	private void ReorderItems()
	{
		// Walks backwards so RemoveAt does not skip the element that shifts into the removed slot.
		for(int i = m_GalleryItemsData.Count-1; i >= 0; --i)
		{
			if(m_GalleryItemsData[i] == null)
			{
				m_GalleryItemsData.RemoveAt(i);
			}
		}
		for(int i = 0; i < m_GalleryItemsData.Count; ++i)
		{
			m_GalleryItemsData[i].ItemIndex = i;
		}
	}

	private void Load()
	{
		// Probes each slot up to the limit; renumbering afterwards means a gap in the stored
		// slots moves later items down, so slots 0 and 2 load as 0 and 1.
		for(int i = 0; i < GetNbTotalItems(); ++i)
		{
			GalleryItemData galleryItemData = new GalleryItemData(i);
			if(galleryItemData.Exist())
			{
				m_GalleryItemsData.Add(galleryItemData);
			}
			else
			{
				// A probed slot with no stored data is still cleaned before it is dropped.
				galleryItemData.CleanItem();
				galleryItemData = null;
			}
		}
		ReorderItems();
	}



	//----------------------------------------------------
	//
	// OVERRIDABLE
	//
	//----------------------------------------------------

	private void GetNbTotalItems(ref int nbItems)
	{
		nbItems = 8;
	}



	//----------------------------------------------------
	//
	// REQUIREMENTS
	//
	//----------------------------------------------------

	public void SaveLunchboxPhotosToGallery(string shapeIndex, Texture2D thumbnail, Texture2D highResTexture, Texture2D thumbnailStickers, Texture2D highRestTextureStickers, Texture2D highResGlitter)
	{
		// If the shape is empty or any texture is missing, the method returns and nothing is
		// added.
		if(string.IsNullOrEmpty(shapeIndex) || thumbnail == null || highResTexture == null || thumbnailStickers == null || highRestTextureStickers == null || highResGlitter == null)
		{
			return;
		}

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// The thumbnail goes to AddToGallery directly, while the shape and the other textures
		// travel in the parameter dictionary under these keys.
		parameters.Add("LUNCHBOX_SHAPE_KEY", shapeIndex);
		parameters.Add("HIGH_RES_TEXTURE_KEY", highResTexture);
		parameters.Add("HIGH_RES_TEXTURE_STICKER_KEY", highRestTextureStickers);
		parameters.Add("THUMBNAIL_TEXTURE_STICKER_KEY", thumbnailStickers);
		parameters.Add("HIGH_RES_GLITTER_KEY", highResGlitter);

		AddToGallery(thumbnail, parameters);
	}

	public void CleanItemFullResolution(int itemIndex)
	{
		if(itemIndex >= 0 && itemIndex < m_GalleryItemsData.Count)
		{
			m_GalleryItemsData[itemIndex].CleanFullResolution();
		}
	}
}
