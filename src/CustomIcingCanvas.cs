/*
 * Icing canvas that can cover its surface with a separate auto-fill renderer. The renderer is
 * hidden at Awake and shown by Fill, optionally tinted with the most used colour and faded in over
 * several frames by Update. A static DisableUI flag is set while a touch the base accepts is in
 * progress and cleared when any touch ends.
 */
using UnityEngine;

public class CustomIcingCanvas : IcingCanvas
{
	public bool m_FadeInAutoFill;
	public bool m_AutoFillMostUsedColor = true;
	
	public static bool DisableUI = false;

	[SerializeField] protected Renderer m_AutoFillCanvas;
	[SerializeField] protected float m_FadeInSpeed = 2.0f;

	protected bool m_IsFadingIn = false;
	
	public Renderer AutoFillCanvas
	{
		get
		{
			return m_AutoFillCanvas;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		if (m_AutoFillCanvas != null)
		{
			m_AutoFillCanvas.enabled = false;
		}
	}
	
	protected void Update()
	{
		if (m_IsFadingIn && m_AutoFillCanvas != null)
		{
			// Alpha grows by m_FadeInSpeed per second; with the default of 2, a fade from 0
			// reaches full opacity in about half a second, when SetAlphaOfAutoFill clamps it and
			// ends the fade.
			SetAlphaOfAutoFill(m_AutoFillCanvas.material.color.a + Time.deltaTime * m_FadeInSpeed);
		}
	}
	
	public override void Fill()
	{
		Debug.Log("Stuff");
		
		if (m_AutoFillCanvas != null)
		{
			if (m_AutoFillMostUsedColor)
			{
				// The evaluation's highest-scoring entry is the key into
				// GameConstants.GAME_COLORS; a matching palette's base colour tints the material,
				// and an unmatched key keeps the current colour.
				string key = m_Evaluation.GetHighestPointValue() as string;
			
				if (GameConstants.GAME_COLORS.ContainsKey(key))
				{
					ColorPalette colorPalette = GameConstants.GAME_COLORS[key];
					m_AutoFillCanvas.material.color = colorPalette.m_ColourBase;
				}
			}
			
			if (m_FadeInAutoFill)
			{
				SetAlphaOfAutoFill(0.0f);
				m_IsFadingIn = true;
			}
			
			m_AutoFillCanvas.enabled = true;
		}
	}
	
	public override bool OnTouchBegan(TouchEvent evt)
	{
		if (base.OnTouchBegan(evt))
		{
			DisableUI = true;
			return DisableUI;
		}
		
		return false;
	}
	
	public override void OnTouchEnded(TouchEvent evt)
	{
		DisableUI = false;
		base.OnTouchEnded(evt);
	}
	
	#region Private Methods
	# region Effect Methods
	
	protected void SetAlphaOfAutoFill(float alphaValue)
	{
		// Values at or above 1 are clamped and end the fade; values below 0 pass through
		// unchanged.
		if (alphaValue >= 1.0f)
		{
			alphaValue = 1.0f;
			m_IsFadingIn = false;
		}
		
		if (m_AutoFillCanvas != null)
		{
			Color color = m_AutoFillCanvas.material.color;
			m_AutoFillCanvas.material.color = new Color(color.r, color.g, color.b, alphaValue);
		}
	}
	
	# endregion
	#endregion
}
