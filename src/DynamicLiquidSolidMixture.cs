/*
 * Draws a solid layer in a bowl on top of the base liquid mixture. Each tint update passes the
 * highest solid ratio seen so far to SetSolidRatio. That call first moves a solid-top marker along
 * the bowl's reference path. It then passes the marker's height to the solid materials and uses it
 * to place and scale the solid-top sprite across the bowl. The stored ratio, the edge distance and
 * the top-sprite width measured in Awake carry over between calls.
 */
using UnityEngine;
using TelraTia.Math;

public class DynamicLiquidSolidMixture : DynamicLiquidMixture
{
    #region Constants
    protected const float SOLID_FILL_TRESHOLD = 0.05f; //Amount of ingredient at where it solid starts to visually fill
    protected const float SOLID_FULL_BOWL_RATIO = .45f; //Amount of solid at becomes 1:1 with the bowl shape

    #endregion

    #region Serialized data
    [SerializeField]
    protected GameObject m_SolidTopObject;

    [SerializeField]
    protected BudgeSprite m_SolidAsset;

    [SerializeField]
    protected GameObject m_SolidTopAssetContainer;
    [SerializeField]
    protected BudgeSprite m_SolidTopAsset;

    [SerializeField]
    protected BudgeSprite m_BackSolidAsset;
    [SerializeField]
    protected BudgeSprite m_BackSolidTopAsset;

    /// <summary>
    /// Solid ratios at or below this value count as empty: the solid sprites are hidden and the
    /// marker stays at the end of the reference path.
    /// </summary>
    [SerializeField]
    protected float m_FillSolidTreshold = SOLID_FILL_TRESHOLD;
    /// <summary>
    /// Fraction of the reference path the marker reaches at ratio 1 before tilt is added, so 0.45
    /// puts it 45% along the path.
    /// </summary>
    [SerializeField]
    protected float m_SolidFullRatio = SOLID_FULL_BOWL_RATIO;


    #endregion
    /// <summary>
    /// Highest solid ratio received so far; UpdateContentAverageTint only ever raises it, so the
    /// solid never drains.
    /// </summary>
    protected float m_SolidRatio;
    /// <summary>
    /// Top-sprite half-width times container X scale, taken in Awake; it is the divisor for the
    /// below-threshold scale in UpdateSolidTopAsset.
    /// </summary>
    protected float m_InitialSolidTopExtentsX = 1f;

    #region Unity methods
    protected override void Awake ()
	{
        base.Awake();

        if (m_SolidTopAsset != null)
        {
            m_InitialSolidTopExtentsX = m_SolidTopAsset.renderer.bounds.extents.x * m_SolidTopAssetContainer.transform.localScale.x;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_SolidTopObject = null;

        m_SolidAsset = null;

        m_SolidTopAssetContainer = null;
        m_SolidTopAsset = null;
        m_BackSolidAsset = null;
        m_BackSolidTopAsset = null;
    }

    #endregion

    #region Update methods

    public override void UpdateContentAverageTint (float liquidRatio, float solidRatio, Color averageTint)
    {
        base.UpdateContentAverageTint (liquidRatio, solidRatio, averageTint);

        // A smaller incoming ratio is ignored and the stored maximum is reapplied.
        if(solidRatio > m_SolidRatio)
        {
            m_SolidRatio = solidRatio;
        }

        SetSolidRatio(m_SolidRatio);
    }

    protected void SetSolidRatio(float ratio)
    {
        // The top must move first because UpdateSolid reads the marker's new height.
        UpdateSolidTop(ratio);
        UpdateSolid(ratio);
    }

    protected virtual void UpdateSolid(float ratio)
    {
        if(ratio <= m_FillSolidTreshold)
        {
            if (m_SolidAsset != null)
            {
                m_SolidAsset.renderer.enabled = false;
            }
            if (m_BackSolidAsset != null)
            {
                m_BackSolidAsset.renderer.enabled = false;
            }
        }
        else
        {
            if (m_SolidAsset != null)
            {
                m_SolidAsset.renderer.enabled = true;
                // The marker's world height is handed to the material as _PositionMax.
                m_SolidAsset.renderer.material.SetFloat("_PositionMax", m_SolidTopObject.transform.position.y);
            }
            if (m_BackSolidAsset != null)
            {
                m_BackSolidAsset.renderer.enabled = true;
                m_BackSolidAsset.renderer.material.SetFloat("_PositionMax", m_SolidTopObject.transform.position.y);
            }
        }
    }

    protected virtual void UpdateSolidTop(float ratio)
    {
        if(ratio <= m_FillSolidTreshold)
        {
            // Below the threshold the marker sits on the end point of the last reference segment.
            m_SolidTopObject.transform.position = new Vector3(m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1].P2.x, m_UpdatedSegmentsRef[m_UpdatedSegmentsRef.Count - 1].P2.y, m_SolidTopObject.transform.position.z);
        }
        else
        {
            //Move solid top in acordance to ratio
            float refRotation = m_RotationComponent.localEulerAngles.z;
            // Converts tilt degrees into path distance, so a tilt of (90 - m_BowlSideAngle)
            // degrees adds one full path length.
            float rotationRatio = m_RefPathDistance / (90f - m_BowlSideAngle);
            
            // Rescales the threshold-to-1 range onto 0 to m_SolidFullRatio; with threshold 0.05,
            // full ratio 0.45 and ratio 0.525 this gives 0.5 * 0.45 = 0.225.
            float remappedRatio = (ratio - m_FillSolidTreshold) / (1f - m_FillSolidTreshold) * m_SolidFullRatio;
            
            float targetDistance = m_RefPathDistance * remappedRatio + refRotation * rotationRatio;
            
            // Dividing back gives remappedRatio plus tilt / (90 - m_BowlSideAngle); an upright
            // bowl at 0.225 stays at 0.225 of the path.
            Vector2 targetPosition = GetPositionAtRatio(targetDistance / m_RefPathDistance);
            
            m_SolidTopObject.transform.position = new Vector3(targetPosition.x, targetPosition.y, m_SolidTopObject.transform.position.z);
        }
        
        UpdateSolidTopAsset(ratio);
    }

