/*
 * A butter greasing tool that plays a sound when a touch begins and shrinks its visual as the
 * canvases get revealed. It also keeps a looping "moved" sound running only while it is dragged
 * fast enough. OnTouchBegan nudges the tool in depth and primes the timer. OnTouchMoved flags the
 * butter as moving and rescales it from the mean reveal progress. Update checks movement at most
 * every half second to start or stop the loop. OnTouchEnded and OnDestroy stop the loop.
 */
using UnityEngine;

public class GreaseButter : GreaseTool
{
	#region Constants

	public const float BRUSH_DEFAULT_SCALE = 0.35f;
	public const float MIN_LOCAL_SCALE = 0f;
	public const float DEPTH_OFFSET = -0.1f;

	public const float TOUCH_MOVED_NORMAL_SFX_THRESHOLD = 2.0f;
	public const string NORMAL_SFX_TAG = "ButterMovedNormal";

	public const float INTERVAL_BETWEEN_REFRESH = 0.5f;

	#endregion

	#region Members

	public AudioClip m_ButterTouchBeganSFX;
	public AudioClip m_ButterTouchMovedNormalSFX;

	public float m_MinLocalScale;

	bool m_ButterMoving = false;
	Vector2 m_LastTouchPosition = Vector2.zero;

	Vector3 m_OriginalToolScale = Vector3.one;

	float m_Timer;

	#endregion

	#region Initialization & Finalization
	protected override void Start()
	{
		base.Start();
		if(m_ToolVisual != null)
		{
			// The starting scale is captured once so the lerp in OnTouchMoved always interpolates
			// from the same base.
			m_OriginalToolScale = m_ToolVisual.transform.localScale;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_ButterTouchBeganSFX = null;
		m_ButterTouchMovedNormalSFX = null;

		StopAllLoopingSFX();
	}

	#endregion

	#region Updates

	void Update()
	{
		if (!m_ButterMoving || PauseManager.Instance.IsPaused)
			return;

		// The sound decision runs at most once per INTERVAL_BETWEEN_REFRESH seconds, not every
		// frame.
		if (Time.time >= m_Timer + INTERVAL_BETWEEN_REFRESH)
		{
			// The last position is refreshed every frame, so this measures movement since the
			// previous frame in x and y only. A distance exactly equal to the threshold matches
			// neither branch and leaves the loop as it is.
			float distance = Mathf.Abs(Vector2.Distance(m_LastTouchPosition, transform.position));

			if (distance < TOUCH_MOVED_NORMAL_SFX_THRESHOLD)
			{
				StopAllLoopingSFX();
			}
			else if (distance > TOUCH_MOVED_NORMAL_SFX_THRESHOLD && !AudioManager.Instance.IsLoopingSFXPlaying(NORMAL_SFX_TAG))
			{
				AudioManager.Instance.PlayLoopingSFX(NORMAL_SFX_TAG, m_ButterTouchMovedNormalSFX, 1.0f, false);
			}

			m_Timer = Time.time;
		}

		m_LastTouchPosition = transform.position;
	}
	#endregion

	public override bool OnTouchBegan(TouchEvent evt)
	{
		// Each touch start shifts the tool's z by DEPTH_OFFSET (-0.1).
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + DEPTH_OFFSET);

		AudioManager.Instance.PlaySFX(m_ButterTouchBeganSFX);
		m_LastTouchPosition = transform.position;
	        // Backdating the timer by one interval makes the next Update pass the interval check
	        // at once.
	        m_Timer = Time.time - INTERVAL_BETWEEN_REFRESH;
        
        	return base.OnTouchBegan(evt);
	}

	public override void OnTouchMoved(TouchEvent evt)
	{
		base.OnTouchMoved(evt);

		if(m_Canvas != null && m_ToolVisual != null)
		{
			float meanCanvasRevealPercentage = 0f;
			for(int i = 0; i < m_Canvas.Length; i++)
			{
				// Mean of each canvas's Percentage over its CompleteRatio. For example, two
				// canvases at 0.3 and 0.6 with ratio 0.6 give 0.25 + 0.5 = 0.75, and Lerp clamps
				// the result to 0..1.
				meanCanvasRevealPercentage += (m_Canvas[i].Evaluation.Percentage / m_Canvas.Length) / m_Canvas[i].Evaluation.CompleteRatio;
			}
			// Only x and y shrink toward m_MinLocalScale times the original scale; z stays at its
			// original value.
			m_ToolVisual.localScale = Vector3.Lerp(m_OriginalToolScale, new Vector3(m_OriginalToolScale.x * m_MinLocalScale, m_OriginalToolScale.y * m_MinLocalScale, m_OriginalToolScale.z), meanCanvasRevealPercentage);
		}

		m_ButterMoving = true;
	}
	
	public override void OnTouchEnded(TouchEvent evt)
	{
		base.OnTouchEnded(evt);

		m_ButterMoving = false;
		StopAllLoopingSFX();
	}

	void StopAllLoopingSFX()
	{
		// The instance check lets this run during OnDestroy even when the audio manager is gone.
		if (!AudioManager.IsInstanceNull && AudioManager.Instance.IsLoopingSFXPlaying(NORMAL_SFX_TAG))
			AudioManager.Instance.StopLoopingSFX(NORMAL_SFX_TAG, false);
	}

}
