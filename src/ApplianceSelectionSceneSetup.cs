using UnityEngine;

/// <summary>
/// Scene layout marking where the appliance is shown.
/// </summary>
public class ApplianceSelectionSceneSetup : SceneSetup
{
    /// <summary>
    /// The m_appliance anchor.
    /// </summary>
    [SerializeField]
    protected Transform m_ApplianceAnchor;

    /// <summary>
    /// Gets the appliance anchor.
    /// </summary>
    /// <value>The appliance anchor.</value>
    public Transform ApplianceAnchor
    {
        get { return m_ApplianceAnchor; }
    }
}
