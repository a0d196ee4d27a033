/*
 * Drives a cutting tool along a straight line from its start position to a target, tracking
 * progress as a ratio from 0 to 1. StartSlicing must run first: it records the start, the target
 * and the XY distance between them, and that distance turns world distances into ratios. Touch
 * events from m_TouchableObject arrive through OnNotify and become OnToolTouchBegan, Moved and
 * Ended, which subclasses override to decide how dragging advances the ratio. MoveTowardsTarget
 * places the tool, raises ToolMoved or TargetReached to observers and plays sounds at ratio
 * thresholds. A release past m_AutoCompleteRatio lets Update carry the ratio to 1 at a fixed
 * speed.
 */
using UnityEngine;
using LandanoStudios.Math;

public class CuttingTool : ApplianceTool {

	public enum eCuttingEvents { ToolTouchBegan, ToolMoved, ToolTouchEnded, TargetReached, CuttingStopped };

	public BakingTouchableObject m_TouchableObject;
	public AudioClip[] m_RandomSFX;
	public AudioClip m_SlicingLoopSFX;
	public AudioClip[] m_OrderedEndOfCutSFX;
	public bool m_UseSFXPerCut = false;
	
	private const float SFX_RATIO_THRESHOLD = 0.2f; 
	public const float AUTO_COMPLETE_SLICING_VELOCITY = 150;

	public int m_SFXPerCut = 1;
	
	protected bool m_IsPlayingSLicingSFX;
	
	protected float m_CurrentRatio = 0;
		
	protected bool m_IsSlicing = false;
	
	protected Vector3 m_StartPosition;
	protected Vector3 m_TargetPosition;
	
	/// <summary>
	/// Touch point that drags are measured from; SetTargetRatio moves it forward after each
	/// accepted move.
	/// </summary>
	protected Vector3 m_StartTouch = Vector3.zero;
	/// <summary>
	/// The start touch offset by the tool-to-target vector, so finger motion is compared against
	/// the cut direction.
	/// </summary>
	protected Vector3 m_ProjectedTargetPosition;
	
	protected float m_DistanceToTarget;

	/// <summary>
	/// Ratio at or above which releasing the touch hands the rest of the cut to Update.
	/// </summary>
	[SerializeField]
	protected float m_AutoCompleteRatio = 1.0f;
	[SerializeField]
	protected float m_AutoCompleteSlicingVelocity = AUTO_COMPLETE_SLICING_VELOCITY;
	float m_SFXIterator = SFX_RATIO_THRESHOLD;

	/// <summary>
	/// Ratio the tool may advance to; SetTargetRatio only raises it, Reset zeroes it.
	/// </summary>
	protected float m_CurrentTargetRatio = 0;
	[SerializeField]
	protected float m_BladeWidth = 0;
	
	protected bool m_IsAutoCompleting = false;
	/// <summary>
	/// Sounds played since the last Reset; shared by the random and end-of-cut sounds.
	/// </summary>
	private int m_SFXPlayCount = 0;
	
	public float CuttingRatio {
		get {
			return m_CurrentRatio;
		}
	}
	
	public virtual float AutoCompleteSlicingVelocity {
		get {
			return m_AutoCompleteSlicingVelocity;
		}
	}
	
	public float BladeWidth {
		get {
			return m_BladeWidth;
		}
	}

	protected override void Start() {
		base.Start();
		InactivityManager.Instance.AddInactivityObject(this.gameObject);
		if(m_UseSFXPerCut) {
			// Spreads the random sounds evenly: with m_SFXPerCut 3 the step is 0.25, so sounds
			// fire once the ratio passes 0.25, 0.5 and 0.75, after which the count equals
			// m_SFXPerCut and they stop.
			m_SFXIterator = 1f/(m_SFXPerCut+1);
		} else {
			// Without per-cut sounds, a single random sound plays once the ratio passes 0.2.
			m_SFXIterator = SFX_RATIO_THRESHOLD;
			m_SFXPerCut = 1;
		}
	}

