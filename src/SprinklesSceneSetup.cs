/*
 * Scene settings giving the dessert anchor and an optional scale that replaces the anchor's own
 * scale.
 */
using UnityEngine;
using TelraTia.Unity.Tweening;

public class SprinklesSceneSetup : SceneSetup
{
	public Transform	m_DessertAnchor;
	public float		m_OverrideAnchorScale = 1f;

	public float InitScale()
	{
		if(m_DessertAnchor != null)
		{
			// An override of exactly 1 means none is set, so the anchor's x scale is used; with no
			// anchor the scale is 1.
			return m_OverrideAnchorScale == 1f ? m_DessertAnchor.transform.localScale.x : m_OverrideAnchorScale;
		}

		return 1f;
	}
}
