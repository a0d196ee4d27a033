using UnityEngine;
using TelraTia.Math;

/// <summary>
/// Liquid content of a bowl (or glass, thermos, blender jug). The liquid top follows the bowl's
/// side path: its height comes from the mixture ratio (how full the container is, up to
/// m_LiquidFullRatio of the path) plus the bowl's tilt, so tilting far enough brings the liquid to
/// the rim and the pour of DynamicMixture starts. The liquid body is clipped under the top, and
/// the top surface is stretched between the two sides of the bowl.
/// </summary>
public class DynamicLiquidMixture : DynamicMixture
{
    #region Constants

    /// <summary>
    /// Vertical squash of the liquid top when the bowl is tilted all the way to its side angle.
    /// </summary>
    protected const float LIQUID_TOP_Y_SCALE_MIN = 0.35f;
    protected const float EXCEEDING_DEGREES_TO_COMPLETE = 20f;

    #endregion

    #region Serialized data

    /// <summary>
    /// Point on the reference side of the bowl at the liquid level.
    /// </summary>
    [SerializeField]
    protected GameObject m_LiquidTopObject;

    [SerializeField]
    protected BudgeSprite m_LiquidAsset;
    [SerializeField]
    protected BudgeSprite m_BackLiquidAsset;

    [SerializeField]
    protected GameObject m_LiquidTopAssetContainer;
    [SerializeField]
    protected BudgeSprite m_LiquidTopAsset;
    [SerializeField]
    protected BudgeSprite m_BackLiquidTopAsset;

    /// <summary>
    /// Degrees of tilt past the bowl's side angle over which the liquid top shrinks away to
    /// nothing.
    /// </summary>
    [SerializeField]
    protected float m_ExceedingDegreesToComplete = EXCEEDING_DEGREES_TO_COMPLETE;

    #endregion

    /// <summary>
    /// Width of the liquid surface, from the reference side to the facing side.
    /// </summary>
    protected float m_DistanceBetweenEdges;
    protected float m_InitialLiquidTopExtentsX = 1f;
    /// <summary>
    /// Liquid ratio last given by the bowl; -1 until the bowl gives one.
    /// </summary>
    protected float m_LastLiquidRatio = -1f;

    #region Unity methods

    protected override void Awake()
    {
        base.Awake();

        if (m_LiquidTopAsset != null && m_LiquidTopAssetContainer != null)
        {
            m_InitialLiquidTopExtentsX = m_LiquidTopAsset.renderer.bounds.extents.x * m_LiquidTopAssetContainer.transform.localScale.x;
        }

        UpdateLiquid();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_LiquidTopObject = null;
        m_LiquidAsset = null;
        m_BackLiquidAsset = null;
        m_LiquidTopAssetContainer = null;
        m_LiquidTopAsset = null;
        m_BackLiquidTopAsset = null;
    }

    #endregion

    #region DynamicMixture

    public override void SetMixtureRatio(float ratio)
    {
        base.SetMixtureRatio(ratio);
        UpdateLiquid();
    }

    /// <summary>
    /// Takes the bowl's colour, and its liquid ratio as the new fill whenever that ratio changes
    /// (an ingredient was added or removed); pouring changes the fill in between.
    /// </summary>
    public override void UpdateContentAverageTint(float liquidRatio, float solidRatio, Color averageTint)
    {
        base.UpdateContentAverageTint(liquidRatio, solidRatio, averageTint);

        ApplyTint(m_LiquidAsset, averageTint);
        ApplyTint(m_BackLiquidAsset, averageTint);
        ApplyTint(m_LiquidTopAsset, averageTint);
        ApplyTint(m_BackLiquidTopAsset, averageTint);

        if (liquidRatio != m_LastLiquidRatio)
        {
            m_LastLiquidRatio = liquidRatio;
            SetMixtureRatio(liquidRatio);
        }
    }

    #endregion

    #region Update methods

