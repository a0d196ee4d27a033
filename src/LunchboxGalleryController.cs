using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Behaviours;

/// <summary>
/// Controller for the gallery demo scene.
/// </summary>
public class LunchboxGalleryController : SubjectObserver
{
	const string LUNCHBOX_PATH = "Prefabs/LunchboxCustomization/LunchboxShapes/";

	const float LUNCHBOX_REVEAL_DELAY = 1f;

	const float LUNCHBOX_ANIMATION_PLAY_DELAY = 1f;

	const string STOP_ANIMATION = "Stop";

	const string PLAY_ANIMATION = "PlateHover";

	#region Member Variables

		/// <summary>
		/// Used to block touches on the gallery while slots are being loaded / unloaded.
		/// </summary>
		[SerializeField]
		protected GameObject m_TouchBlocker = null;

		/// <summary>
		/// Determines if the gallery items we fill the slots with are taken from the gallery item manager
		/// based on the order they were added to the gallery, or the reverse order.
		/// </summary>
		[SerializeField]
		protected bool m_ReverseOrder = false;

		/// <summary>
		/// A gallery item prefab.
		/// </summary>
		[SerializeField]
		protected GameObject m_SlotItemPrefab = null;

		/// <summary>
		/// List of gallery item slots in the scene.
		/// </summary>
		[SerializeField]
		protected Transform[] m_SlotAnchors = null;

		/// <summary>
		/// The lunchbox choosing state that observes the slot buttons.
		/// </summary>
		[SerializeField]
		private PayoffWantLunchboxState m_LunchBoxChoosingState = null;

		/// <summary>
		/// Holds the new lunchbox button.
		/// </summary>
		[SerializeField]
		private Transform m_NewLunchBoxButton = null;

		/// <summary>
		/// List of instantiated slots.
		/// </summary>
		protected List<GameObject> m_Slots = new List<GameObject>();

	#endregion
	#region Properties

		/// <summary>
		/// Read only list of gallery slots.
		/// </summary>
		public IList<GameObject> Slots { get { return m_Slots.AsReadOnly(); } }

	#endregion
	#region Unity Methods

		protected virtual void Awake()
		{
			InitializeSlots();
		}

