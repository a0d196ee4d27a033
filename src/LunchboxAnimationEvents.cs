using UnityEngine;
using ChocolateChip;

/// <summary>
/// Called by animation events: the lunch box visuals are shown while it is closed and hidden while
/// it is open.
/// </summary>
public class LunchboxAnimationEvents : MonoBehaviour {
	
	public LunchboxManager m_LunchBoxManager;
    public SelneRen m_SelneRen;
    public GameObject m_LunchBoxGradient;
    public GameObject m_ItemToDeactivateWhenClosed;

    private void LunchboxClosing()
    {
        LunchboxAnimation(false);
    }

    private void LunchboxOpening()
    {
        LunchboxAnimation(true);
    }

    private void LunchboxAnimation(bool open)
    {
        // Layers animate with the HUD
        if (null != m_LunchBoxManager)
        {
            // SelneRen is toggled only when it has both a surface and a glitter texture;
            // otherwise the three manager layers are toggled.
            if (null != m_SelneRen && null != m_SelneRen.SurfaceTexture.material.GetTexture("_MainTex") && null != m_SelneRen.GlitterTexture.material.GetTexture("_MainTex"))   // SelneRen has both its surface and glitter textures, so it is toggled instead of the layers
            {
                m_SelneRen.gameObject.SetActive(!open);
            }
            else
            {
                m_LunchBoxManager.StickerLayer.gameObject.SetActive(!open);
                m_LunchBoxManager.DrawingLayer.gameObject.SetActive(!open);
                m_LunchBoxManager.BackgroundLayer.gameObject.SetActive(!open);
            }
        }
        else if (null != m_SelneRen)
        {
            m_SelneRen.gameObject.SetActive(!open);
        }

        if (null != m_LunchBoxGradient)
        {
           m_LunchBoxGradient.SetActive(!open); 
        }
        
        // Layers don't animate
        if (null != m_ItemToDeactivateWhenClosed)
        {
            // Set the opposite way from the other objects: active when open, inactive when closed.
            m_ItemToDeactivateWhenClosed.SetActive(open);
        }
    }
}
