/*
 * Holds the inspector-set transforms for a lunch box food transfer: a from anchor, a to anchor and
 * an array of CatmullRomToAnchors, all exposed read-only.
 */
using UnityEngine;
using System.Security;
public class LunchBoxFoodTransferSceneSetup : SceneSetup
{
    [SerializeField]
    private Transform m_ToAnchor;
    [SerializeField]
    private Transform m_FromAnchor;
    [SerializeField]
    private Transform[] m_CatmullRomToAnchors;
    public Transform ToAnchor
    {
        get
        {
            return this.m_ToAnchor;
        }
    }

    public Transform FromAnchor
    {
        get
        {
            return this.m_FromAnchor;
        }
    }

    public Transform[] CatmullRomToAnchors
    {
        get
        {
            return this.m_CatmullRomToAnchors;
        }
    }
}
