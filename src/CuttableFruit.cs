/*
 * Fruit shown in the cutout phase, with an uncut and a cut sprite, a cut sound, and the collider
 * the tool is dragged to.
 */
using UnityEngine;

public class CuttableFruit : RecipeItem
{
	[SerializeField]
	private LandanoSprite m_Sprite;

	[SerializeField]
	private string m_SpriteIdCut;

	[SerializeField]
	private string m_SpriteIdUncut;

	[SerializeField]
	private BoxCollider m_CutoutAnchor;

	[SerializeField]
	private AudioClip m_CutShapeSFX;

	public BoxCollider CutoutAnchor => m_CutoutAnchor;

	/// <summary>
	/// Resetting the item also restores the uncut sprite.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		if (m_Sprite != null)
		{
			m_Sprite.SwitchSprite(m_SpriteIdUncut);
		}
	}

	/// <summary>
	/// Swaps to the cut sprite and plays the cut sound; each part is skipped when unassigned.
	/// </summary>
	public void CutShape()
	{
		if (m_Sprite != null)
		{
			m_Sprite.SwitchSprite(m_SpriteIdCut);
		}
		if (m_CutShapeSFX != null)
		{
			AudioManager.Instance.PlaySFX(m_CutShapeSFX);
		}
	}
}
