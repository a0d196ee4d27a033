/*
 * Pause side panel. Opening it pauses the game, shows an overlay and refreshes a special order
 * display, and it can hide the more-apps button. Closing plays a sound and hides the overlay, and
 * destroying the panel resumes the game. The home button sets IsHomeButtonPressed and tells
 * observers the panel is starting to close.
 */
using UnityEngine;

public class PausePanel : SidePanel
{
	public enum ePanelEvent
	{
		START_CLOSING = 0
	}

	public SpecialOrderItemPause m_SpecialOrderItem;
	public GameObject m_Overlay;
	public SidePanel m_OpenButtonPanel;
	public UIButton m_HomeButton;
	public AudioClip m_OpenClip;
	public AudioClip m_CloseClip;
	public Transform m_SpecialOrderParent;
	private SpecialOrder m_SpecialOrder;
	public static readonly Vector3 NO_PREVIOUS_OFFSET = new Vector3(75f, 0f, 0f);

	public bool IsPreviousButtonPressed { get; set; }

	public bool IsHomeButtonPressed { get; set; }

	protected override void Start()
	{
		base.Start();
		if (m_Overlay != null)
		{
			m_Overlay.SetActive(false);
		}
		if (m_OpenButtonPanel != null)
		{
			// The separate open-button panel is opened at start, together with the open sound.
			m_OpenButtonPanel.Open();
			AudioManager.Instance.PlaySFX(m_OpenClip);
		}
		// The special order display is loaded only when a recipe is active and none was assigned
		// in the scene.
		if (RecipeManager.Instance.Recipe != null && m_SpecialOrderItem == null)
		{
			// The loaded item is cast to SpecialOrderItemPause before being filled with the
			// current special order.
			m_SpecialOrderItem = RecipeAssetsLoader.LoadAssetItem<SpecialOrderItem>("SpecialOrderItem") as SpecialOrderItemPause;
			m_SpecialOrderItem.UpdateItem(RecipeManager.Instance.Recipe.CurrentSpecialOrder, false);
			// Falls back to parenting under this panel, then zeroes the local transform so the
			// item sits exactly at its parent.
			m_SpecialOrderItem.transform.parent = ((m_SpecialOrderParent == null) ? base.transform : m_SpecialOrderParent);
			m_SpecialOrderItem.transform.localPosition = Vector3.zero;
			m_SpecialOrderItem.transform.localEulerAngles = Vector3.zero;
			m_SpecialOrderItem.transform.localScale = Vector3.one;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The pause manager is resumed only if it still exists, so tearing down the panel does not
		// recreate it.
		if (!PauseManager.IsInstanceNull)
		{
			PauseManager.Instance.Resume();
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		if (null != m_HomeButton && m_HomeButton.IsFired(subject, args))
		{
			IsHomeButtonPressed = true;
			OnNavigationButtonClicked();
		}
	}

	public override void Close()
	{
		// The close sound plays only when the panel is not already closed.
		if (m_State != eState.CLOSED)
		{
			AudioManager.Instance.PlaySFX(m_CloseClip);
		}
		base.Close();
	}

	public void UpdateSpecialOrderItem()
	{
		if (m_SpecialOrderItem != null)
		{
			// The current special order is read once and cached for later refreshes.
			if (m_SpecialOrder == null)
			{
				m_SpecialOrder = RecipeManager.Instance.Recipe.CurrentSpecialOrder;
			}
			if (m_SpecialOrder != null)
			{
				// Request progress is recomputed before the display is redrawn.
				m_SpecialOrder.UpdateRequestAccomplishment();
				m_SpecialOrderItem.UpdateItem(m_SpecialOrder, false);
			}
		}
	}

	protected override void OnPreOpen()
	{
		base.OnPreOpen();
		PauseManager.Instance.Pause();
		UpdateSpecialOrderItem();
		if (m_Overlay != null)
		{
			m_Overlay.SetActive(true);
		}
		RecipeStep currentRecipeStep = RecipeManager.Instance.GetCurrentRecipeStep();
		// The more-apps button is hidden only for steps that allow it to be shown.
		if (currentRecipeStep != null && currentRecipeStep.CanShowMoreApps)
		{
			MoreAppsManager.Instance.HideMoreAppsButton();
		}
	}

	protected override void OnPreHide()
	{
		base.OnPreHide();
		// Hiding runs the post-close cleanup, so the overlay also goes away on this path.
		OnPostClose();
	}

	protected override void OnPostClose()
	{
		base.OnPostClose();
		if (m_Overlay != null)
		{
			m_Overlay.SetActive(false);
		}
		RecipeStep recipeStep = RecipeManager.Instance.GetCurrentRecipeStep();
		if (recipeStep != null && recipeStep.CanShowMoreApps)
		{
		}
	}

	protected virtual void OnNavigationButtonClicked()
	{
		NotifyObservers(ePanelEvent.START_CLOSING);
	}
}
