using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// The stage of placed stickers: builds a sticker from the tray (tapped or dropped), keeps the
/// stickers on stage newest first, caps their number, and follows the touches on each placed
/// sticker. A sticker is its prefab (Resources, m_StickerPrefabPath + id) named after its id, given
/// a DroppedItem and a TransformableController when the prefab has none; its visual is its first
/// child. Positions are world positions. Observers are told the id of each added sticker, and
/// StickerLimitHit when the stage is full.
/// </summary>
public class StickerOnStageManager : SubjectObserver
{
	public enum eStickerOnStageEvents
	{
		StickerLimitHit,
	}

	private static StickerOnStageManager m_Instance;

	/// <summary>
	/// The stage manager placed in the scene.
	/// </summary>
	public static StickerOnStageManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<StickerOnStageManager>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Resources folder of the sticker prefabs, named by sticker id.
	/// </summary>
	[SerializeField]
	protected string m_StickerPrefabPath = "Prefabs/GameScene/Stickers/";

	/// <summary>
	/// Where a tapped sticker is placed; the stage's own position when not set.
	/// </summary>
	public Transform m_StickerOnStageFromTapPosition;

	/// <summary>
	/// Largest random shift of a tapped sticker from the tap position, so taps do not stack.
	/// </summary>
	public Vector2 m_DropItemMaxOffset = new Vector2(30f, 30f);

	/// <summary>
	/// Most stickers the stage holds.
	/// </summary>
	public int m_MaxNbSticker = 25;

	/// <summary>
	/// Pinch limits given to each new sticker's TransformableController.
	/// </summary>
	[SerializeField]
	protected float m_MinStickerScaleRatio = 0.5f;
	[SerializeField]
	protected float m_MaxStickerScaleRatio = 2f;

	public Action<string> m_OnStickerAdded;
	public Action<string> m_OnStickerRemoved;

	/// <summary>
	/// Sticker containers on stage, the newest at index 0.
	/// </summary>
	protected List<GameObject> m_StickersOnStage = new List<GameObject>();

	private Vector3 m_StickerCanvasScale = Vector3.one;
	private bool m_IsStickerDragged;

	public List<GameObject> StickersOnStage
	{
		get { return m_StickersOnStage; }
	}

	/// <summary>
	/// Scale of the surface the stickers sit on; new stickers are scaled to it.
	/// </summary>
	public Vector3 StickerCanvasScale
	{
		get { return m_StickerCanvasScale; }
		set { m_StickerCanvasScale = value; }
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		foreach (GameObject sticker in m_StickersOnStage)
		{
			TransformableController controller = GetStickerController(sticker);
			if (controller != null)
			{
				controller.UnregisterObserver(this);
			}
		}
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// True while the stage has room; when full, observers are told StickerLimitHit.
	/// </summary>
	public bool CanAddStickers()
	{
		if (m_StickersOnStage.Count < m_MaxNbSticker)
		{
			return true;
		}
		NotifyObservers(eStickerOnStageEvents.StickerLimitHit);
		return false;
	}

	/// <summary>
	/// A tapped tray item goes to the tap position, shifted at random within m_DropItemMaxOffset.
	/// </summary>
	public virtual DroppedItem AddStickerFromTap(ItemContainer itemContainer)
	{
		Vector3 position = (m_StickerOnStageFromTapPosition == null) ? transform.position : m_StickerOnStageFromTapPosition.position;
		position += new Vector3(UnityEngine.Random.Range(-m_DropItemMaxOffset.x, m_DropItemMaxOffset.x), UnityEngine.Random.Range(-m_DropItemMaxOffset.y, m_DropItemMaxOffset.y), 0f);
		return AddSticker(itemContainer.m_ItemId, position, Vector3.zero, itemContainer.transform.lossyScale);
	}

	/// <summary>
	/// A dropped tray item stays where it was dropped, with its rotation and size.
	/// </summary>
	public virtual DroppedItem AddStickerDragged(ItemContainer itemContainer)
	{
		return AddSticker(itemContainer.m_ItemId, itemContainer.transform.position, itemContainer.transform.eulerAngles, itemContainer.transform.lossyScale);
	}

	/// <summary>
	/// Builds the sticker at this world position, rotation and scale and puts it first on stage;
	/// past the cap the oldest sticker is removed.
	/// </summary>
	public virtual DroppedItem AddSticker(string stickerId, Vector3 position, Vector3 rotation, Vector3 scale, Dictionary<string, string> parameters = null)
	{
		GameObject stickerContainer = null;
		GameObject prefab = Resources.Load(m_StickerPrefabPath + stickerId) as GameObject;
		if (prefab != null)
		{
			stickerContainer = UnityEngine.Object.Instantiate(prefab) as GameObject;
		}
		else
		{
			Debug.LogWarning("StickerOnStageManager: no sticker prefab at " + m_StickerPrefabPath + stickerId);
			stickerContainer = new GameObject();
			GameObject stickerVisual = new GameObject(stickerId);
			stickerVisual.layer = gameObject.layer;
			stickerVisual.transform.parent = stickerContainer.transform;
		}
		stickerContainer.name = stickerId;
		stickerContainer.transform.parent = transform;
		stickerContainer.transform.position = position;
		stickerContainer.transform.eulerAngles = rotation;

		DroppedItem droppedItem = stickerContainer.GetComponent<DroppedItem>();
		if (droppedItem == null)
		{
			droppedItem = stickerContainer.AddComponent<DroppedItem>();
		}
		droppedItem.ItemId = stickerId;

		stickerContainer.transform.SetLossyScale(scale);
		ScaleContainerToAnchor(stickerContainer);

		TransformableController controller = stickerContainer.GetComponent<TransformableController>();
		if (controller == null)
		{
			controller = stickerContainer.AddComponent<TransformableController>();
		}
		SetStickerRatios(controller, stickerContainer);
		controller.RegisterObserver(this);

		m_StickersOnStage.Insert(0, stickerContainer);
		while (m_MaxNbSticker > 0 && m_StickersOnStage.Count > m_MaxNbSticker)
		{
			RemoveOldestSticker();
		}

		if (m_OnStickerAdded != null)
		{
			m_OnStickerAdded(stickerId);
		}
		NotifyObservers(stickerId);
		return droppedItem;
	}

	/// <summary>
	/// Takes the sticker off stage and destroys it; stickers not on stage are left alone.
	/// </summary>
	public virtual void RemoveSticker(GameObject stickerContainer)
	{
		if (stickerContainer == null || !m_StickersOnStage.Contains(stickerContainer))
		{
			return;
		}
		m_StickersOnStage.Remove(stickerContainer);

		TransformableController controller = GetStickerController(stickerContainer);
		if (controller != null)
		{
			controller.UnregisterObserver(this);
		}

		DroppedItem droppedItem = stickerContainer.GetComponent<DroppedItem>();
		string stickerId = (droppedItem != null) ? droppedItem.ItemId : stickerContainer.name;
		Destroy(stickerContainer);

		if (m_OnStickerRemoved != null)
		{
			m_OnStickerRemoved(stickerId);
		}
	}

	public virtual void RemoveOldestSticker()
	{
		if (m_StickersOnStage.Count > 0)
		{
			RemoveSticker(m_StickersOnStage[m_StickersOnStage.Count - 1]);
		}
	}

	public void EnableAllStickersTouch()
	{
		SetAllStickersTouch(true);
	}

	public void DisableAllStickersTouch()
	{
		SetAllStickersTouch(false);
	}

	/// <summary>
	/// Follows the touches on the placed stickers: a move drags, an end drops.
	/// </summary>
	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);

