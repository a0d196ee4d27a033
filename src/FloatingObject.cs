/*
 * Makes an object drift at random around its resting point. After m_InitializeDelay unpaused
 * seconds it records its local position and starts an iTween move to a random point within
 * m_FloatingRadius. The completion callback of each move starts the next, so the drifting keeps
 * going.
 */
using UnityEngine;

public class FloatingObject : MonoBehaviour
{
	[SerializeField]
	private float m_FloatingRadius = 1f;

	[SerializeField]
	private float m_DurationForOneMovement = 0.25f;

	[SerializeField]
	private float m_InitializeDelay = 1f;

	private Vector3 m_OriginalLocalPosition = Vector3.zero;

	private float m_Timer;

	private bool m_DelayComplete;

	private void Update()
	{
		if (PauseManager.Instance.IsPaused || m_DelayComplete)
		{
			return;
		}
		m_Timer += Time.deltaTime;
		if (m_Timer >= m_InitializeDelay)
		{
			m_DelayComplete = true;
			m_OriginalLocalPosition = base.transform.localPosition;
			StartMovement();
		}
	}

	private void StartMovement()
	{
		Vector2 offset = Random.insideUnitCircle * m_FloatingRadius;
		// Duration scales with distance, which keeps the speed steady: an offset of half the
		// radius with the default 0.25 s takes 0.125 s.
		float duration = offset.magnitude / m_FloatingRadius * m_DurationForOneMovement;
		iTween.MoveTo(base.gameObject, iTween.Hash("position", m_OriginalLocalPosition + new Vector3(offset.x, offset.y, 0f), "time", duration, "easetype", "easeInOutQuad", "islocal", true, "oncompletetarget", base.gameObject, "oncomplete", "StartMovement"));
	}
}
