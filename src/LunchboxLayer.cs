/*
 * Base for lunchbox layers: stores the LunchboxManager passed to InitializeLayer so subclasses can
 * reach their owner.
 */
using UnityEngine;

public class LunchboxLayer : MonoBehaviour
{
    private LunchboxManager m_LunchboxManagerParent;

    public LunchboxManager LunchboxManagerParent
    {
        get { return m_LunchboxManagerParent; }
    }	

    public virtual void InitializeLayer(LunchboxManager currentLunchboxManager)
    {
        m_LunchboxManagerParent = currentLunchboxManager;
    }
}
