/*
 * Shows a separate auto-fill renderer over a revealing canvas when Fill is called. It starts
 * hidden from Awake. With fading on, Fill sets its alpha to 0 and Update raises it each frame.
 * When alpha reaches 1, the inherited renderer gets a white texture, the auto-fill is hidden again
 * and observers get the completed event.
 */
using UnityEngine;

public class CustomRevealingCanvas : RevealingCanvas
{
	protected const string EVENT_CANVAS_COMPLETED = "CanvasCompleted";
	protected const string EVENT_CANVAS_TOUCHED_POSITION = "CanvasTouchPosition";
	[SerializeField]
	protected bool m_FadeInAutoFill;
	[SerializeField]
	protected float m_FadeInSpeed = 2f;
	[SerializeField]
	protected Renderer m_AutoFillCanvas;

	protected bool m_IsFadingIn;

	public Renderer AutoFillCanvas
	{
		get
		{
			return m_AutoFillCanvas;
		}
	}

	/// <summary>
	/// Reads and writes the renderer directly, without the null check that Awake and Fill use.
	/// </summary>
	public bool IsAutoFillCanvasEnbled
	{
		get
		{
			return m_AutoFillCanvas.enabled;
		}
		set
		{
			m_AutoFillCanvas.enabled = value;
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		if ( m_AutoFillCanvas != null )
		{
			m_AutoFillCanvas.enabled = false;
		}
	}
	
	// Update is called once per frame
	protected void Update ()
	{
		if ( m_IsFadingIn && m_AutoFillCanvas != null )
		{
			// With the default speed of 2, alpha goes from 0 to 1 in about half a second.
			SetAlphaOfAutoFill( m_AutoFillCanvas.material.color.a + Time.deltaTime * m_FadeInSpeed );
		}
	}

	/// <summary>
	/// This simulates scratching all of the canvas off
	/// </summary>
	public override void Fill ()
	{
		if ( m_AutoFillCanvas != null  )
		{
			// Without fading, the auto-fill is just shown and this class does not send the
			// completed event.
			if ( m_FadeInAutoFill )
			{
				SetAlphaOfAutoFill( 0 );
				m_IsFadingIn = true;
			}
			m_AutoFillCanvas.enabled = true;
		}
	}

	protected void SetAlphaOfAutoFill( float alphaValue )
	{
		// Reset IsFading to cause the CANVAS_COMPLETED event to be fired and set the scratch texture properly
		if ( alphaValue >= 1 )
		{
			alphaValue = 1;
			// The m_IsFadingIn check makes the completion steps run once per fade.
			if ( m_IsFadingIn )
			{
				m_IsFadingIn = false;
				if ( m_Renderer != null && m_Renderer.material != null )
				{
					m_Renderer.material.mainTexture = Texture2D.whiteTexture;
				}
				if ( m_AutoFillCanvas != null )
				{
					m_AutoFillCanvas.enabled = false;
				}
				NotifyObservers( EVENT_CANVAS_COMPLETED );
			}
		}

		if ( m_AutoFillCanvas != null && m_AutoFillCanvas.material != null )
		{
			Color c = m_AutoFillCanvas.material.color;
			m_AutoFillCanvas.material.color = new Color( c.r, c.g, c.b, alphaValue );
		}
	}
}
