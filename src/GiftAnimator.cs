/*
 * Animator subclass holding inspector references to gift box sprite parts, grouped as closed and
 * open versions, plus an instantiation anchor.
 */
using UnityEngine;

public class GiftAnimator : HKAnimator 
{
    public GameObject m_InstantiateAnchor = null;

    [Header("Closed Box")]
    public LandanoSprite m_BowAnchor = null;
    public LandanoSprite m_BoxAnchor = null;
    public LandanoSprite m_Line1 = null;
    public LandanoSprite m_Line2 = null;


    [Header("Open Box")]
    public LandanoSprite m_BowAnchor2 = null;
    public LandanoSprite m_BoxAnchor2 = null;
    public LandanoSprite m_Line12 = null;
    public LandanoSprite m_Line22 = null;
}