		/// <summary>
		/// Called when this script's object is destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			// Leaving the gallery clears the gallery manager's items as well as this scene's
			// slots.
			GalleryItemManager.Instance.CleanGallery();
		}

	#endregion
	#region Observer Methods

		/// <summary>
		/// Called when the subject notifies us of something that happens to it.
		/// </summary>
		/// <param name="subject">Notification issuer.</param>
		/// <param name="args">Notification specific arguments.</param>
		public override void OnNotify(ISubject subject, object args)
		{
			base.OnNotify(subject, args);

			// Only a fired button triggers a tap; the slot item is looked up on the button's
			// parents, so the button must sit under a GalleryDataSlotItem.
			if ((subject is UIButton) && (subject as UIButton).IsFired(subject, args))
			{
				OnGalleryItemTap((subject as UIButton).GetComponentInParent<GalleryDataSlotItem>().GalleryItem);
			}
		}

	#endregion
	#region Public Methods

		/// <summary>
		/// Helper method to refresh all gallery slots when data was added to the gallery manager.
		/// </summary>
		public void RefreshSlots()
		{			
			// Init and load slots.
			InitializeSlots();
		}

		/// <summary>
		/// Hides or shows a specific gallery item slot.
		/// </summary>
		/// <param name="slotIndex">Slot index.</param>
		/// <param name="show">True if we want to show the slot.</param>
		public virtual void ToggleItemSlotVisibility(int slotIndex, bool show)
		{
			if (slotIndex >= 0 && slotIndex < m_Slots.Count)
			{
				m_Slots[slotIndex].SetActive(show);
			}
		}

		/// <summary>
		/// Reveal a specific lunchbox.
		/// </summary>
		public virtual void RevealLunchbox(int slotIndex = 0)
		{
			// The index is checked against the loaded slots, but the reveal effect is read from
			// the anchor at the same index.
			if (slotIndex >= 0 && slotIndex < m_Slots.Count)
			{
				var revealAnim = m_SlotAnchors[slotIndex].GetComponent<RevealAnimation>();
				if (revealAnim != null) revealAnim.Reveal();
			}
		}

		/// <summary>
		/// Activates / deactivates the gallery touch blocker.
		/// </summary>
		/// <param name="isActive">True if we want to allow touches on the gallery.</param>
		public virtual void ToggleGalleryTouches(bool isActive = false)
		{
			// The blocker is the inverse of the flag: it is shown when touches are to be refused.
			if (m_TouchBlocker != null) m_TouchBlocker.SetActive(!isActive);
		}

		/// <summary>
		/// Activates / deactives all the gallery UIButtons.
		/// </summary>
		/// <param name="isActive">True if we want to activate the buttons.</param>
		public void ToggleGalleryButtons(bool isActive = false)
		{
			var buttons = GetComponentsInChildren<UIButton>();
			foreach (var button in buttons)
			{
				button.m_IsEnabled = isActive;
			}
		}

		/// <summary>
		/// Removes an item by its added index (when it was added to the gallery manager).
		/// </summary>
		/// <param name="index">Added index.</param>
		public void RemoveItemByAddedIndex(int index)
		{
			var galleryItems = GalleryItemManager.Instance.GalleryItems;
			GalleryDataSlotItem dataSlotItem       = null;
			int                 slotIndexToRefresh = -1;

			// Out-of-range indices are ignored; if no slot holds that item, nothing is destroyed
			// or moved.
			if (index < galleryItems.Count && index >= 0)
			{
				for (int i = 0; i < m_Slots.Count; ++i)
				{
					dataSlotItem = m_Slots[i].GetComponent<GalleryDataSlotItem>();

					// Slots are matched to the item by reference, not by index, because slot order
					// can be reversed.
					if (null != dataSlotItem && dataSlotItem.GalleryItem == galleryItems[index])
					{
						Destroy(m_Slots[i]);
						slotIndexToRefresh = i;
						break;
					}
				}

				if (slotIndexToRefresh != -1)
				{
					// Destroy only takes effect at frame end, so the slot is also removed from the
					// list here before the rest are moved up to close the gap.
					m_Slots.RemoveAt(slotIndexToRefresh);

					// Reorder the slots.
					ReorderSlots();
				}
			}
		}

	#endregion
	#region Protected / Private Methods

		/// <summary>
		/// Instantiates and loads the slots.
		/// </summary>
		protected virtual void LoadSlots()
		{
			// Clean the slots.
			UnloadSlots();

			// Get all the gallery items.
			var galleryItems = GalleryItemManager.Instance.GalleryItems;			
			var galleryItemsCount = galleryItems.Count;
			// One anchor is kept back for the new-lunchbox button when it is assigned, so 6
			// anchors give 5 item slots.
			int slotsCount = (null != m_NewLunchBoxButton) ? m_SlotAnchors.Length - 1 : m_SlotAnchors.Length;

			// Surplus items are dropped from the front of the manager's list, so with 7 items and
			// 5 slots the two earliest added are removed before any slot is filled.
			if (galleryItemsCount > slotsCount)
			{
				int diff = galleryItemsCount - slotsCount;
				for (int i = diff; i > 0; --i)
					GalleryItemManager.Instance.RemoveFromGallery(0);
			}

			// slotIndex advances only when a slot item loads, so items that fail to load leave no
			// gap between anchors.
			int slotIndex = 0;
			if (m_ReverseOrder)
			{
				for (int i = galleryItems.Count - 1; i >= 0; --i)
				{
					if (LoadSlotItem(slotIndex, galleryItems[i], m_SlotItemPrefab))
					{
						++slotIndex;
					}
				}
			}
			else
			{
				for (int i = 0; i < galleryItems.Count; ++i)
				{
					if (LoadSlotItem(slotIndex, galleryItems[i], m_SlotItemPrefab))
					{
						++slotIndex;
					}
				}
			}

			// The button takes the first anchor after the last filled slot; this stays within the
			// array because items were capped at one fewer than the anchor count.
			if (null != m_NewLunchBoxButton)
			{
				m_NewLunchBoxButton.parent = m_SlotAnchors[slotIndex];
				m_NewLunchBoxButton.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Unloads all the slots, including destroying them.
		/// </summary>
		protected virtual void UnloadSlots()
		{
			if (m_Slots != null)
			{
				foreach (var slot in m_Slots)
				{
					if (slot != null)
					{
						GameObject.Destroy(slot);	
					}
				}

				m_Slots.Clear();
			}
		}

		/// <summary>
		/// Initializes the gallery slots.
		/// </summary>
		protected virtual void InitializeSlots()
		{
			LoadSlots();
		}

		protected virtual void OnGalleryItemTap(GalleryItemData galleryItem)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("GALLERY_TEXTURE_INDEX", galleryItem.ItemIndex);
			
			FlowManager.Instance.TriggerAction("GO_TO_GALLERY_POLAROID", parameters, null);
		}

		/// <summary>
		/// Reorders the order of the slot based on the parameter provided in the inspector.
		/// </summary>
		private void ReorderSlots()
		{
			int slotIndex = 0;
			if (m_ReverseOrder)
			{
				// Slots are stored in anchor order in both modes, matching how LoadSlots
				// placed them, so the first slot in the list goes on the first anchor.
				slotIndex = 0;
			}

			for (int i = 0; i < m_SlotAnchors.Length; ++i)
			{
				if (slotIndex >= 0 && slotIndex < m_Slots.Count)
				{
					m_Slots[slotIndex].transform.parent = m_SlotAnchors[i];
					m_Slots[slotIndex].transform.localPosition = Vector3.zero;
				}
				else
				{
					// Stops at the first anchor with no slot left, so the trailing anchors stay
					// empty.
					return;
				}

				if (m_ReverseOrder)
				{
					++slotIndex;
				}
				else
				{
					++slotIndex;
				}
			}
		}

		/// <summary>
		/// Loads a gallery item into the specified slot.
		/// </summary>
		/// <param name="slotIndex">Slot index.</param>
		/// <param name="galleryItem">Gallery item.</param>
		/// <param name="slotItemPrefab">Slot item prefab to use.</param>
		private bool LoadSlotItem(int slotIndex, GalleryItemData galleryItem, GameObject slotItemPrefab)
		{
			GameObject go = GameObject.Instantiate(slotItemPrefab) as GameObject;
			if (go != null)
			{
				GalleryDataSlotItem slotItem = go.GetComponent<GalleryDataSlotItem>();
				if (slotItem != null && slotItem.SetGalleryItem(galleryItem))
				{
					m_Slots.Add(go);
					go.transform.parent = m_SlotAnchors[slotIndex];
					go.transform.localPosition = Vector3.zero;

					if ( m_SlotAnchors[slotIndex].GetComponent<RevealAnimation>() != null )
					{
						m_SlotAnchors[slotIndex].GetComponent<RevealAnimation>().m_ObjectToReveal = go;
					}

					// Taps go to the choosing state when one is assigned; otherwise this
					// controller handles them as gallery taps.
					if (null != m_LunchBoxChoosingState)
					{
						slotItem.Button.RegisterObserver(m_LunchBoxChoosingState);
					}
					else
					{
						slotItem.Button.RegisterObserver(this);
					}

					Animation someAnimation = slotItem.GetComponentInChildren<Animation>();
					if (null != someAnimation)
					{
						someAnimation.Play(PLAY_ANIMATION);
						// Starting each hover loop at a random time keeps the slots from bobbing
						// in step.
						someAnimation[PLAY_ANIMATION].time = Random.Range(0f, someAnimation[PLAY_ANIMATION].length);
					}

					return true;
				}
			}

			return false;
		}

	#endregion
}
