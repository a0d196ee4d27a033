/*
 * Bobs an object about a rest position along a sine wave of elapsed hover time, updated each
 * unpaused frame. StartHovering restarts the wave from zero and can re-read the rest position
 * first; StopHovering halts the motion wherever the object is.
 */
using UnityEngine;

public class HoverAnimation : MonoBehaviour
{
	protected const float EPSILON = 0.01f;
	protected const float HOVER_SIN_VELOCITY = 5f;
	/// <summary>
	/// At this default, y swings between -10 and +10 around rest; with the rate of 5, one full
	/// cycle takes 2π/5, about 1.26 seconds.
	/// </summary>
	protected static readonly Vector3 DEFAULT_HOVER_OFFSET = new Vector3(0f, 10f, 0f);

	protected bool m_IsHovering = false;
	protected float m_CurrentHoverVelocity;

	[SerializeField]
	protected Vector3 m_HoverOffset = DEFAULT_HOVER_OFFSET;
	protected Vector3 m_InitialPosition = Vector3.one;

	protected virtual void Awake()
	{
		m_InitialPosition = transform.localPosition;
	}

	protected virtual void Update()
	{
		if (!PauseManager.Instance.IsPaused && m_IsHovering)
		{
			// progress our velocity
			m_CurrentHoverVelocity += Time.deltaTime;

			// calculate the sin of our velocity
			float hoverOffset = Mathf.Sin(m_CurrentHoverVelocity * HOVER_SIN_VELOCITY);

			// offset for position
			transform.localPosition = m_InitialPosition + (m_HoverOffset * hoverOffset);
		}
	}

	protected void OnDestroy()
	{
		StopHovering();
	}

	public virtual void StartHovering(bool setInitialPosition = false)
	{
		if (setInitialPosition)
		{
			m_InitialPosition = transform.localPosition;
		}

		// reset our velocity
		m_CurrentHoverVelocity = 0f;
		m_IsHovering = true;
	}

	public virtual void StopHovering()
	{
		m_IsHovering = false;
	}
}