    protected virtual void UpdateLiquid()
    {
        if (m_LiquidTopObject == null || m_UpdatedSegmentsRef == null || m_UpdatedSegmentsRef.Count == 0)
        {
            return;
        }

        UpdateLiquidTop(m_CurrentMixRatio);

        bool visible = m_CurrentMixRatio > m_FillLiquidTreshold;
        UpdateLiquidBody(m_LiquidAsset, visible);
        UpdateLiquidBody(m_BackLiquidAsset, visible);
    }

    protected virtual void UpdateLiquidTop(float ratio)
    {
        if (ratio <= m_FillLiquidTreshold)
        {
            // Below the threshold the liquid is a puddle at the bottom of the bowl.
            Vector2 bottom = m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1].P2;
            m_LiquidTopObject.transform.position = new Vector3(bottom.x, bottom.y, m_LiquidTopObject.transform.position.z);
        }
        else
        {
            // The level climbs the side path with the content, and the tilt adds to it: at the
            // side angle the tilt alone brings the liquid to the rim.
            float refRotation = m_RotationComponent.localEulerAngles.z;
            float rotationRatio = m_RefPathDistance / (90f - m_BowlSideAngle);

            float remappedRatio = (ratio - m_FillLiquidTreshold) / (1f - m_FillLiquidTreshold) * m_LiquidFullRatio;

            float targetDistance = m_RefPathDistance * remappedRatio + refRotation * rotationRatio;

            Vector2 targetPosition = GetPositionAtRatio(targetDistance / m_RefPathDistance);

            m_LiquidTopObject.transform.position = new Vector3(targetPosition.x, targetPosition.y, m_LiquidTopObject.transform.position.z);
        }

