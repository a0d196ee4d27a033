using UnityEngine;

/// <summary>
/// A customised meter - currently only used for the boiler door
/// </summary>
public class PushButtonApplianceToolMeter : MonoBehaviour
{
	/// <summary>
	/// The fill material must expose both of these float properties, or clipping is skipped and the
	/// fill stays unchanged.
	/// </summary>
	const string CLIP_SHADER_BOTTOM_PROPERTY_NAME = "_PositionBottom";
	const string CLIP_SHADER_TOP_PROPERTY_NAME = "_PositionTop";

	private enum eOrientation
	{
		HORIZONTAL,
		VERTICAL,
	}

	[SerializeField] eOrientation m_Orientation = eOrientation.VERTICAL;
	[SerializeField] MeshRenderer m_FillRenderer = null;
	[SerializeField] Transform m_Needle = null;
	[SerializeField] Transform m_MaxAnchor = null;
	[SerializeField] Transform m_MinAnchor = null;

	// Current value between 0 and 1.
	private float m_CompletionRatio = 0.0f;

	/// <summary>
	/// Setting the ratio redraws the fill and needle straight away. The value is not clamped here,
	/// so ratios outside 0..1 place the needle beyond the anchors.
	/// </summary>
	public float CompletionRatio
	{
		set
		{
			m_CompletionRatio = value;
			UpdateClippingMask();
			UpdateNeedlePosition();
		}
	}

	public void Reset()
	{
		CompletionRatio = 0.0f;
	}

	/// <summary>
	/// Updates the clipping mask.
	/// </summary>
	private void UpdateClippingMask()
	{
		if ((m_FillRenderer == null) || (m_FillRenderer.material == null))
		{
			return;
		}

		if (!m_FillRenderer.material.HasProperty(CLIP_SHADER_BOTTOM_PROPERTY_NAME) || !m_FillRenderer.material.HasProperty(CLIP_SHADER_TOP_PROPERTY_NAME))
		{
			return;
		}

		// The fill is clipped between world positions taken along the meter axis, so the anchors
		// must be placed in world space along that axis.
		m_FillRenderer.material.SetFloat(CLIP_SHADER_BOTTOM_PROPERTY_NAME, GetMinMeterPosition());
		m_FillRenderer.material.SetFloat(CLIP_SHADER_TOP_PROPERTY_NAME, GetCurrentMeterPosition());
	}

	/// <summary>
	/// Updates the position of the needle.
	/// </summary>
	private void UpdateNeedlePosition()
	{
		if (m_Needle == null)
		{
			return;
		}

		// For example, with the min anchor at y=1, the max anchor at y=3 and a ratio of 0.25, the
		// needle goes to 1 + 0.25*2 = 1.5.
		float needlePosition = GetCurrentMeterPosition();

		if (m_Orientation == eOrientation.HORIZONTAL)
		{
			// Horizontal.
			m_Needle.position = new Vector3(needlePosition, m_Needle.position.y, m_Needle.position.z);
		}

		if (m_Orientation == eOrientation.VERTICAL)
		{
			// Vertical - use y axis position.
			m_Needle.position = new Vector3(m_Needle.position.x, needlePosition, m_Needle.position.z);
		}
	}

	private float GetCurrentMeterPosition()
	{
		float maxPosition = GetMaxMeterPosition();
		float minPosition = GetMinMeterPosition();
		float length = maxPosition - GetMinMeterPosition();

		return minPosition + m_CompletionRatio * length;
	}

	/// <summary>
	/// Gets the minimum meter position.
	/// </summary>
	/// <returns>The minimum meter position.</returns>
	private float GetMinMeterPosition()
	{
		// A missing anchor logs a warning and falls back to world coordinate 0 instead of
		// throwing, so the meter still works but shows the wrong position.
		if (m_MinAnchor == null)
		{
			Debug.LogWarning("m_MinAnchor is null.", gameObject);
			return 0.0f;
		}

		if (m_Orientation == eOrientation.HORIZONTAL)
		{
			return m_MinAnchor.position.x;
		}
		if (m_Orientation == eOrientation.VERTICAL)
		{
			return m_MinAnchor.position.y;
		}

		return 0.0f;
	}

	/// <summary>
	/// Gets the maximum meter position.
	/// </summary>
	/// <returns>The maximum meter position.</returns>
	private float GetMaxMeterPosition()
	{
		if (m_MaxAnchor == null)
		{
			Debug.LogWarning("m_MaxAnchor is null.", gameObject);
			return 0.0f;
		}

		if (m_Orientation == eOrientation.HORIZONTAL)
		{
			return m_MaxAnchor.position.x;
		}
		if (m_Orientation == eOrientation.VERTICAL)
		{
			return m_MaxAnchor.position.y;
		}

		return 0.0f;
	}
}
