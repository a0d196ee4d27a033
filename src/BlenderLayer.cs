using UnityEngine;

/// <summary>
/// An ingredient layer stacked in the blender jug by BlenderLayerController. Layers flagged
/// m_DissapearOnBlending fade out when blending starts; a layer that overflows the jug has its
/// content removed.
/// </summary>
public class BlenderLayer : IngredientLayer
{
    public bool m_DissapearOnBlending = true;

    /// <summary>
    /// How far the layer has been blended, from 0 (as dropped) to 1; the blender sets it back to 0
    /// when the blend is reset.
    /// </summary>
    public new float MixedRatio
    {
        get { return m_MixedRatio; }
        set { m_MixedRatio = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// The layer did not fit in the jug: nothing of it is shown.
    /// </summary>
    public virtual void RemoveContent()
    {
        m_IsRevealing = false;
        HideSprites();
    }
}