	protected virtual void Update() {
	
		// exit update if paused
		if(PauseManager.Instance.IsPaused)
			return;
		
		if(m_IsAutoCompleting) {
			// Speed in world units per second divided by the cut length gives ratio per frame: 150
			// units/s over a 300-unit cut at 0.02 s per frame adds 0.01.
			float step = m_AutoCompleteSlicingVelocity * Time.deltaTime / m_DistanceToTarget;
			
			m_CurrentRatio = Mathf.Clamp(m_CurrentRatio + step, 0 , m_CurrentTargetRatio);
			// Exact comparison works because Clamp returns the bound itself once the step
			// overshoots.
			if(m_CurrentRatio == m_CurrentTargetRatio) {
				OnToolReachedTargetRatio();
			}
			// Runs after the stop notification so the final position is still applied; at target
			// ratio 1 this raises TargetReached and ends auto-completion.
			MoveTowardsTarget(m_CurrentRatio);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		m_TouchableObject = null;

		if (m_SlicingLoopSFX != null && !AudioManager.IsInstanceNull) {
			AudioManager.Instance.RemoveLoopingSFX("Slicing");
		}
	}
	
	#region Subject Implementation

	public virtual void StartSlicing(Vector3 target) {
		EnableAppliance(true);
		m_StartPosition = transform.position;
		m_TargetPosition = target;
		
		// Only x and y count, so depth differences between tool and target do not lengthen the
		// cut.
		m_DistanceToTarget = Vector2.Distance(new Vector2(m_StartPosition.x, m_StartPosition.y), 
											  new Vector2(m_TargetPosition.x, m_TargetPosition.y));
		
		// Reset clears ratios, flags and the sound count but keeps the positions just stored.
		Reset();
	}
	
	public virtual void StopSlicing() {
		m_IsSlicing = false;
	}
	
	#endregion

	#region SubjectObserver Implementation
	
	public override void Reset ()
	{
		base.Reset ();
	
		m_IsSlicing = false;
		
		m_CurrentRatio = 0f;
		
		m_CurrentTargetRatio = 0f;

		m_SFXPlayCount = 0;
		
		m_IsAutoCompleting = false;
	}
	
	public override void OnNotify(ISubject subject, object args) {
		base.OnNotify (subject, args);
		
		if(subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState) {
			switch((TouchableComponent.TouchableComponentState)args) {
			case TouchableComponent.TouchableComponentState.TouchBegan:
				OnToolTouchBegan();
				break;
			case TouchableComponent.TouchableComponentState.TouchMoved:
				// Moves are ignored during auto-completion so the finger cannot change a cut
				// already being finished.
				if(!m_IsAutoCompleting)
					OnToolTouchMoved();
				break;
			case TouchableComponent.TouchableComponentState.TouchEnded:
				OnToolTouchEnded();
				break;
			default:
				break;
			}
		}
	}
	
	public override void EnableAppliance (bool enable)
	{
		base.EnableAppliance (enable);
		
		if(enable) {
			// start first inactivity animation
			InactivityManager.Instance.StartInactivityObject();
		} else {
			// stop inactivity animation
			InactivityManager.Instance.StopAllInactivityObjects();
		}
		
		// Requires m_TouchableObject to be assigned, since it is used on both enable and disable.
		m_TouchableObject.IsActive = enable;
		
	}
	
	#endregion
	
	protected virtual void OnToolReachedTargetRatio() {
		m_IsSlicing = false;
		
		// SliceSection answers CuttingStopped by restarting its hint timer.
		NotifyObservers(eCuttingEvents.CuttingStopped);
	}
	
	protected virtual void MoveTowardsTarget(float ratio) {
		// Ratio 0.5 puts the tool halfway between the stored start and target.
		transform.position = Vector3.Lerp(m_StartPosition, m_TargetPosition, ratio);
		m_CurrentRatio = ratio;
		
		OnToolMoved();
		
		if(ratio == 1) {
			m_IsSlicing = false;
			m_IsAutoCompleting = false;
			NotifyObservers(eCuttingEvents.TargetReached);
			if(m_OrderedEndOfCutSFX != null && m_OrderedEndOfCutSFX.Length > 0) {
				// Index is the sound count clamped to the last clip: with two clips and one random
				// sound already played, clip 1 plays, and every later cut keeps using clip 1 until
				// Reset.
				AudioManager.Instance.PlaySFX(m_OrderedEndOfCutSFX[Mathf.Min(m_SFXPlayCount, m_OrderedEndOfCutSFX.Length-1)]);
				m_SFXPlayCount += 1;
			}
		} else {
			NotifyObservers(eCuttingEvents.ToolMoved);
		}
		// RANDOM SFX
		if((ratio > ( m_SFXIterator * ( m_SFXPlayCount + 1 ) )) && (m_SFXPlayCount != m_SFXPerCut) && (m_RandomSFX != null && m_RandomSFX.Length > 0)) {
			int random = Random.Range(0, m_RandomSFX.Length);
			// A null clip is skipped without counting, so the next move tries another random pick.
			if(null != m_RandomSFX[random]) {
				AudioManager.Instance.PlaySFX(m_RandomSFX[random]);
			
				m_SFXPlayCount += 1;
			}
		}
	}
	
	protected virtual void AutoCompleteCut() {
		m_IsAutoCompleting = true;
		m_CurrentTargetRatio = 1;
		// Clearing m_IsSlicing stops subclass stepping so only the auto-complete branch in Update
		// advances the ratio.
		m_IsSlicing = false;
		
		DisableInactivityAnimation();
	}
	
	protected virtual void OnToolMoved() {
	}
	
	protected virtual void OnToolTouchBegan() {
		DisableInactivityAnimation();
		m_StartTouch = m_TouchableObject.LastTouchWorldPosition;
		Vector3 directionVector = m_TargetPosition - transform.position;
		// Example: tool at (0,0), target at (100,0), touch at (10,20) gives a projected target of
		// (110,20); z is dropped.
		m_ProjectedTargetPosition = new Vector3(m_StartTouch.x + directionVector.x, m_StartTouch.y + directionVector.y, 0);
		
		NotifyObservers(eCuttingEvents.ToolTouchBegan);
	}
	
	protected virtual void OnToolTouchMoved() {
		if(IsMovingTowardsTarget(m_TouchableObject.LastTouchWorldPosition)) {
			PlaySlicingSFX();
		}
	}
	
	protected virtual void OnToolTouchEnded() {
		EnableInactivityAnimation(InactivityObject.InactivityAnimation.SHAKE_ANIMATION);
		StopSlicingSFX();
		if(m_CurrentRatio >= m_AutoCompleteRatio && !m_IsAutoCompleting) {
			AutoCompleteCut();
		}
		NotifyObservers(eCuttingEvents.ToolTouchEnded);
	}
	
	protected bool IsMovingTowardsTarget(Vector3 position) {
		Line lineToTarget = new Line(new Vector2(m_StartTouch.x, m_StartTouch.y), new Vector2(m_ProjectedTargetPosition.x, m_ProjectedTargetPosition.y));
		Line lineToTouch = new Line(new Vector2(m_StartTouch.x, m_StartTouch.y), new Vector2(position.x, position.y));
		
		float dotProduct = Line.Dot(lineToTarget, lineToTouch);
		
		// A zero or positive Line.Dot between the start-to-target and start-to-touch lines counts
		// as moving toward the target.
		return dotProduct >= 0;
	}
	
	/// <summary>
	/// Converts a drag into cut progress: the drag is projected onto the cut direction and added to
	/// the distance already cut.
	/// </summary>
	protected virtual void SetTargetRatio(Vector3 touchPosition) {

		float angleToTarget = Vector2.Angle(new Vector2(m_ProjectedTargetPosition.x - m_StartTouch.x, m_ProjectedTargetPosition.y - m_StartTouch.y),
											new Vector2(touchPosition.x - m_StartTouch.x, touchPosition.y - m_StartTouch.y));

		float distance = new Vector2(touchPosition.x - m_StartTouch.x, touchPosition.y - m_StartTouch.y).magnitude;

		// Distance times the cosine of the angle is the part of the drag along the cut direction.
		float projection = distance * Mathf.Cos(angleToTarget * Mathf.Deg2Rad);
			
		float currentSlicingTargetDistance = m_CurrentRatio * m_DistanceToTarget;

		// Example: 200-unit cut, current ratio 0.25 (50 units), 30-unit projection gives (50 + 30)
		// / 200 = 0.4.
		float targetRatio = Mathf.Clamp01((currentSlicingTargetDistance + projection) / (m_DistanceToTarget));

		if(targetRatio > m_CurrentTargetRatio) {
			m_CurrentTargetRatio = targetRatio;
		}

		float distanceToProjection = Vector2.Distance(new Vector2(m_StartTouch.x, m_StartTouch.y), 
													  new Vector2(m_ProjectedTargetPosition.x, m_ProjectedTargetPosition.y));

		// Advances the start touch by the projected share, so later moves count only new drag; 30
		// of 100 remaining units moves it 30% of the way. Mathf.Lerp clamps that share to 0..1.
		m_StartTouch = new Vector3(Mathf.Lerp(m_StartTouch.x, m_ProjectedTargetPosition.x, projection/distanceToProjection), 
								   Mathf.Lerp(m_StartTouch.y, m_ProjectedTargetPosition.y, projection/distanceToProjection),
								   0);

		// A drag covering all remaining distance forces the cut to complete.
		if (projection/distanceToProjection >= 1) {
			m_CurrentTargetRatio = 1f;
		}
		
		// RegularKnife's Update steps the ratio toward the target only while this is set.
		m_IsSlicing = true;
	}

	protected virtual void PlaySlicingSFX() {
		// The flag keeps each move from restarting the loop; StopSlicingSFX clears it on release.
		if(m_SlicingLoopSFX != null && !m_IsPlayingSLicingSFX) {
			AudioManager.Instance.PlayLoopingSFX( "Slicing", m_SlicingLoopSFX, 1.0f, false );
			m_IsPlayingSLicingSFX = true;
		}
	}
	
	protected virtual void StopSlicingSFX() {
		if(m_SlicingLoopSFX != null) {
			AudioManager.Instance.StopLoopingSFX( "Slicing" );
			m_IsPlayingSLicingSFX = false;
		}
	}
}
