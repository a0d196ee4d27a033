/*
 * Fades the blender animation out while the blended sprites tint toward the content's average tint
 * and the bowl mixture raises its liquid fill. Each UpdateBlendingAnimation call turns the timer
 * into a 0 to 1 ratio against the first duration seen after Reset, and that ratio drives the
 * mixture, the animation alpha, the sprite colours and the bowl fill together. Reset puts the
 * colours back and resets the mixture only after a full blend.
 */
using UnityEngine;

public class SandwichBlenderContentController : BlenderContentController
{
	private const float MAX_FILL_LIQUID_THRESHOLD_ON_BLENDING = 0.01f;
	
	[SerializeField]
	private BudgeSprite[] m_BlendedSprites;
	
	[SerializeField]
	private float m_MaxBlendedAlpha = 0.7f;
	
	[SerializeField]
	private float m_MaxLiquidFillRatio = 0.8f;
	
	private Renderer[] m_AnimationRenderers;
	private DynamicMixture m_DynamicMixture;
	private float m_CurrentRatio;
	private Color m_AverageTint = Color.white;
	private Color[] m_OriginalBlendedSpriteColors;
	/// <summary>
	/// Latched on the first update after Reset, so later changes to duration do not rescale the
	/// ratio. For example, duration 4 and timer 1 give ratio 0.25, animation alpha 0.75 and sprite
	/// alpha 0.25.
	/// </summary>
	private float m_FirstSetDuration;
		
	private void Awake()
	{
		m_AnimationRenderers = m_BlenderAnimation.GetComponentsInChildren<Renderer>();
		
		m_DynamicMixture = CurrentBowlContent as DynamicMixture;
		
		BackupBlendedSpriteColors();
		
		// At ratio 0 the lerp keeps each colour but alpha drops to 0, so the sprites start hidden.
		// The backup taken just before keeps their authored alpha for Reset.
		UpdateBlendedSpritesColor( 0f );
	}

	public override void Reset()
	{
		// Exact comparison: the mixture is reset only when the blend reached its clamped end.
		if ( m_CurrentRatio == 1f )
		{
			m_DynamicMixture.Reset( 0.3f );
		}
		
		SetAnimationAlpha( 0f );
		
		RestoreBlendedSpriteColors();
		
		m_FirstSetDuration = 0f;
		
		m_CurrentRatio = 0f;
	}
	
	public override void UpdateBlendingAnimation( float speed, float timer, float duration )
	{
		base.UpdateBlendingAnimation( speed, timer, duration );
		
		if ( m_FirstSetDuration == 0f )
		{
			m_FirstSetDuration = duration;
		}
		
		m_CurrentRatio = Mathf.Clamp01( timer / m_FirstSetDuration );
		
		m_DynamicMixture.SetMixtureRatio( m_CurrentRatio );
		
		SetAnimationAlpha( 1f - m_CurrentRatio );
		
		UpdateBlendedSpritesColor( m_CurrentRatio );
		
		UpdateBlenderBowlContent( m_CurrentRatio );
	}

	public override void UpdateContentAverageTint( float liquidRatio, float solidRatio, Color averageTint )
	{
		base.UpdateContentAverageTint( liquidRatio, solidRatio, averageTint );
		
		m_AverageTint = averageTint;
	}
	
	private void UpdateBlenderBowlContent( float ratio )
	{
		if ( m_DynamicMixture == null )
		{
			Debug.LogError( "m_DynamicMixture is null.", gameObject );
			return;
		}
			
		foreach ( DynamicLiquidSolidMixture bowlContent in m_BowlContents )
		{
			bowlContent.m_FillLiquidTreshold = MAX_FILL_LIQUID_THRESHOLD_ON_BLENDING;
		}
		
		// The full ratio only grows, capped at m_MaxLiquidFillRatio. For example, from 0.5 a ratio
		// of 0.6 sets 0.6, and a ratio of 0.9 sets 0.8 with the default cap.
		if ( ratio > m_DynamicMixture.m_LiquidFullRatio )
		{
			m_DynamicMixture.m_LiquidFullRatio = Mathf.Clamp( ratio, m_DynamicMixture.m_LiquidFullRatio, m_MaxLiquidFillRatio );
		}
	}
	
	private void SetAnimationAlpha( float alpha )
	{
		if ( m_AnimationRenderers == null )
		{
			Debug.LogError( "m_AnimationRenderers is null.", gameObject );
			return;
		}
		
		foreach ( Renderer renderer in m_AnimationRenderers )
		{
			SetAlpha( renderer, alpha );
		}
	}

	private void SetAlpha( Renderer renderer, float alpha )
	{
		if ( renderer.material == null )
		{
			Debug.LogError( "renderer.material is null.", gameObject );
			return;
		}
		
		Color rendererColor = renderer.material.color;
		rendererColor.a = alpha;
		renderer.material.color = rendererColor;
	}

	private void SetAlpha( BudgeSprite sprite, float alpha )
	{
		if ( sprite == null )
		{
			Debug.LogError( "sprite is null.", gameObject );
			return;
		}
		
		Color spriteColor = sprite.color;
		spriteColor.a = alpha;
		sprite.color = spriteColor;
	}

	private void UpdateBlendedSpritesColor( float ratio )
	{
		if ( m_BlendedSprites == null )
		{
			Debug.LogError( "m_BlendedSprites is null.", gameObject );
			return;
		}

		foreach ( BudgeSprite sprite in m_BlendedSprites )
		{
			// Lerps from the sprite's current colour, not the backup, so repeated calls compound
			// toward the tint.
			sprite.color = Color.Lerp( sprite.color, m_AverageTint, ratio );
			// Alpha follows ratio only while ratio is below m_MaxBlendedAlpha; past it, the lerp
			// takes alpha on toward the tint's.
			if ( ratio < m_MaxBlendedAlpha )
			{
				SetAlpha( sprite, ratio );
			}
		}
	}

	private void BackupBlendedSpriteColors()
	{
		m_OriginalBlendedSpriteColors = new Color[ m_BlendedSprites.Length ];
		for ( int i = 0; i < m_BlendedSprites.Length; i++ )
		{
			m_OriginalBlendedSpriteColors[ i ] = m_BlendedSprites[ i ].color;
		}
	}

	private void RestoreBlendedSpriteColors()
	{
		for ( int i = 0; i < m_BlendedSprites.Length; i++ )
		{
			m_BlendedSprites[ i ].color = m_OriginalBlendedSpriteColors[ i ];
		}
	}
}
