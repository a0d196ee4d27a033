using UnityEngine;

/// <summary>
/// Payoff state where the child picks the lunchbox the food goes in: a lunchbox of the gallery
/// (its slot buttons are observed by this state, see LunchboxGalleryController) or, with the new
/// lunchbox button, the one made last. The choice is RecipeManager.m_GalleryItemIndex (-1 for the
/// newest); the gallery takes touches only while the state runs.
/// </summary>
public class PayoffWantLunchboxState : PayoffState
{
	[SerializeField]
	private LunchboxGalleryController m_GalleryController = null;

	[SerializeField]
	private UIButton m_NewLunchBoxButton = null;

	/// <summary>
	/// The state the machine goes to once the lunchbox is chosen.
	/// </summary>
	[TypeSafeEnum(typeof(ePayoffStateId))]
	[SerializeField]
	private string m_NextStateId = null;

	private bool m_IsChoosing;

	protected override void Start()
	{
		base.Start();
		if (m_NewLunchBoxButton != null)
		{
			m_NewLunchBoxButton.RegisterObserver(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_NewLunchBoxButton != null)
		{
			m_NewLunchBoxButton.UnregisterObserver(this);
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();
		m_IsChoosing = true;
		ToggleGallery(true);
	}

	public override void OnEnd()
	{
		base.OnEnd();
		m_IsChoosing = false;
		ToggleGallery(false);
	}

	public override string GetNextStateId()
	{
		return m_NextStateId;
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);

		UIButton button = subject as UIButton;
		if (!m_IsChoosing || button == null || !button.IsFired(subject, args))
		{
			return;
		}

		if (button == m_NewLunchBoxButton)
		{
			ChooseLunchbox(-1);
			return;
		}

		GalleryDataSlotItem slotItem = button.GetComponentInParent<GalleryDataSlotItem>();
		if (slotItem != null && slotItem.GalleryItem != null)
		{
			ChooseLunchbox(slotItem.GalleryItem.ItemIndex);
		}
	}

	private void ChooseLunchbox(int galleryItemIndex)
	{
		RecipeManager.m_GalleryItemIndex = galleryItemIndex;
		m_IsChoosing = false;
		ToggleGallery(false);
		StartEndPhase();
	}

	private void ToggleGallery(bool isActive)
	{
		if (m_GalleryController != null)
		{
			m_GalleryController.ToggleGalleryTouches(isActive);
			m_GalleryController.ToggleGalleryButtons(isActive);
		}
	}
}
