using UnityEngine;

/// <summary>
/// Assemble scene setup.
/// </summary>
public class AssembleSceneSetup : SceneSetup 
{
    // Serialized data
    public Transform m_DessertAnchor;
}
