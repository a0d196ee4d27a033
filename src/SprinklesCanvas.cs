/*
 * Touch canvas that paints sprinkles as separate stamps rather than continuous strokes, and
 * manages an optional reveal hint. The hint is shown and hidden around touches, and Initialize
 * copies the linked icing canvas's texture into this material and the hint. The canvas deactivates
 * itself on low-end devices when configured to.
 */
using UnityEngine;

public class SprinklesCanvas : TouchableCanvas
{
	public const float TOUCH_THRESHOLD = 10f;

	[SerializeField]
	protected RevealCanvasHint 	m_Hint;
	
	protected float 			m_DistanceSinceLastRender = 0;

	protected Renderer			m_MaskRenderer;

	[SerializeField]
	protected bool				m_ShowHintOnTouchEnd = false;

	[SerializeField]
	protected IcingCanvas		m_IcingCanvas;
	
	public float				m_TouchThreshold = SprinklesCanvas.TOUCH_THRESHOLD;
	public bool					m_EnabledOnLowEndDevices = true;
	[SerializeField]
	protected bool				m_HideHintOnTouch = true;

	[SerializeField]
	protected float				m_GameplayScale = 1.0f;

	public RevealCanvasHint Hint
	{
		get
		{
			return m_Hint;
		}
	}

	protected override void Start()
	{
		base.Start();
		// Deactivating the object here stops it from taking part in touch handling on devices the
		// hardware manager flags as low-end.
		if(!m_EnabledOnLowEndDevices && HardwareManager.Instance.IsLowEndDevice())
		{
			gameObject.SetActive(false);
		}
	}

	public void StartHint()
	{
		if(m_Hint != null)
		{
			m_Hint.IsActive = true;
		}
	}

	public void StopHint()
	{
		if(m_Hint != null)
		{
			m_Hint.IsActive = false;
		}
	}

	public void SetPixelPerfectBrushScale(float brushScale)
	{
		// Pixels per world unit across the larger renderer side, times the brush width that the
		// next line divides out again, so at scale 1 a brush texel covers one world unit.
		float ratio = m_CanvasTexture.width * m_BrushTexture.width / Mathf.Max(m_Renderer.bounds.size.x, m_Renderer.bounds.size.y);
		// Dividing out the brush width leaves canvas pixels per world unit; for example, a
		// 512-pixel canvas on a 4-unit-wide renderer gives 128, and a brush scale of 0.5 with
		// gameplay scale 1 sets 64.
		float pixelPerfect = ratio / m_BrushTexture.width;

		BrushScale = pixelPerfect * brushScale * m_GameplayScale;
	}

	public virtual void Initialize()
	{
		if(m_IcingCanvas != null)
		{
			SetIcingTexture(m_IcingCanvas.m_Renderer.material.mainTexture, m_IcingCanvas.m_Renderer.material.mainTextureScale);
		}
	}

	protected virtual void SetIcingTexture(Texture icingTexture, Vector2 textureScale)
	{
		m_Renderer.material.SetTexture("_IcingTex", icingTexture);
		m_Renderer.material.SetTextureScale("_IcingTex", textureScale);

		if(m_Hint != null)
		{
			m_Hint.SetTexture(icingTexture, textureScale);
		}
	}
	
	public override bool OnTouchBegan(TouchEvent evt)
	{
		if(!m_IsEnabled){ return false; }
		
		if(m_HideHintOnTouch)
		{
			// Hides the hint when one is assigned.
			StopHint();
		}
		
		// Resets the travel counter so distance from an earlier drag never carries into a new one.
		m_DistanceSinceLastRender = 0;
		return base.OnTouchBegan(evt);
	}
	
	public override void OnTouchMoved(TouchEvent evt)
	{
		bool validTouch = true;
		Vector2 touchPosition = this.ToTexturePosition(evt.position, m_Camera, ref validTouch);
		
		if(validTouch)
		{
		
			// Distance is summed in texture space between successive valid samples; with a
			// threshold of 10 and moves of 4, the third move (12) stamps and resets.
			m_DistanceSinceLastRender += Vector2.Distance(m_LastCanvasPosition, touchPosition);
			
			if(m_DistanceSinceLastRender > m_TouchThreshold)
			{
				// Passing the current point as both ends makes a single stamp instead of a line
				// back to the last position.
				RenderLine(touchPosition, touchPosition);
				m_DistanceSinceLastRender = 0;
			}
			
			m_LastCanvasPosition = touchPosition;
		}
		
		// Observers are notified on every move, including samples that fell outside the canvas.
		NotifyObservers(TouchableComponent.TouchableComponentState.TouchMoved);
	}

	public override void OnTouchEnded(TouchEvent evt)
	{
		base.OnTouchEnded(evt);
		
		if(m_ShowHintOnTouchEnd)
		{
			m_Hint.IsActive = true;
		}
	}
}