        UpdateLiquidTopAsset(ratio);
    }

    protected virtual void UpdateLiquidTopAsset(float ratio)
    {
        if (m_LiquidTopAsset == null || m_LiquidTopAssetContainer == null)
        {
            return;
        }

        float refRotation = m_RotationComponent.localEulerAngles.z;
        float topY = m_LiquidTopObject.transform.position.y;

        Line segment = FindSegment(m_UpdatedSegmentsFacingPath, topY);

        if (segment != null)
        {
            SetLiquidTopVisible(ratio > 0f);

            float secondEdgeX = segment.GetX(topY);
            Vector3 initialScale = m_LiquidTopAssetContainer.transform.localScale;
            Vector3 extents = m_LiquidTopAsset.renderer.bounds.extents;

            // The surface sits halfway between the two sides of the bowl.
            Vector3 jonctionPosition = new Vector3(secondEdgeX, topY, m_LiquidTopAssetContainer.transform.position.z);
            m_LiquidTopAssetContainer.transform.position = Vector3.Lerp(new Vector3(m_LiquidTopObject.transform.position.x, topY, m_LiquidTopAssetContainer.transform.position.z), jonctionPosition, 0.5f);
            m_LiquidTopAssetContainer.transform.eulerAngles = Vector3.zero;
            PlaceBackTop();

            m_DistanceBetweenEdges = Vector2.Distance(new Vector2(m_LiquidTopObject.transform.position.x, topY), new Vector2(m_LiquidTopAssetContainer.transform.position.x, m_LiquidTopAssetContainer.transform.position.y));

            float refScaleY = Mathf.Lerp(LIQUID_TOP_Y_SCALE_MIN, 1f, 1f - Mathf.Clamp01(refRotation / (90f - m_BowlSideAngle)));

            float scaleX;
            if (ratio >= m_FillLiquidTreshold)
            {
                if (extents.x <= 0f)
                {
                    return;
                }

                scaleX = m_DistanceBetweenEdges * initialScale.x / extents.x;
            }
            else if (m_InitialLiquidTopExtentsX == 0f)
            {
                scaleX = float.Epsilon;
                m_InitialLiquidTopExtentsX = extents.x * initialScale.x;
            }
            else
            {
                // The puddle grows with the content until the threshold.
                scaleX = (ratio / m_FillLiquidTreshold) * m_DistanceBetweenEdges / m_InitialLiquidTopExtentsX;
            }

            m_LiquidTopAssetContainer.transform.localScale = new Vector3(scaleX, scaleX * refScaleY, initialScale.z);
            ScaleBackTop();
        }
        else
        {
            // No facing side at that height: the bowl is tilted past its side angle and the
            // surface shrinks towards the rim until it is gone.
            float offsetRotation = refRotation - (90f - m_BowlSideAngle);

            if (offsetRotation <= 0f)
            {
                return;
            }

            if (offsetRotation >= m_ExceedingDegreesToComplete || ratio <= 0f)
            {
                SetLiquidTopVisible(false);
                return;
            }

            SetLiquidTopVisible(true);

            Vector3 initialScale = m_LiquidTopAssetContainer.transform.localScale;
            Vector3 extents = m_LiquidTopAsset.renderer.bounds.extents;

            Vector2 jonctionPointPosition = Vector2.Lerp(m_UpdatedSegmentsRef[0].P1, m_UpdatedSegmentsFacingPath[m_UpdatedSegmentsFacingPath.Count - 1].P2, 1f - (offsetRotation / m_ExceedingDegreesToComplete));

            m_LiquidTopAssetContainer.transform.position = Vector3.Lerp(new Vector3(m_LiquidTopObject.transform.position.x, topY, m_LiquidTopAssetContainer.transform.position.z), new Vector3(jonctionPointPosition.x, jonctionPointPosition.y, m_LiquidTopAssetContainer.transform.position.z), 0.5f);
            PlaceBackTop();

            m_DistanceBetweenEdges = Vector2.Distance(new Vector2(m_LiquidTopObject.transform.position.x, topY), new Vector2(m_LiquidTopAssetContainer.transform.position.x, m_LiquidTopAssetContainer.transform.position.y));

            if (extents.x > 0f)
            {
                float scaleX = m_DistanceBetweenEdges * initialScale.x / extents.x;
                m_LiquidTopAssetContainer.transform.localScale = new Vector3(scaleX, initialScale.y, initialScale.z);
                ScaleBackTop();
            }
        }
    }

    #endregion

    #region Helpers

    protected virtual void UpdateLiquidBody(BudgeSprite liquidAsset, bool visible)
    {
        if (liquidAsset == null)
        {
            return;
        }

        liquidAsset.renderer.enabled = visible;

        if (visible && liquidAsset.renderer.material != null)
        {
            // The body shader clips everything above the liquid top.
            liquidAsset.renderer.material.SetFloat("_PositionMax", m_LiquidTopObject.transform.position.y);
        }
    }

    protected void SetLiquidTopVisible(bool visible)
    {
        m_LiquidTopAsset.renderer.enabled = visible;

        if (m_BackLiquidTopAsset != null)
        {
            m_BackLiquidTopAsset.renderer.enabled = visible;
        }
    }

    protected void PlaceBackTop()
    {
        if (m_BackLiquidTopAsset != null)
        {
            m_BackLiquidTopAsset.transform.localPosition = new Vector3(m_LiquidTopAssetContainer.transform.localPosition.x, m_LiquidTopAssetContainer.transform.localPosition.y, m_BackLiquidTopAsset.transform.localPosition.z);
            m_BackLiquidTopAsset.transform.eulerAngles = Vector3.zero;
        }
    }

    protected void ScaleBackTop()
    {
        if (m_BackLiquidTopAsset != null)
        {
            m_BackLiquidTopAsset.transform.localScale = m_LiquidTopAssetContainer.transform.localScale;
        }
    }

    protected static void ApplyTint(BudgeSprite asset, Color tint)
    {
        if (asset == null || asset.renderer == null || asset.renderer.material == null)
        {
            return;
        }

        Material material = asset.renderer.material;

        if (material.HasProperty("_BaseColor"))
        {
            material.SetColor("_HighlightColor", ColorExtensions.Lighten(tint, 0.2f));
            material.SetColor("_BaseColor", tint);
            material.SetColor("_OutlineColor", ColorExtensions.Darken(tint, 0.2f));
        }
        else if (material.HasProperty("_Color"))
        {
            Color color = tint;
            color.a = material.color.a;
            material.color = color;
        }
    }

    #endregion
}
