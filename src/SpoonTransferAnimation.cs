/*
 * Spoon animation with a scoop clip. Starting a scoop plays the clip only while the spoon's asset
 * is inactive; otherwise the sequence ends at once. The scoop callback makes the asset visible
 * again and tells observers SCOOP, and the clip's end finishes the sequence.
 */
using UnityEngine;
public class SpoonTransferAnimation : SpoonAnimation
{
    public enum SpoonTransferAnimationEvents
    {
        SCOOP,
    }

    public string m_ScoopAnimationName = "IngredientTool_Scoop";
    public virtual void StartScoopAnimation()
    {
        // The asset being inactive in the hierarchy is the condition to scoop; an active asset, or
        // none at all, skips straight to the sequence end.
        if (m_Asset != null && !m_Asset.gameObject.activeInHierarchy)
        {
            PlayAnimationClip(m_ScoopAnimationName);
        }
        else
        {
            OnAnimationSequenceEnded();
        }
    }

    public virtual void OnScoopIngredients()
    {
        ResetAsset();
        NotifyObservers(SpoonTransferAnimationEvents.SCOOP);
    }

    public virtual void Initialize()
    {
    }

    protected override void OnAnimationClipEnd(string animationClipName)
    {
        base.OnAnimationClipEnd(animationClipName);
        if (animationClipName == m_ScoopAnimationName)
        {
            OnAnimationSequenceEnded();
        }
    }

    protected virtual void ResetAsset()
    {
        if (m_Asset != null)
        {
            this.m_Asset.gameObject.SetActive(true);
            this.m_Asset.localPosition = Vector3.zero;
            if (this.m_Asset.renderer != null)
            {
                this.m_Asset.renderer.enabled = true;
                // Alpha is forced to 1 on both the material and the BudgeSprite color, keeping
                // RGB, so a faded asset is fully opaque again.
                Color color = this.m_Asset.renderer.material.color;
                this.m_Asset.renderer.material.color = new Color(color.r, color.g, color.b, 1f);
                color = this.m_Asset.gameObject.GetComponent<BudgeSprite>().color;
                this.m_Asset.gameObject.GetComponent<BudgeSprite>().color = new Color(color.r, color.g, color.b, 1f);
            }
        }
    }
}
