using UnityEngine;

/// <summary>
/// Concrete SceneSetup that contains a list of data objects that allows saving and loading
/// of general information needed during gameplay.
/// </summary>
public class DecoratingSceneSetup : SceneSetup
{
	public Transform m_ButtonAnchor;
	public Transform m_DessertAnchor;
	public StickerOnStageManager m_OnStageManager;
	
	/// <summary>
	/// The Anchor dimensions are not always correct.  This allows you to overload the dimensions.
	/// </summary>
	public Vector3 m_OverrideAnchorScale = Vector3.one;
	
	/// <summary>
	/// The default position of sticker when they are added from a tap.  Not all Decorating Recipes have the same size desert models.
	/// </summary>
	public Transform m_DefaultStickerPosition;
		
	public void InitScale()
	{
		if(m_DessertAnchor != null && m_OnStageManager != null)
		{
			// Vector3.one counts as no override, so an override that is exactly (1,1,1) cannot be
			// chosen; the anchor's local scale is used instead.
			if(m_OverrideAnchorScale == Vector3.one)
			{
				m_OnStageManager.StickerCanvasScale = m_DessertAnchor.transform.localScale;
			}
			else
			{
				m_OnStageManager.StickerCanvasScale = m_OverrideAnchorScale;
			}
		}
	}
}
