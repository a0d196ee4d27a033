/*
 * Scrolls a bowl's content transforms to the left while the add animation plays and hides each one
 * once its left edge passes the m_Left marker. Start derives a constant scroll speed, and the
 * add-started and add-ended hooks toggle the flag that Update checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class BowlParticleAnimation : ParticleAnimation
{
	public List<Transform> m_Content = new List<Transform>();
	public GameObject m_Left;
	public GameObject m_BowlAsset;

	protected bool m_AddAnimationIsPlaying;
	protected float m_XSpeed;

	protected override void Start()
	{
		base.Start();
		// Speed is bowl mesh width divided by the add clip's length, so content covers one bowl
		// width per clip; e.g. width 4 and a 2-second clip give 2 units per second.
		m_XSpeed = m_BowlAsset.GetComponent<MeshRenderer>().bounds.size.x / m_IngredientAnimator[m_AddAnimationName].length;
	}

	protected override void Update()
	{
		// Returning before base.Update freezes both the base behaviour and the scrolling while
		// paused.
		if (PauseManager.Instance.IsPaused) { return; }

		base.Update();
		if(m_AddAnimationIsPlaying)
		{
			foreach(Transform content in m_Content)
			{
				content.localPosition = new Vector3(content.localPosition.x - m_XSpeed * Time.deltaTime, content.localPosition.y, content.localPosition.z);
				float xExtents = content.gameObject.GetComponent<MeshRenderer>().bounds.extents.x;
				// Left edge is local x minus half the renderer width; hidden items stay in
				// m_Content and are still moved on later frames.
				if(content.localPosition.x - xExtents < m_Left.transform.localPosition.x)
				{
					content.gameObject.SetActive(false);
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(m_Content != null)
		{
			m_Content.Clear();
			m_Content = null;
		}
	}

	protected override void OnAddAnimationStarted()
	{
		base.OnAddAnimationStarted();
		m_AddAnimationIsPlaying = true;
	}

	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		m_AddAnimationIsPlaying = false;
	}
}
