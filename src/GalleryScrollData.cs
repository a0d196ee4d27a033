/*
 * Builds the scrollable gallery layout from GalleryItemManager's items. GalleryScrollData splits
 * them into cells of m_NbItemsPerCell items, each GalleryScrollDataCell places its items inside
 * m_Bounds, and each GalleryScrollDataCellItem shows one item's thumbnail. Cells are rebuilt from
 * scratch on Awake and on RefreshCells. They are registered in both m_Cells and the inherited
 * m_ComponentList, and then the scroll controller is pointed at this data and reset. When
 * m_InvertedOrder is set, the newest item comes first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GalleryScrollData : ScrollData
{
	public ScrollItemController m_ScrollItemController = null;
	public GameObject m_CellItemPrefab = null;
	public BoxCollider m_Bounds = null;
	public int m_NbItemsPerCell = 1;
	public bool m_InvertedOrder = true;

	protected List<GalleryScrollDataCell> m_Cells = new List<GalleryScrollDataCell>();
	public IList<GalleryScrollDataCell> Cells
	{
		get{ return m_Cells.AsReadOnly(); }
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		InitializeCells();
	}

	public void RefreshCells()
	{
		Initialization(true);
		
		InitializeCells();
	}

	
	private void LoadCells()
	{
		// Destroys the previous cells first so that repeated refreshes do not stack objects.
		UnloadCells();

		if(m_ScrollItemController != null)
		{
			// Rounds up so a partly filled last cell still exists. For example, 8 items at 3 per
			// cell give ceil(2.67) = 3 cells, and the last one holds 2.
			int nbCells = Mathf.CeilToInt((float)GalleryItemManager.Instance.GalleryItems.Count / (float)m_NbItemsPerCell);
			for(int i = 0; i < nbCells; ++i)
			{
				GameObject cellGameObject = new GameObject("GalleryItem_Cell_" + i.ToString("000"));
				GalleryScrollDataCell cell = cellGameObject.AddComponent<GalleryScrollDataCell>();
				if(cell != null)
				{
					cellGameObject.transform.parent = transform;
					cellGameObject.transform.localPosition = Vector3.zero;
					
					// Items are parented under this same-named child, the inherited
					// m_ToBeDisplayed, rather than under the cell itself.
					cell.m_ToBeDisplayed = new GameObject(cellGameObject.name);
					cell.m_ToBeDisplayed.transform.parent = cellGameObject.transform;
					cell.m_ToBeDisplayed.transform.localPosition = Vector3.zero;
					
					cell.LoadCellItems(i, m_Bounds, m_ScrollItemController.IsVertical, m_CellItemPrefab, m_NbItemsPerCell, m_InvertedOrder);
					
					// A cell that ends up with no items is destroyed instead of registered.
					if(cell.CellItems.Count > 0)
					{
						m_Cells.Add(cell);
						m_ComponentList.Add(cell);
					}
					else
					{
						GameObject.Destroy(cellGameObject);
						cellGameObject = null;
					}
				}
				else
				{
					GameObject.Destroy(cellGameObject);
					cellGameObject = null;
				}
			}
		}
	}
	private void UnloadCells()
	{
		if(m_Cells != null)
		{
			foreach(GalleryScrollDataCell cell in m_Cells)
			{
				if(cell != null)
				{
					GameObject.Destroy(cell.gameObject);
				}
			}
			m_Cells.Clear();
		}

		if(m_ComponentList != null)
		{
			// Clears the inherited list too, since LoadCells adds each cell to both lists.
			m_ComponentList.Clear();
		}
	}
	
	private void InitializeCells()
	{
		LoadCells();
		
		if(m_ScrollItemController != null)
		{
			// The controller gets this data only after the cells exist, and is then reset to them.
			m_ScrollItemController.ScrollData = this;
			m_ScrollItemController.ResetScrollController();
		}
	}
}


public class GalleryScrollDataCell : ScrollDataItem
{
	private List<GalleryScrollDataCellItem> m_CellItems = new List<GalleryScrollDataCellItem>();
	public IList<GalleryScrollDataCellItem> CellItems
	{
		get{ return m_CellItems.AsReadOnly(); }
	}

	public void LoadCellItems(int cellIndex, BoxCollider bounds, bool isTrayVertical, GameObject cellItemPrefab, int nbItems, bool fromLastToNewest)
	{
		UnloadCellItems();

		if(bounds != null)
		{
			for(int i = 0; i < nbItems; ++i)
			{
				// Gives the slot's position in the whole sequence. For example, cell 2 with 3
				// items per cell covers 6, 7 and 8.
				int cellItemIndex = (cellIndex * nbItems) + i;

				if(isTrayVertical)
				{
					// A vertical tray lays items side by side across the bounds' width, each
					// centred in an equal slot. For example, a width of 6 with 3 items gives slots
					// of 2 and x = -2, 0, 2.
					float xpos = bounds.bounds.size.x / nbItems;
					Vector3 pos = new Vector3(-bounds.bounds.extents.x + xpos * i + xpos * 0.5f, 0.0f, 0.0f);
					LoadCellItem(cellIndex, cellItemIndex, pos, cellItemPrefab, fromLastToNewest);
				}
				else
				{
					// Otherwise the items stack from top to bottom along the height in the same
					// way.
					float ypos = bounds.bounds.size.y / nbItems;
					Vector3 pos = new Vector3(0.0f, bounds.bounds.extents.y - ypos * i - ypos * 0.5f, 0.0f);
					LoadCellItem(cellIndex, cellItemIndex, pos, cellItemPrefab, fromLastToNewest);
				}
			}
		}
	}
	private void UnloadCellItems()
	{
		if(m_CellItems != null)
		{
			foreach(GalleryScrollDataCellItem cellItem in m_CellItems)
			{
				if(cellItem != null)
				{
					GameObject.Destroy(cellItem.gameObject);
				}
			}
			m_CellItems.Clear();
		}
	}

	private void LoadCellItem(int cellIndex, int cellItemIndex, Vector3 cellItemPosition, GameObject cellItemPrefab, bool fromLastToNewest)
	{
		IList<GalleryItemData> galleryItemDatas = GalleryItemManager.Instance.GalleryItems;
		if(fromLastToNewest)
		{
			// Mirrors the index so that sequence 0 maps to the last, newest item. For example,
			// with 8 items, 0 becomes 7 and 7 becomes 0.
			cellItemIndex = (galleryItemDatas.Count - 1) - cellItemIndex;
		}
		
		// Indices past the end, as in a partly filled last cell, create nothing.
		if(cellItemIndex >= 0 && cellItemIndex < galleryItemDatas.Count)
		{
			GalleryItemData galleryItemData = galleryItemDatas[cellItemIndex];
			if(galleryItemData != null)
			{
				GameObject cellItemGameObject = GameObject.Instantiate(cellItemPrefab) as GameObject;
				GalleryScrollDataCellItem cellItem = cellItemGameObject.GetComponent<GalleryScrollDataCellItem>();
				if(cellItem != null)
				{
					cellItemGameObject.transform.parent = m_ToBeDisplayed != null ? m_ToBeDisplayed.transform : this.transform;
					cellItemGameObject.transform.localPosition = cellItemPosition;
					cellItemGameObject.name = "GalleryItem_" + cellItemIndex.ToString();
					
					cellItem.SetGalleryItem(galleryItemData);
					
					m_CellItems.Add(cellItem);
				}
				else
				{
					// A prefab without the item component is discarded.
					GameObject.Destroy(cellItemGameObject);
					cellItemGameObject = null;
				}
			}
		}
	}
}

public class GalleryScrollDataCellItem : MonoBehaviour
{
	public Renderer m_ThumbnailAsset = null;
	public UIButton m_Button = null;

	protected GalleryItemData m_GalleryItem = null;
	public GalleryItemData GalleryItem
	{
		get{ return m_GalleryItem; }
	}
	
	public virtual void SetGalleryItem(GalleryItemData galleryItem)
	{
		m_GalleryItem = galleryItem;
		if(m_GalleryItem != null)
		{
			// Reading Renderer.material gives this renderer its own material instance, so the
			// thumbnail changes only this item. Without a renderer, the thumbnail is not loaded.
			if(m_ThumbnailAsset != null && m_ThumbnailAsset.material != null)
			{
				m_GalleryItem.LoadThumbnail(false);
				m_ThumbnailAsset.material.mainTexture = m_GalleryItem.Thumbnail;
			}
		}
	}
}
