/*
 * Paints the top of a slush drink onto a canvas texture as it fills. Each SetMixtureRatio call
 * during filling sizes a sweep from the bowl width and moves a brush target along a cosine path,
 * bouncing above the liquid top. It then draws a line from the previous brush point. SetNextColor
 * starts a color blend that UpdateLiquidTop advances, feeding the canvas brush and the top
 * controller.
 */
using UnityEngine;

public class SlushMixture : DynamicLiquidMixture
{
	/// <summary>
	/// Minimum seconds between canvas draws; TryDraw counts down by frame time and draws once the
	/// counter is at or below zero.
	/// </summary>
	protected const float DRAW_TIME_SKIP = 0.01f;

	public SlushCanvas m_SlushCanvas;

	public Transform m_MovingBrushTarget;
	
	[SerializeField]
	protected SlushTopController m_SlushTopController;
	
	protected float m_ColorChangeRatio;

	/// <summary>
	/// The X amplitude and frequency are fractions of m_DistanceBetweenEdges, so the sweep scales
	/// with the bowl width.
	/// </summary>
	protected float m_AmplitudeXRatio = 0.96f;

	protected float m_OmegaXRatio = 0.14f;

	protected float m_AmplitudeX;

	protected float m_OmegaX;

	protected float m_AmplitudeY = 15.0f;

	protected float m_OmegaY = 4.0f;

	protected float m_Angle;

	protected float m_MovingTargetYOffSet = -10.0f;

	[SerializeField]
	protected float m_XAmplitudeBuffer = 1.0f;

	protected Vector3 m_MovingBrushTargetInitialPosition;
	
	protected Color m_LiquidTopCurrentColor = Color.white;
	
	protected Color m_LiquidTopTargetColor = Color.white;

	protected Vector2 m_MovingBrushLastPosition;

	protected float m_ColorChangeSpeed = 1.6f;

	protected float m_DrawTimeSkip;

	protected bool m_IsFilling = true;

	public bool IsFilling
	{
		get
		{
			return m_IsFilling;
		}

		set
		{
			m_IsFilling = value;
		}
	}

	public SlushTopController SlushTopController
	{
		get
		{
			return m_SlushTopController;
		}
	}

	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();
		m_MovingBrushTargetInitialPosition = m_MovingBrushTarget.position;
	}
	#endregion


	#region Override Methods
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_SlushCanvas = null;
		m_MovingBrushTarget = null;
	}
	
	public override void Reset(float ratio = 0)
	{
		// Only a reset to zero wipes the canvas; a partial reset keeps what was drawn.
		if (ratio == 0)
		{
			ClearCanvas();
		}
		base.Reset(ratio);
	}
	#endregion
	
	#region API
	public virtual void SetNextColor(Color color)
	{
		m_LiquidTopTargetColor = color;

		// White means no color yet, so the first color applies at once. Later colors blend from
		// the brush's current color over about 1/1.6 ≈ 0.6 seconds of UpdateLiquidTop calls.
		if (m_LiquidTopCurrentColor == Color.white)
		{
			m_SlushCanvas.BrushColor = color;
			m_LiquidTopCurrentColor = color;
		}
		else
		{
			m_LiquidTopCurrentColor = m_SlushCanvas.BrushColor;
		}

		m_LiquidTopTargetColor = color;
		m_ColorChangeRatio = 0.0f;
	}

	public override void SetMixtureRatio(float ratio)
	{
		base.SetMixtureRatio(ratio);

		if(m_MovingBrushTarget != null && m_IsFilling)
        {
			UpdateMovementVariables();
			MoveTarget();
			TryDraw();
        }
	}
	#endregion

	#region Utils
	protected virtual void ClearCanvas()
	{
		if (m_SlushCanvas != null)
		{
			m_SlushCanvas.Clear();
		}
	}

	protected virtual void UpdateMovementVariables()
	{
		m_AmplitudeX = m_AmplitudeXRatio * m_DistanceBetweenEdges * m_XAmplitudeBuffer;
		m_OmegaX = m_OmegaXRatio * m_DistanceBetweenEdges;
	}

	protected virtual void MoveTarget()
	{
		// The draw position must always have the same width and always follow the mix process height 
		// in order the top be able to be drawn correctly
	
		m_Angle += Time.deltaTime;

		float positionX = m_AmplitudeX * Mathf.Cos(m_OmegaX * m_Angle);
        // The absolute sine keeps the brush at or above its base height, which sits 10 units below
        // the liquid top; with omega 4 it bounces every π/4 ≈ 0.79 seconds.
        float positionY = Mathf.Abs(m_AmplitudeY * Mathf.Sin(m_OmegaY * m_Angle));

		m_MovingBrushTarget.position = new Vector3((m_MovingBrushTargetInitialPosition.x + positionX),
                                                   m_LiquidTopAsset.transform.position.y + m_MovingTargetYOffSet + positionY,
                                                   m_MovingBrushTargetInitialPosition.z
		                                            );
	}

	protected virtual void TryDraw()
	{
		if (m_SlushCanvas != null && m_SlushCanvas.CanvasTexture != null && m_SlushCanvas.BrushTexture != null)
		{
			//Limit how many times it draws per second
			if (m_DrawTimeSkip <= 0.0f)
			{
				// Calculate texture coordinate
				Vector2 s = new Vector2(m_MovingBrushTarget.position.x, m_MovingBrushTarget.position.y);
				bool inTexture = true;
				Vector2 t = m_SlushCanvas.ToTexturePosition(s, ref inTexture);

				// Draw using new coordinates
				if (inTexture)
				{
					// Adding rather than resetting carries the overshoot forward; e.g. a counter
					// at -0.004 becomes 0.006.
					m_DrawTimeSkip += DRAW_TIME_SKIP;

					// A zero last position means nothing has been drawn yet, so the first line
					// starts and ends at the same point.
					if (m_MovingBrushLastPosition == Vector2.zero)
					{
						m_MovingBrushLastPosition = t;
					}

					m_SlushCanvas.RenderLine(m_MovingBrushLastPosition, t);
					m_MovingBrushLastPosition = t;
				}
			}
			else
			{
				m_DrawTimeSkip -= Time.deltaTime;
			}
		}
	}

	protected override void UpdateLiquid()
	{
		base.UpdateLiquid();
		if (m_SlushCanvas.m_Renderer != null)
		{
			// Below the fill threshold the canvas is hidden; above it, the shader receives the
			// liquid top's world y.
			if (m_CurrentMixRatio < LIQUID_FILL_TRESHOLD)
			{
				m_SlushCanvas.m_Renderer.enabled = false;
			}
			else
			{
				m_SlushCanvas.m_Renderer.enabled = true;
				m_SlushCanvas.m_Renderer.material.SetFloat("_PositionTop", this.m_LiquidTopObject.transform.position.y);
			}
		}
	}
	

	protected override void UpdateLiquidTop(float ratio)
	{
		base.UpdateLiquidTop(ratio);
		m_ColorChangeRatio += m_ColorChangeSpeed * Time.deltaTime;
		m_SlushCanvas.BrushColor = HSLUtility.AverageColor(m_LiquidTopCurrentColor, m_LiquidTopTargetColor, Mathf.Clamp01(m_ColorChangeRatio));

		if (m_SlushTopController != null && m_IsFilling)
		{
			m_SlushTopController.UpdateLiquidRatio(ratio, HSLUtility.AverageColor(m_LiquidTopCurrentColor, m_LiquidTopTargetColor, Mathf.Clamp01(m_ColorChangeRatio)));
		}
	}
	#endregion
}
