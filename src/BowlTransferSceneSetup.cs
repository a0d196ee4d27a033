using UnityEngine;

/// <summary>
/// Anchors give the resting slot and scale for each bowl; either may be left unset and the view
/// then skips that bowl's placement.
/// </summary>
public class BowlTransferSceneSetup : SceneSetup
{
    //slots where the bowls in view are placed
    public Transform m_BowlFromAnchor;
    public Transform m_BowlToAnchor;
}
