using TelraTia.Signals;
using UnityEngine;

public class ShareButton : OffSetUIButton
{
	public enum eButtonType
	{
		DOWNLOAD,
		SHARE_EMAIL,
	}

	[SerializeField]
	private eButtonType m_Button;
	public eButtonType Button
	{
		get
		{
			return m_Button;
		}
	}

    [SerializeField]
    private MeshRenderer m_DisabledOverlay = null;

	/// <summary>
	/// Toggles the button active state, making it enabled (touchable) or disabled (not-touchable) and updates the appearance.
	/// </summary>
	/// <param name="isActive">True to activate the button.</param>
	public void ToggleButtonActive(bool isActive = true)
	{
		// The overlay is shown exactly while the button is disabled, so looks and touchability
		// stay in sync.
		SetEnabled(isActive);
		if (m_DisabledOverlay != null)
			m_DisabledOverlay.enabled = !isActive;
	}
}
