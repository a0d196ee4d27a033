/*
 * Slides a landed egg white toward a random point beside and below its start, rotating, rescaling
 * and fading it along the way. Callers set the target first, then the sliding time (which measures
 * distance to that target), then turn IsSliding on; SetInitialLocalScale enables scaling. Each
 * frame UpdateSliding computes the eased ratio that UpdateScaling then reuses, until the slide
 * ends near its target.
 */
using System;
using UnityEngine;

public class EggSlideAnimation : MonoBehaviour 
{
	public Vector3 m_TargetLocalScale = Vector3.one;
	public float m_SlideSpeed;
	public Renderer m_White;

	protected float m_Ratio;
	/// <summary>
	/// The random target's x varies by up to ±100 and its y drops by 10 to 100.
	/// </summary>
	protected float RANDOM_RADIUS = 100f;
	protected float MAX_ROTATION = 10f;
	protected float MIN_ASSET_ALPHA = 0.15f;
	protected Vector3 m_StartPosition;
	protected float m_DropOffset;
	protected Vector3 m_SlideTarget;
	protected Vector3 m_InitialRotation;
	protected Vector3 m_RotationTarget;
	protected float m_CurrentSlidingTime;
	protected bool m_IsSliding;
	protected float m_SlideTime;
	protected Vector3 m_InitialLocalScale;
	private bool m_InitialLocalScaleSet;

	public bool IsSliding
	{
		get{return m_IsSliding;}
		set{m_IsSliding = value;}
	}

	protected virtual void Start () 
	{
		m_InitialRotation = transform.rotation.eulerAngles;
	}

	protected virtual void Update()
	{
		if(m_IsSliding)
		{
			UpdateSliding();
			UpdateScaling();
		}
	}

	public virtual void SetTargetPosition(Vector3 startPosition, float dropOffSet)
	{
		m_DropOffset = dropOffSet;

		m_SlideTarget = new Vector3(startPosition.x + UnityEngine.Random.Range(-RANDOM_RADIUS, RANDOM_RADIUS), startPosition.y + UnityEngine.Random.Range(-RANDOM_RADIUS, -(0.1f * RANDOM_RADIUS)), startPosition.z);
		// Target z rotation is the current z plus 10 to 20 degrees.
		float targetZRotation = UnityEngine.Random.Range(transform.rotation.eulerAngles.z + MAX_ROTATION, transform.rotation.eulerAngles.z + MAX_ROTATION * 2);
		m_RotationTarget = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, targetZRotation);
	}

	public virtual void SetSlidingTime(Vector3 startPosition)
	{
		m_StartPosition = startPosition;
		float distance = Vector3.Distance(m_SlideTarget, startPosition);
		// E.g. a 50-unit slide at speed 25 lasts 2 s.
		m_SlideTime = distance / m_SlideSpeed;
	}

	public virtual void SetInitialLocalScale(Vector3 localScale)
	{
		m_InitialLocalScale = localScale;
		m_InitialLocalScaleSet = true;
	}

	protected virtual void UpdateSliding()
	{
		m_CurrentSlidingTime += Time.deltaTime;
		m_Ratio = InterpolationAnimation.GetInterpolationRatio(0f, m_SlideTime, m_CurrentSlidingTime, InterpolationAnimation.EaseInOutType.QuadEaseOut);
		transform.position = new Vector3(Mathf.Lerp(m_StartPosition.x, m_SlideTarget.x, m_Ratio), Mathf.Lerp(m_StartPosition.y + m_DropOffset, m_SlideTarget.y + m_DropOffset, m_Ratio), transform.position.z);
		// A non-negative target z is lerped from the initial z toward the target; a negative one
		// is lerped the other way.
		if(m_RotationTarget.z >= 0)
		{
			transform.rotation = Quaternion.Euler(new Vector3(m_RotationTarget.x, m_RotationTarget.y, Mathf.Lerp(m_InitialRotation.z, m_RotationTarget.z, m_Ratio)));
		}
		else
		{
			transform.rotation = Quaternion.Euler(new Vector3(m_RotationTarget.x, m_RotationTarget.y, Mathf.Lerp(m_RotationTarget.z, m_InitialRotation.z, m_Ratio)));
		}
		Color newColor = m_White.material.color;
		// The white's alpha fades from 1 to 0.15 over the slide.
		m_White.material.color = new Color(newColor.r, newColor.g, newColor.b, Mathf.Lerp(1f, MIN_ASSET_ALPHA, m_Ratio));
		// Sliding ends only when time is up and the object is within 1 unit of the offset target;
		// otherwise this runs again each frame.
		if(m_CurrentSlidingTime >= m_SlideTime)
		{
			float tempDistance = Vector3.Distance(transform.position,  new Vector3(m_SlideTarget.x, m_SlideTarget.y + m_DropOffset, transform.position.z));
			if(tempDistance < 1f)
			{
				OnSlideTargetReached();
			}
		}
	}

	protected virtual void UpdateScaling()
	{
		if(m_InitialLocalScaleSet)
		{
			// Relies on m_Ratio from this frame's UpdateSliding, which is why Update calls sliding
			// first.
			transform.localScale = Vector3.Lerp(m_InitialLocalScale, m_TargetLocalScale, m_Ratio);
		}
	}

	protected virtual void OnSlideTargetReached()
	{
		m_IsSliding = false;
	}
}
