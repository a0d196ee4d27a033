/*
 * Runs the base mixture update with the vortex container at unit scale, then puts back the scale
 * captured in Awake.
 */
using UnityEngine;

public class CustomScalableMixture : ScalableMixture
{
    public Transform m_VortexContainer;
    private Vector3 m_VortexScale;

    protected override void Awake()
    {
        base.Awake();
        if (m_VortexContainer != null)
        {
            m_VortexScale = m_VortexContainer.localScale;
        }
    }

    protected override void Update()
    {
        if (m_VortexContainer != null)
        {
            // The base update sees the container unscaled; the authored scale is restored right
            // after, so it never changes.
            m_VortexContainer.localScale = Vector3.one;
            base.Update();
            m_VortexContainer.localScale = m_VortexScale;
        }
        else
        {
            base.Update();
        }
    }
}
