/*
 * Tracks how full a tilting bowl is as a ratio from 0 to 1 and drives its pour-in and pour-out
 * animation cycle. Awake merges two edge-collider outlines into runs of similar slope. Each ratio
 * update moves those runs into world space, so the bottom point, bottom width and path positions
 * follow the rotating bowl. BeginPouring moves the state from IDLE to POURING_IN, PausePouring
 * (called directly or when the in clip ends) moves it to POURING_OUT, and the end of the out clip
 * returns it to IDLE. LateUpdate ticks only while the state is not IDLE and the game is not
 * paused. Asking GetPositionAtRatio for the rim while pouring in starts the transfer particles and
 * a per-frame drain of the ratio.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Math;

public class DynamicMixture : BowlContent, IPouring
{
	#region Constants	

	/// <summary>
	/// RetrieveUniqueSegments uses this tolerance twice: x steps narrower than it count as
	/// vertical, and neighbouring slopes closer than it are merged into one line.
	/// </summary>
	protected const float UNIQUE_SLOPE_DIFFERENCE_PERMITTED = 0.01f;
	protected const float ROTATION_SPEED_WHEN_NOT_POURING = 4f;
	/// <summary>
	/// Default for m_FillLiquidTreshold, which bounds when PausePouring may act and shortens the
	/// drain time in OnContentPouringOut.
	/// </summary>
	protected const float LIQUID_FILL_TRESHOLD = 0.05f;
	protected const float FULL_BOWL_RATIO = 0.8f;
	// In seconds
	protected const float DEFAULT_STOP_POURING_TIME = 0.1f;

	#endregion

	#region Enums

	public enum ePouringEvent
	{
		POURING_IN_STARTED,
		POURING_OUT_STARTED,
		MIXTURE_RATIO_CHANGED,
		POURING_MIXTURE_RATIO_CHANGED
	}

	public enum ePouringState
	{
		IDLE,
		POURING_IN,
		POURING_OUT
	}

	#endregion

	#region Variables / Properties

	public string m_PouringInAnimation = string.Empty;
	public string m_PouringOutAnimation = string.Empty;
	public bool m_Pausable = true;

	public Animation m_PouringAnimation;
	public Transform m_RotationComponent;
	public ParticleSystem m_TransferParticleSystem;
	public PouringTilt m_PouringTilt;

	/// <summary>
	/// The first segment's P1 is treated as the rim and the last segment's P2 as the bottom, so the
	/// points are expected to run from rim downward; at least two points are needed because Awake
	/// indexes the first and last segments.
	/// </summary>
	public EdgeCollider2D m_RefPath;
	/// <summary>
	/// The opposite wall; GetBowlMinWidth uses it to find the x position at the bottom's height.
	/// </summary>
	public EdgeCollider2D m_FacingPath;

	public float m_RotationSpeedWhileNotPouring = ROTATION_SPEED_WHEN_NOT_POURING;
	public float m_FillLiquidTreshold = LIQUID_FILL_TRESHOLD;
	public float m_LiquidFullRatio = FULL_BOWL_RATIO;

	/// <summary>
	/// Local-space merged segments, built once in Awake; the two lists below are their world-space
	/// copies, rebuilt by UpdateLines on every SetMixtureRatio.
	/// </summary>
	protected List<Line> m_UniqueSegmentsOnRef = new List<Line>();
	protected List<Line> m_UniqueSegmentsOnFacingPath = new List<Line>();
	protected List<Line> m_UpdatedSegmentsRef = new List<Line>();
	protected List<Line> m_UpdatedSegmentsFacingPath = new List<Line>();

	/// <summary>
	/// Stored after the base class's m_RatioMultiplier is applied and the result is clamped to
	/// 0..1.
	/// </summary>
	protected float m_CurrentMixRatio;
	protected float m_BowlSideAngle;
	/// <summary>
	/// Measured once in Awake from the world-space segments; GetPositionAtRatio uses it to turn a
	/// ratio into a distance.
	/// </summary>
	protected float m_RefPathDistance;
	/// <summary>
	/// GetPositionAtRatio sets this only when asked for ratio 1 while pouring in above the minimum;
	/// while it is true, UpdatePouring drains the ratio every frame.
	/// </summary>
	protected bool m_IsContentPouringOut;
	protected float m_StartPouringRatio;
	protected float m_MinimumMixtureRatio;

	protected ePouringState m_PouringState = ePouringState.IDLE;

	protected float m_ParticlePouringTimer;
	protected ParticleSystem[] m_ParticleSystemChildren;

	#endregion

	#region Getters & Setters

	public float CurrentMixtureRatio
	{
		get
		{
			return m_CurrentMixRatio;
		}
	}

	public float MinimumMixtureRatio
	{
		get
		{
			return m_MinimumMixtureRatio;
		}
		set
		{
			m_MinimumMixtureRatio = value;
		}
	}

	#endregion

	#region Main Methods

	/// <summary>
	/// The order matters: the segments must exist before UpdateLines can place them, and the side
	/// angle and path length are read from its output. m_RotationComponent, m_RefPath and
	/// m_FacingPath must all be assigned.
	/// </summary>
	protected virtual void Awake()
	{
		m_UniqueSegmentsOnRef = RetrieveUniqueSegments(m_RefPath);
		m_UniqueSegmentsOnFacingPath = RetrieveUniqueSegments(m_FacingPath);

		if (m_PouringTilt != null)
		{
			m_PouringTilt.PouringItem = this;
		}

		UpdateLines();
		m_BowlSideAngle = CalculateSideAngle();
		m_RefPathDistance = GetPathDistance(m_UpdatedSegmentsRef);

		if (m_TransferParticleSystem != null)
		{
			// Inactive children are included, and so is the root system itself.
			m_ParticleSystemChildren = m_TransferParticleSystem.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_RefPath = null;
		m_FacingPath = null;
		m_PouringAnimation = null;
		m_RotationComponent = null;
		m_TransferParticleSystem = null;
		m_PouringTilt = null;

		if (m_UniqueSegmentsOnRef != null)
		{
			m_UniqueSegmentsOnRef.Clear();
			m_UniqueSegmentsOnRef = null;
		}

		if (m_UniqueSegmentsOnFacingPath != null)
		{
			m_UniqueSegmentsOnFacingPath.Clear();
			m_UniqueSegmentsOnFacingPath = null;
		}

		if (m_UpdatedSegmentsRef != null)
		{
			m_UpdatedSegmentsRef.Clear();
			m_UpdatedSegmentsRef = null;
		}

		if (m_UpdatedSegmentsFacingPath != null)
		{
			m_UpdatedSegmentsFacingPath.Clear();
			m_UpdatedSegmentsFacingPath = null;
		}
	}

	protected virtual void LateUpdate()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		if (m_PouringState != ePouringState.IDLE)
		{
			UpdatePouring();
		}
	}

	public virtual void Reset(float ratio = 0)
	{
		SetMixtureRatio(ratio);
		EnablePouring(false);
	}

	public virtual void EnablePouring(bool enabled)
	{
		if (enabled)
		{
			if (m_PouringTilt != null)
			{
				m_PouringTilt.IsActive = true;
				m_PouringTilt.ActivateHint();
			}
		}
		else
		{
			if (m_PouringTilt != null)
			{
				m_PouringTilt.IsActive = false;
				m_PouringTilt.DestroyTilt();
			}
			// Disabling only tries to pause a pour-in that is already running, and PausePouring
			// can still refuse because of its ratio rule.
			if (m_PouringState == ePouringState.POURING_IN)
			{
				PausePouring();
			}
		}
	}

	public virtual void SetMixtureRatio(float ratio)
	{
		UpdateLines();

		// Example: a ratio of 0.5 with a multiplier of 2 becomes 1; a product of 3 is stored as 1.
		ratio *= m_RatioMultiplier;

		if (m_CurrentMixRatio != ratio)
		{
			m_CurrentMixRatio = Mathf.Clamp01(ratio);
			NotifyObservers(ePouringEvent.MIXTURE_RATIO_CHANGED);
		}
	}

	public virtual void BeginPouring()
	{
		if (m_PouringState != ePouringState.POURING_IN)
		{
			if (m_PouringAnimation != null)
			{
				if (m_PouringAnimation.IsPlaying(m_PouringOutAnimation))
				{
					// Starts the in clip at the mirror of the out clip's progress so the motion
					// continues from the current pose. With both clips 2 s long and the out clip
					// at 0.5 s, the in clip starts at 1.5 s.
					m_PouringAnimation[m_PouringInAnimation].time = m_PouringAnimation[m_PouringInAnimation].length - m_PouringAnimation[m_PouringOutAnimation].time;
				}

				// The in clip plays at the idle rotation speed; OnContentPouringOut drops its
				// speed to 1 once content flows.
				m_PouringAnimation[m_PouringInAnimation].speed = m_RotationSpeedWhileNotPouring;
				m_PouringAnimation.Play(m_PouringInAnimation);
			}

			if (m_PouringTilt != null)
			{
				m_PouringTilt.DisableHint();
			}

			m_PouringState = ePouringState.POURING_IN;
			NotifyObservers(ePouringEvent.POURING_IN_STARTED);
		}
	}

	public virtual void PausePouring()
	{
		if (m_Pausable)
		{
			if (m_PouringState == ePouringState.POURING_IN)
			{
				// Nothing happens between the minimum and the fill threshold. With a minimum of 0
				// and a threshold of 0.05, a ratio of 0.03 ignores the call and the pour-in
				// continues.
				if (m_CurrentMixRatio >= m_FillLiquidTreshold || m_CurrentMixRatio <= m_MinimumMixtureRatio)
				{
					if (m_PouringAnimation != null)
					{
						if (m_PouringAnimation.IsPlaying(m_PouringInAnimation))
						{
							m_PouringAnimation[m_PouringOutAnimation].time = m_PouringAnimation[m_PouringOutAnimation].length - m_PouringAnimation[m_PouringInAnimation].time;
						}

						m_PouringAnimation.Play(m_PouringOutAnimation);
						m_PouringAnimation[m_PouringOutAnimation].speed = m_RotationSpeedWhileNotPouring;

						if (m_TransferParticleSystem != null)
						{
							m_TransferParticleSystem.enableEmission = false;
							if (m_ParticleSystemChildren != null)
							{
								for (int i = 0; i < m_ParticleSystemChildren.Length; i++)
								{
									m_ParticleSystemChildren[i].enableEmission = false;
								}
							}
						}
					}

					// The hint comes back unless the ratio is exactly at its minimum, where
					// UpdatePouring later deactivates the tilt.
					if (m_PouringTilt != null && m_CurrentMixRatio != m_MinimumMixtureRatio)
					{
                        m_PouringTilt.ActivateHint();
                    }

					m_PouringState = ePouringState.POURING_OUT;
					NotifyObservers(ePouringEvent.POURING_OUT_STARTED);
				}
            }
        }
	}

	public virtual bool IsPouring()
	{
		return m_PouringState != ePouringState.IDLE;
	}

	public Vector2 GetLowestPoint()
	{
		if (m_UpdatedSegmentsRef != null && m_UpdatedSegmentsRef.Count > 0)
		{
			// Relies on the last segment ending at the bowl bottom; with no segments, the origin
			// is returned.
			Line lowestSegment = m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1];
			return new Vector2(lowestSegment.P2.x, lowestSegment.P2.y);	
		}

		return Vector2.zero;
	}

	public override Vector3 GetBottomPosition()
	{
		Vector2 bottomPos = GetLowestPoint();
		// Keep the original z
		return new Vector3(bottomPos.x, bottomPos.y, transform.position.z);
	}

	public override float GetBowlMinWidth()
	{
		// Example: a bottom at (1, 0) and a facing segment crossing y = 0 at x = 3 give a width of
		// 2. If no facing segment spans that height, the result is 0.
		Vector2 lowestPosition = m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1].P2;

		Line opposingSegment = FindSegment(m_UpdatedSegmentsFacingPath, lowestPosition.y);

		float opposingX = lowestPosition.x;
		if (opposingSegment != null)
		{
			opposingX = opposingSegment.GetX(lowestPosition.y);
		}

		return Mathf.Abs(opposingX - lowestPosition.x);
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// Joins consecutive steps whose slopes differ by no more than the tolerance. Example: points
	/// (0,0), (1,1), (2,2), (2,3) give slopes 1, 1 and float.MaxValue, which produce the lines
	/// (0,0)-(2,2) and (2,2)-(2,3). Fewer than two points give an empty list.
	/// </summary>
	protected virtual List<Line> RetrieveUniqueSegments(EdgeCollider2D path)
	{
		List<Line> resultingLines = new List<Line>();

		int segmentStartIndex = -1;
		float lastSlope = 0f;

		for (int i = 0; i < path.pointCount - 1; i++)
		{
			// Steps narrower than UNIQUE_SLOPE_DIFFERENCE_PERMITTED in x count as vertical and get
			// slope float.MaxValue, avoiding infinite slopes from near-zero divisions.
			float diffX = Mathf.Abs(path.points[i + 1].x - path.points[i].x) < UNIQUE_SLOPE_DIFFERENCE_PERMITTED ? 0f : path.points[i + 1].x - path.points[i].x;
			float slope = diffX != 0 ? (path.points[i + 1].y - path.points[i].y) / diffX : float.MaxValue;

			// segmentStartIndex only marks whether the first line has been added.
			if (segmentStartIndex >= 0)
			{
				if (slope != lastSlope && Mathf.Abs(slope - lastSlope) > UNIQUE_SLOPE_DIFFERENCE_PERMITTED)
				{
					segmentStartIndex = i;
					resultingLines.Add(new Line(path.points[i], path.points[i + 1]));
				}
				else
				{
					// Extends the open line in place, which works because Line is a reference type
					// held by the list.
					resultingLines[resultingLines.Count - 1].P2 = path.points[i + 1];
				}
			}
			else
			{
				segmentStartIndex = 0;
				resultingLines.Add(new Line(path.points[i], path.points[i + 1]));
			}

			lastSlope = slope;
		}

		return resultingLines;
	}

	protected virtual Line FindSegment(List<Line> lines, float y)
	{
		foreach (Line line in lines)
		{
			// Returns the first line in list order whose y range, ends included, contains y.
			if (IsWithinSegmentY(line.P1, line.P2, y))
			{
				return line;
			}
		}

		return null;
	}

	protected virtual bool IsWithinSegmentY(Vector2 start, Vector2 end, float yPosition)
	{
		// Min and Max work per component, but only y is compared.
		Vector2 lhsPoint = Vector2.Min(start, end);
		Vector2 rhsPoint = Vector2.Max(start, end);

		if (yPosition >= lhsPoint.y && yPosition <= rhsPoint.y)
		{
			return true;
		}

		return false;
	}

	protected virtual float CalculateSideAngle()
	{
		Vector2 lowestEndLine = m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1].P2;
		Vector2 highestEndLine = m_UpdatedSegmentsRef[0].P1;

		float xDifference = highestEndLine.x - lowestEndLine.x;
		float yDifference = highestEndLine.y - lowestEndLine.y;

		// Atan2(x, y) measures the angle from vertical: a vertical wall gives 0, and a top at (1,
		// 2) above a bottom at (0, 0) gives about 26.6 degrees.
		return Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan2(xDifference, yDifference));
	}

	protected virtual void UpdatePouring()
	{
		// Re-applies the current ratio to refresh the world-space lines and the content; the
		// multiplier is taken out first, as SetMixtureRatio applies it again.
		SetMixtureRatio(m_CurrentMixRatio / m_RatioMultiplier);

		if (m_IsContentPouringOut)
		{
			OnContentPouringOut();
		}
		else
		{
			DisableParticleEmission();
		}

		// When the in clip ends, the ratio snaps to the minimum. That passes PausePouring's ratio
		// check, so the out clip plays if m_Pausable is set.
		if (m_PouringState == ePouringState.POURING_IN)
		{
			// m_PouringAnimation, and m_PouringTilt below, are used here without null checks, so a
			// bowl that pours needs both assigned.
			if (!m_PouringAnimation.IsPlaying(m_PouringInAnimation))
			{
				m_CurrentMixRatio = m_MinimumMixtureRatio;
				PausePouring();
			}
		}
		else if (m_PouringState == ePouringState.POURING_OUT)
		{
			if (!m_PouringAnimation.IsPlaying(m_PouringOutAnimation))
			{
				// Once IDLE, LateUpdate stops calling this method.
				m_PouringState = ePouringState.IDLE;

				// This effectively locks the tilt if the dough is back to its default position
				if (m_CurrentMixRatio == m_MinimumMixtureRatio)
				{
					m_PouringTilt.IsActive = false;
				}
			}
		}
	}

	protected virtual void DisableParticleEmission()
	{
		// The countdown restarts only from GetPositionAtRatio, so emission stops 0.1 s after the
		// last frame in which content poured out.
		m_ParticlePouringTimer -= Time.deltaTime;
		if (m_ParticlePouringTimer <= 0f && m_TransferParticleSystem != null && m_TransferParticleSystem.isPlaying)
		{
			m_TransferParticleSystem.enableEmission = false;
			if (m_ParticleSystemChildren != null)
			{
				for (int i = 0; i < m_ParticleSystemChildren.Length; i++)
				{
					m_ParticleSystemChildren[i].enableEmission = false;
				}
			}
		}
	}

	protected virtual void OnContentPouringOut()
	{
		m_PouringAnimation[m_PouringInAnimation].speed = 1f;
		// The whole ratio drains over the clip length minus the threshold. A 2 s clip with a 0.05
		// threshold drains in 1.95 s, about 0.0103 per 20 ms frame, and Clamp01 stops the ratio at
		// 0.
		m_CurrentMixRatio = Mathf.Clamp01(m_CurrentMixRatio - Time.deltaTime / (m_PouringAnimation[m_PouringInAnimation].length * 1f - m_FillLiquidTreshold));
		NotifyObservers(ePouringEvent.POURING_MIXTURE_RATIO_CHANGED);
	}

	protected virtual void UpdateLinePositions(GameObject refObject, List<Line> standardLines, ref List<Line> updatedLines, float currentAngle)
	{
		updatedLines.Clear();

		foreach (Line line in standardLines)
		{
			// Converts the collider object's local points to world space and drops z.
			Vector3 updatedP1 = refObject.transform.TransformPoint(new Vector3(line.P1.x, line.P1.y, 0f));
			Vector3 updatedP2 = refObject.transform.TransformPoint(new Vector3(line.P2.x, line.P2.y, 0f));

			updatedLines.Add(new Line(new Vector2(updatedP1.x, updatedP1.y), new Vector2(updatedP2.x, updatedP2.y)));
		}
	}

	protected virtual void UpdateLines()
	{
		float currentAngle =  m_RotationComponent.localEulerAngles.z;

		UpdateLinePositions(m_RefPath.gameObject, m_UniqueSegmentsOnRef, ref m_UpdatedSegmentsRef, currentAngle);
		UpdateLinePositions(m_FacingPath.gameObject, m_UniqueSegmentsOnFacingPath, ref m_UpdatedSegmentsFacingPath, currentAngle);
	}

	protected virtual float GetPathDistance(List<Line> lineList)
	{
		float calculatedDistance = 0f;

		foreach (Line line in lineList)
		{
			calculatedDistance += Vector2.Distance(line.P2, line.P1);
		}

		return calculatedDistance;
	}

	/// <summary>
	/// Maps a ratio to a point on the reference path, measured upward from the bottom. Example with
	/// segments of length 3 (top) and 2 (bottom): ratio 0.6 gives a distance of 3; the bottom
	/// segment takes 2, and the remaining 1 lands a third of the way up the top segment.
	/// </summary>
	protected virtual Vector2 GetPositionAtRatio(float ratio)
	{
		ratio = Mathf.Clamp01(ratio);

		// After clamping, only exactly 1 reaches this branch, which is the rim: pouring in above
		// the minimum starts the particles, and any other state switches emission off.
		if (ratio >= 1)
		{
			if (m_PouringState == ePouringState.POURING_IN && m_CurrentMixRatio > m_MinimumMixtureRatio)
			{
				if (m_TransferParticleSystem != null && !m_TransferParticleSystem.isPlaying)
				{
					m_TransferParticleSystem.Play();
				}

				if (m_TransferParticleSystem != null && !m_TransferParticleSystem.enableEmission)
				{
					m_TransferParticleSystem.enableEmission = true;
					if (m_ParticleSystemChildren != null)
					{
						for (int i = 0; i < m_ParticleSystemChildren.Length; i++)
						{
							m_ParticleSystemChildren[i].enableEmission = true;
						}
					}
				}

				// Re-armed on each such call, so DisableParticleEmission stops the particles only
				// after frames without one.
				m_ParticlePouringTimer = DEFAULT_STOP_POURING_TIME;

				m_IsContentPouringOut = true;
			}
			else if (m_TransferParticleSystem != null)
			{
				m_TransferParticleSystem.enableEmission = false;
				if (m_ParticleSystemChildren != null)
				{
					for (int i = 0; i < m_ParticleSystemChildren.Length; i++)
					{
						m_ParticleSystemChildren[i].enableEmission = false;
					}
				}
			}

			return new Vector2(m_UpdatedSegmentsRef[0].P1.x, m_UpdatedSegmentsRef[0].P1.y);
		}

		m_IsContentPouringOut = false;
		float distTillRatio = ratio * m_RefPathDistance;

		for (int i = m_UpdatedSegmentsRef.Count - 1; i >= 0; i--)
		{
			float segmentDist = Vector2.Distance(m_UpdatedSegmentsRef[i].P1, m_UpdatedSegmentsRef[i].P2);
			// The i == 0 case takes any leftover distance, and Vector2.Lerp clamps the percentage
			// so the point stays on the top segment.
			if (distTillRatio <= segmentDist || i == 0)
			{
				float percentage = distTillRatio/ segmentDist;
				return Vector2.Lerp(m_UpdatedSegmentsRef[i].P2, m_UpdatedSegmentsRef[i].P1, percentage);
			}
			else
			{
				distTillRatio -= segmentDist;
			}
		}

		return Vector2.zero;
	}

	#endregion
}