		TransformableController controller = subject as TransformableController;
		if (controller != null && args is TransformableController.TouchStates)
		{
			GameObject stickerContainer = controller.gameObject;
			switch ((TransformableController.TouchStates)args)
			{
				case TransformableController.TouchStates.TouchMove:
					OnStickerTouchMove(stickerContainer, GetTouchWorldPosition(stickerContainer));
					break;
				case TransformableController.TouchStates.TouchEnd:
					OnStickerTouchEnded(stickerContainer, GetTouchWorldPosition(stickerContainer));
					break;
			}
		}
	}

	protected virtual void OnStickerTouchMove(GameObject stickerObj, Vector3 touchPosition)
	{
		if (!m_IsStickerDragged)
		{
			m_IsStickerDragged = true;
			StickerGameManager.Instance.BeginStickerDrag();
		}
	}

	/// <summary>
	/// A placed sticker dropped on a deletion area (the tray) is removed.
	/// </summary>
	protected virtual void OnStickerTouchEnded(GameObject stickerObj, Vector3 touchPosition)
	{
		if (m_IsStickerDragged)
		{
			m_IsStickerDragged = false;
			StickerGameManager.Instance.EndStickerDrag(stickerObj, touchPosition);
			if (StickerGameManager.Instance.IsInDeletionArea(touchPosition))
			{
				RemoveSticker(stickerObj);
			}
		}
	}

	/// <summary>
	/// Sizes the new sticker to the surface it is placed on.
	/// </summary>
	protected virtual void ScaleContainerToAnchor(GameObject stickerContainer)
	{
		Vector3 lossyScale = stickerContainer.transform.lossyScale;
		stickerContainer.transform.SetLossyScale(new Vector3(m_StickerCanvasScale.x, m_StickerCanvasScale.y, lossyScale.z));
	}

	protected virtual void SetStickerRatios(TransformableController sticker, GameObject stickerContainer)
	{
		sticker.m_MinScaleRatio = m_MinStickerScaleRatio;
		sticker.m_MaxScaleRatio = m_MaxStickerScaleRatio;
	}

	private void SetAllStickersTouch(bool isEnabled)
	{
		foreach (GameObject sticker in m_StickersOnStage)
		{
			TransformableController controller = GetStickerController(sticker);
			if (controller != null)
			{
				controller.ClearTouches();
				controller.m_IsEnabled = isEnabled;
			}
		}
	}

	private static TransformableController GetStickerController(GameObject sticker)
	{
		return sticker != null ? sticker.GetComponentInChildren<TransformableController>() : null;
	}

	/// <summary>
	/// World position of the current touch, or of the sticker when no touch is down.
	/// </summary>
	private static Vector3 GetTouchWorldPosition(GameObject sticker)
	{
		if (Input.touchCount > 0 && Camera.main != null)
		{
			Vector2 screenPosition = Input.GetTouch(0).position;
			return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
		}
		return sticker.transform.position;
	}
}
