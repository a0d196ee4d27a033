/*
 * Extends a slice section with a second overlay renderer and offsets for each overlay, writing the
 * shader bounds "_PositionBottom" and "_PositionTop" on the overlay materials. Reset places both
 * bounds at the min and max tips plus offsets on the x or y axis, chosen by m_IsHorizontal.
 * UpdateClipping makes the second overlay follow the cutting tool, and AutoCompleteSliceSection
 * collapses its top bound. The second overlay can only be set from outside, through
 * SecondOverlayLayer.
 */
using UnityEngine;

public class SandwichSliceSection : SliceSection
{
	#region Public members

	/// <summary>
	/// Point that SandwichSlicingSequence moves the knife to before inserting it into this section.
	/// </summary>
	public Transform m_InsertionAnchor;
	public Vector2 m_OverlayBottomOffset = Vector2.zero;
	public Vector2 m_OverlayTopOffset = Vector2.zero;
	public Vector2 m_SecondOverlayBottomOffset = Vector2.zero;
	public Vector2 m_SecondOverlayTopOffset = Vector2.zero;

	public Renderer SecondOverlayLayer
	{
		set { m_SecondOverlayLayer = value; }
	}

	#endregion

	#region Init

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_InsertionAnchor = null;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Each bound is written only if the material has that property. Example: horizontal, min tip x
	/// 100 and m_OverlayBottomOffset.x −5 give a bottom of 95. The second overlay is also
	/// reactivated here.
	/// </summary>
	public override void Reset()
	{
		if(m_OverlayLayer != null)
		{
			if(m_OverlayLayer.material.HasProperty("_PositionBottom"))
			{
				m_OverlayLayer.material.SetFloat("_PositionBottom", m_IsHorizontal ? m_MinTip.position.x + m_OverlayBottomOffset.x : m_MinTip.position.y + m_OverlayBottomOffset.y);
			}
			
			if(m_OverlayLayer.material.HasProperty("_PositionTop"))
			{
				m_OverlayLayer.material.SetFloat("_PositionTop", m_IsHorizontal ? m_MaxTip.position.x + m_OverlayTopOffset.x : m_MaxTip.position.y + m_OverlayTopOffset.y);
			}
		}

		if(m_SecondOverlayLayer != null)
		{
			m_SecondOverlayLayer.gameObject.SetActive(true);

			if(m_SecondOverlayLayer.material.HasProperty("_PositionBottom"))
			{
				m_SecondOverlayLayer.material.SetFloat("_PositionBottom", m_IsHorizontal ? m_MinTip.position.x + m_SecondOverlayBottomOffset.x : m_MinTip.position.y + m_SecondOverlayBottomOffset.y);
			}
			
			if(m_SecondOverlayLayer.material.HasProperty("_PositionTop"))
			{
				m_SecondOverlayLayer.material.SetFloat("_PositionTop", m_IsHorizontal ? m_MaxTip.position.x + m_SecondOverlayTopOffset.x : m_MaxTip.position.y + m_SecondOverlayTopOffset.y);
			}
		}
	}

	/// <summary>
	/// Called by the slicing sequence between sections to restore the overlay bounds.
	/// </summary>
	public virtual void ChangeOverlay()
	{
		Reset();
	}

	public override void UpdateClipping()
	{
		base.UpdateClipping();

		if(m_SecondOverlayLayer != null)
		{
			if(m_SecondOverlayLayer.material.HasProperty("_PositionBottom"))
			{
				// Horizontal example: tool x 300 and blade width 20 give a bottom of 310. The
				// vertical bottom depends only on the min tip, not on the tool.
				m_SecondOverlayLayer.material.SetFloat("_PositionBottom", m_IsHorizontal ? m_CuttingTool.transform.position.x + m_BladeWidth - 10 : m_MinTip.position.y - m_BladeWidth - 100);
			}
			
			if(m_SecondOverlayLayer.material.HasProperty("_PositionTop"))
			{
				m_SecondOverlayLayer.material.SetFloat("_PositionTop", m_IsHorizontal ? m_MaxTip.position.x + m_BladeWidth : m_CuttingTool.transform.position.y - m_BladeWidth - 85);
			}
		}

	}

	#endregion
			
	#region Protected methods
	
	protected override void AutoCompleteSliceSection()
	{
		base.AutoCompleteSliceSection();
		
		if(m_SecondOverlayLayer != null && m_SecondOverlayLayer.material.HasProperty("_PositionTop"))
		{
			// A top of float.MinValue sits below any position, fully collapsing the second
			// overlay's range.
			m_SecondOverlayLayer.material.SetFloat("_PositionTop", float.MinValue);
		}
	}

	#endregion

	#region Private members

	private Renderer m_SecondOverlayLayer;

	#endregion

}
