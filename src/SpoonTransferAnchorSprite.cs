/*
 * Keeps an anchor's sprite hidden from Start until a transfer begins there, then shows it by
 * activating its object and enabling its renderer.
 */
using UnityEngine;
public class SpoonTransferAnchorSprite : SpoonTransferAnchor
{
    public BudgeSprite m_Sprite;
    protected virtual void Start()
    {
        if (this.m_Sprite != null)
        {
            this.m_Sprite.renderer.enabled = false;
            this.m_Sprite.gameObject.SetActive(false);
        }
    }

    public override void OnTransferStarted()
    {
        base.OnTransferStarted();
        if (this.m_Sprite != null)
        {
            this.m_Sprite.gameObject.SetActive(true);
            this.m_Sprite.renderer.enabled = true;
        }
    }

    public override void OnTransferCompleted()
    {
        base.OnTransferCompleted();
    }
}
