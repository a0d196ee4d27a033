/*
 * Spoon tool whose asset falls from its current position to the bowl while the add clip plays,
 * fading out near the end. It does not raise m_OnAddAnimationStarted when adding starts;
 * OnTargetReached raises it once the fall has run m_PreStartTime of its duration. Each add plays
 * one random drop sound and the next sound in m_OrderedDropSFX. Ending the add hides the asset and
 * marks adding as completed, so the return to IDLE reports the whole sequence as ended.
 */
using UnityEngine;

public class SpoonAnimation : GenericDropIngredientAnimation
{
	public AudioClip[] m_RandomDropSFX;
	public AudioClip[] m_OrderedDropSFX;
	public float m_PreStartTime = 1.0f;
	public float m_DropSpeed;
	public float m_FadeDropPourcentage;
	public float m_DropOffset;
	public InterpolationAnimation.EaseInOutType m_FadeType = InterpolationAnimation.EaseInOutType.Expo;
	public Transform m_Asset;
	
	protected float m_CurrentTime;
    protected BudgeSprite[] m_Sprites;
	protected bool m_IsDropping = false;
	protected bool m_TargetReachedNotified = false;
	protected float m_DropTime;
	protected short m_CurrentDropOrder = 0;
	
	protected Vector3 m_TargetPosition = Vector3.zero;
	protected Vector3 m_StartDropPosition = Vector3.zero;

	public Vector3 TargetPosition
	{
		get
		{
			return m_TargetPosition;
		}
		
		set
		{
			m_TargetPosition = value;
		}
	}

	
	#region Unity Methods
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	protected override void Update()
	{
		base.Update();
		
		if (PauseManager.Instance.IsPaused) {
			return;
		}
		
		if (m_IsDropping) {
			UpdateDrop();
		}
	}
	#endregion
	
	#region IngredientAnimation Methods
	/// <summary>
	/// Does not call the base, so the add-started callback is held back until OnTargetReached.
	/// </summary>
	protected override void OnAddAnimationStarted()
	{
		if (!string.IsNullOrEmpty(m_AddAnimationName)) {
			PlayAnimationClip(m_AddAnimationName);
		}

		if (null != m_Asset) {
			m_StartDropPosition = m_Asset.position;
			
			// A zero target means it is not yet set; a target set through TargetPosition or by an
			// earlier drop is kept.
			if (TargetPosition == Vector3.zero) {
				SetTargetPosition();
			}

			SetDroppingTime();
			
            m_Sprites = m_Asset.GetComponentsInChildren<BudgeSprite>();

			m_TargetReachedNotified = false;
			m_IsDropping = true;
			
			if (null != m_RandomDropSFX && m_RandomDropSFX.Length > 0) {
				int index = Random.Range(0, m_RandomDropSFX.Length);
				if (null != m_RandomDropSFX[index]) {
					AudioManager.Instance.PlaySFX(m_RandomDropSFX[index]);
				}
			}
			
			if (null != m_OrderedDropSFX && m_OrderedDropSFX.Length > 0) {
				// Ordered sounds advance one per drop and then stay on the last; with three clips,
				// the drops play 0, 1, 2, 2 and so on.
				AudioManager.Instance.PlaySFX(m_OrderedDropSFX[Mathf.Min(m_OrderedDropSFX.Length - 1, m_CurrentDropOrder)]);
				m_CurrentDropOrder++;
			}
		}
	}

    protected virtual void SetTargetPosition()
    {
    	m_TargetPosition = m_Bowl.BowlContentController.GetBottomPosition();
    	
    	// Falls back to the centre of the bowl's dragging zone when the content gives no bottom
    	// position.
    	if (m_TargetPosition == Vector3.zero) {
    		m_TargetPosition = m_Bowl.m_DraggingZone.bounds.center;
    	}
    }

    protected virtual void SetDroppingTime()
    {
		// reset the timer
		m_CurrentTime = 0;
    	// The drop time is the fall distance divided by m_DropSpeed, so the speed must be
    	// non-zero; e.g. a start y of 5, a target y of 1, an offset of 0.5 and a speed of 7 give
    	// 0.5 s.
    	m_DropTime = Mathf.Abs(m_TargetPosition.y + m_DropOffset - m_StartDropPosition.y) / m_DropSpeed;
    }
    
	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		
		m_IsDropping = false;

		if (null != m_Asset) {
			m_Asset.gameObject.SetActive(false);   
		}

		// Makes the next entry into IDLE raise m_OnAnimationSequenceEnded.
		IsAddingCompleted = true;
	}
	#endregion
	
	#region SpoonAnimation Methods
	protected virtual void UpdateDrop()
	{
		m_CurrentTime += Time.deltaTime;
		
		float ratio = InterpolationAnimation.GetInterpolationRatio(0.0f, m_DropTime, m_CurrentTime, m_FadeType);

		// Only y moves, from the start height to the target height plus m_DropOffset; x stays at
		// the start value and z is left as it is.
		m_Asset.position = new Vector3(m_StartDropPosition.x, Mathf.Lerp(m_StartDropPosition.y, m_TargetPosition.y + m_DropOffset, ratio), m_Asset.position.z);
		
		if (ratio >= m_FadeDropPourcentage) {
            // Past the fade threshold, alpha falls linearly to 0; e.g. a threshold of 0.8 and a
            // ratio of 0.9 give 0.5. It multiplies each sprite's current alpha, so the fade
            // compounds from frame to frame.
            float alpha = Mathf.Clamp01(1.0f - ((ratio - m_FadeDropPourcentage) / (1.0f - m_FadeDropPourcentage)));
            if (null != m_Sprites) {
                foreach(BudgeSprite sprite in m_Sprites) {
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * alpha);
                }
            }
		}

		
		// Notify the start of add ingredient animation, to let it prepare the drop when it will reach the bottom
		float timeBeforeEnd = m_DropTime * m_PreStartTime;
		// With m_PreStartTime below 1, listeners hear early. This check fires once per drop,
		// on the first frame past the threshold.
		if (!m_TargetReachedNotified && m_CurrentTime >= timeBeforeEnd)
		{
			m_TargetReachedNotified = true;
			OnTargetReached();
		}
	}

	protected virtual void OnTargetReached()
	{
		if (m_OnAddAnimationStarted != null) { 
			m_OnAddAnimationStarted();
		}
	}
	#endregion
}
