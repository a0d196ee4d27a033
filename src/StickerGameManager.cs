using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state of the sticker game: the deletion areas (the tray's colliders, where a dropped
/// sticker is not placed or is taken off) and the sticker drag in progress, during which the
/// optional deletion area highlight is shown. The one in the scene is used, or one is made on first
/// use.
/// </summary>
public class StickerGameManager : MonoBehaviour
{
	private static StickerGameManager m_Instance;

	public static StickerGameManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<StickerGameManager>();
				if (m_Instance == null)
				{
					m_Instance = new GameObject("StickerGameManager").AddComponent<StickerGameManager>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Colliders of the deletion areas; a point over any of them (x and y, in world space) is in
	/// the deletion area.
	/// </summary>
	public List<BoxCollider> m_DeletionAreaColliders = new List<BoxCollider>();

	/// <summary>
	/// Shown while a sticker is dragged, when set.
	/// </summary>
	[SerializeField]
	private GameObject m_DeletionAreaHighlight = null;

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public void BeginStickerDrag()
	{
		ShowDeletionArea(true);
	}

	public void EndStickerDrag(GameObject sticker, Vector3 position)
	{
		ShowDeletionArea(false);
	}

	public void EndStickerTap(GameObject sticker, Vector3 position)
	{
		ShowDeletionArea(false);
	}

	public bool IsInDeletionArea(Vector3 position)
	{
		foreach (BoxCollider deletionArea in m_DeletionAreaColliders)
		{
			if (deletionArea != null && deletionArea.enabled)
			{
				Bounds bounds = deletionArea.bounds;
				if (bounds.Contains(new Vector3(position.x, position.y, bounds.center.z)))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ShowDeletionArea(bool show)
	{
		if (m_DeletionAreaHighlight != null)
		{
			m_DeletionAreaHighlight.SetActive(show);
		}
	}
}
