/*
 * Draws a shadow that stays at its anchor position while a linked object moves, scaling and fading
 * it by that object's distance. Awake records the starting offset, scale and color and hides the
 * shadow with alpha 0. Setting Animate re-anchors the shadow at its current position, and Update
 * then recalculates scale and alpha each frame.
 */
using UnityEngine;

public class HoverShadow : MonoBehaviour
{
	protected const float DEFAULT_ALPHA = 0.1f;

	[SerializeField]
	protected float m_InitialAlpha = HoverShadow.DEFAULT_ALPHA;
	[SerializeField]
	protected Transform m_MoveableObject;
	protected Vector3 m_InitialPosition;
	protected Vector3 m_InitialScale;
	protected float m_InitialPositionOffset;
	protected Color m_InitialColor;
	protected Renderer m_Renderer;
	protected bool m_Animate;

	public bool Animate
	{
		set
		{
			m_InitialPosition = transform.position;
			// Animation turns on only if both the linked object and a renderer exist, since Update
			// uses both without checks.
			if ( m_MoveableObject != null && m_Renderer != null )
			{
				m_Animate = value;
			}
			else
			{
				m_Animate = false;
			}
		}
	}

	protected void Awake()
	{
		if ( m_MoveableObject != null )
		{
			m_InitialPositionOffset = Vector3.Distance( transform.position, m_MoveableObject.position );
		}

		m_InitialPosition = transform.position;
		m_InitialScale = transform.localScale;
		m_Renderer = gameObject.GetComponent<Renderer>();
		if ( m_Renderer != null )
		{
			m_InitialColor = m_Renderer.material.color;
			m_Renderer.material.color = new Color( m_InitialColor.r, m_InitialColor.g, m_InitialColor.b, 0 );
		}
	}

	protected void Update()
	{
		if ( m_Animate )
		{
			float dis = 0;
			float alpha = 0;

			// The shadow is moved back to its anchor every frame, so it keeps the anchor position
			// no matter where the object goes.
			transform.position = m_InitialPosition;
			// A ratio of the current distance to the starting distance: starting 2 units away and
			// now 1 unit gives 0.5, halving the scale.
			dis = Vector3.Distance( transform.position, m_MoveableObject.position ) / m_InitialPositionOffset;
			transform.localScale = m_InitialScale * dis;

			// DEFAULT_ALPHA also serves as a size threshold here: at a ratio of 0.1 or less, alpha
			// stays 0.
			if ( transform.localScale.magnitude > ( m_InitialScale.magnitude * DEFAULT_ALPHA ) )
			{
				// With an initial alpha of 0.1 and a ratio of 0.5, alpha is 0.1 + 0.5 × 0.9 =
				// 0.55, and at a ratio of 1 it equals the initial alpha.
				alpha = m_InitialAlpha + ( 1 - dis ) * ( 1 - m_InitialAlpha );
			}
			m_Renderer.material.color = new Color( m_InitialColor.r, m_InitialColor.g, m_InitialColor.b, alpha );
		}
	}

	public void SetShadowAlpha( float alphaValue = HoverShadow.DEFAULT_ALPHA )
	{
		m_Renderer.material.color = new Color( m_InitialColor.r, m_InitialColor.g, m_InitialColor.b, alphaValue );
	}
}
