using UnityEngine;

/// <summary>
/// Scene layout for an anchor step: where the anchor container slides in.
/// </summary>
public class AddToAnchorsSceneSetup : SceneSetup
{
    /// <summary>
    /// The m_anchor container anchor.
    /// </summary>
    public Transform m_AnchorContainerAnchor;
}
