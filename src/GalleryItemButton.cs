using UnityEngine;

/// <summary>
/// Button of a gallery tray cell; the tray reads the gallery item of the cell item it belongs to.
/// </summary>
public class GalleryItemButton : UIButton
{
	/// <summary>
	/// The cell item this button fires for; when not wired in the prefab it is the cell item above
	/// the button.
	/// </summary>
	public GalleryScrollDataCellItem m_CellItem = null;

	protected override void Awake()
	{
		base.Awake();
		if (m_CellItem == null)
		{
			m_CellItem = GetComponentInParent<GalleryScrollDataCellItem>();
		}
	}
}