    protected virtual void UpdateSolidTopAsset(float ratio)
    {
        float refRotation = m_RotationComponent.localEulerAngles.z;

        // Looks for the facing-side segment that crosses the marker's height; null means no wall
        // there, handled in the else branch below.
        Line segment = FindSegment(m_UpdatedSegmentsFacingPath, m_SolidTopObject.transform.position.y);
        
        if (segment != null)
        {
            float secondEdgeX = segment.GetX(m_SolidTopObject.transform.position.y);

            //Modify scale
            Vector3 initialScale = m_SolidTopAssetContainer.transform.localScale;

            Vector3 extents = m_SolidTopAsset.renderer.bounds.extents;
            //Position between the first and second edge
            Vector3 jonctionPosition = new Vector3(secondEdgeX, m_SolidTopObject.transform.position.y, m_SolidTopAssetContainer.transform.position.z);

            // Puts the container halfway between the marker and the opposite wall at the same
            // height.
            m_SolidTopAssetContainer.transform.position = Vector3.Lerp(new Vector3(m_SolidTopObject.transform.position.x, m_SolidTopObject.transform.position.y, m_SolidTopAssetContainer.transform.position.z), jonctionPosition, 0.5f);

            if (m_BackSolidTopAsset != null)
            {
                m_BackSolidTopAsset.transform.localPosition = new Vector3(m_SolidTopAssetContainer.transform.localPosition.x, m_SolidTopAssetContainer.transform.localPosition.y, m_BackSolidTopAsset.transform.localPosition.z);
            }
            
            // Zeroing world rotation keeps the top sprite level however the bowl is rotated.
            m_SolidTopAssetContainer.transform.eulerAngles = Vector3.zero;
            if (m_BackSolidTopAsset != null)
            {
                m_BackSolidTopAsset.transform.eulerAngles = Vector3.zero;
            }
            
            //Distance between the center of the object and the second remaining surface edge
            m_DistanceBetweenEdges = Vector2.Distance(new Vector2(m_SolidTopObject.transform.position.x, m_SolidTopObject.transform.position.y), new Vector2(m_SolidTopAssetContainer.transform.position.x, m_SolidTopAssetContainer.transform.position.y));

            // Flattens the top as the bowl tilts: 1 when upright, LIQUID_TOP_Y_SCALE_MIN once the
            // tilt reaches (90 - m_BowlSideAngle).
            float refScaleY = Mathf.Lerp(LIQUID_TOP_Y_SCALE_MIN, 1f, 1f - Mathf.Clamp01(refRotation / (90f - m_BowlSideAngle)));
            
            // A ratio exactly equal to the threshold takes this branch.
            if(ratio >= m_FillSolidTreshold)
            {
                if (extents.x > 0f)
                {
                    // The world extents match the current scale, so scaling by distance / extents
                    // makes the half-width equal the gap; distance 2, scale 1 and extents 0.5 give
                    // 4.
                    float scaleX = m_DistanceBetweenEdges * initialScale.x / extents.x;
                    
                    m_SolidTopAssetContainer.transform.localScale = new Vector3(scaleX, scaleX * refScaleY, m_SolidTopAssetContainer.transform.localScale.z);

                    if (m_BackSolidTopAsset != null)
                    {
                        m_BackSolidTopAsset.transform.localScale = m_SolidTopAssetContainer.transform.localScale;
                    }
                }
            }
            else
            {
                float scaleX = 1f;
                // If the width taken in Awake was zero, the sprite is shrunk to near nothing and
                // remeasured for the next call.
                if (m_InitialSolidTopExtentsX == 0f)
                {
                    scaleX = float.Epsilon;
                    m_InitialSolidTopExtentsX = m_SolidTopAsset.renderer.bounds.extents.x * m_SolidTopAssetContainer.transform.localScale.x;
                }
                else
                {
                    // Grows with the ratio below the threshold; ratio 0.025 with threshold 0.05
                    // gives half of the gap over the initial width.
                    scaleX = (ratio / m_FillSolidTreshold) * m_DistanceBetweenEdges / m_InitialSolidTopExtentsX;
                }

                m_SolidTopAssetContainer.transform.localScale = new Vector3(scaleX, scaleX * refScaleY, m_SolidTopAssetContainer.transform.localScale.z);

                if (m_BackSolidTopAsset != null)
                {
                    m_BackSolidTopAsset.transform.localScale = m_SolidTopAssetContainer.transform.localScale;
                }
                
            }
            
        }
        else
        {
            // No facing segment at this height; measures how far the tilt has gone past the bowl's
            // side angle, and a zero or negative offset leaves the sprite untouched.
            float offsetRotation = refRotation - (90f - m_BowlSideAngle);
            
            if (offsetRotation > 0f)
            {
                // Once the tilt exceeds the side angle by m_ExceedingDegreesToComplete or more,
                // the solid top is hidden.
                if (offsetRotation >= m_ExceedingDegreesToComplete)
                {
                    m_SolidTopAsset.renderer.enabled = false;
                    if (m_BackSolidTopAsset != null)
                    {
                        m_BackSolidTopAsset.renderer.enabled = false;
                    }
                }
                else
                {
                    m_SolidTopAsset.renderer.enabled = true;
                    if (m_BackSolidTopAsset != null)
                    {
                        m_BackSolidTopAsset.renderer.enabled = true;
                    }

                    //Change scale
                    Vector3 initialScale = m_SolidTopAssetContainer.transform.localScale;
                    Vector3 extents = m_SolidTopAsset.renderer.bounds.extents;
                    
                    //Position between the first and second edge
                    Vector2 jonctionPointPosition = Vector2.Lerp(m_UpdatedSegmentsRef[0].P1, m_UpdatedSegmentsFacingPath[m_UpdatedSegmentsFacingPath.Count - 1].P2, 1f - (offsetRotation / m_ExceedingDegreesToComplete));
                    
                    m_SolidTopAssetContainer.transform.position = Vector3.Lerp(new Vector3(m_SolidTopObject.transform.position.x, m_SolidTopObject.transform.position.y, m_SolidTopAssetContainer.transform.position.z), new Vector3(jonctionPointPosition.x, jonctionPointPosition.y, m_SolidTopAssetContainer.transform.position.z), 0.5f);
                    
                    if (m_BackSolidTopAsset != null)
                    {
                        m_BackSolidTopAsset.transform.localPosition = new Vector3(m_SolidTopAssetContainer.transform.localPosition.x, m_SolidTopAssetContainer.transform.localPosition.y, m_BackSolidTopAsset.transform.localPosition.z);
                    }
                    
                    //Distance between the center of the object and the second remaining surface edge
                    float distanceBetweenEdges = Vector2.Distance(new Vector2(m_SolidTopObject.transform.position.x, m_SolidTopObject.transform.position.y), new Vector2(m_SolidTopAssetContainer.transform.position.x, m_SolidTopAssetContainer.transform.position.y));

                    if (extents.x > 0f)
                    {
                        float scaleX = distanceBetweenEdges * initialScale.x / extents.x;

                        // Only X is rescaled here; Y keeps its last value and
                        // m_DistanceBetweenEdges is not updated.
                        m_SolidTopAssetContainer.transform.localScale = new Vector3(scaleX, m_SolidTopAssetContainer.transform.localScale.y, m_SolidTopAssetContainer.transform.localScale.z);

                        if (m_BackSolidTopAsset != null)
                        {
                            m_BackSolidTopAsset.transform.localScale = m_SolidTopAssetContainer.transform.localScale;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
