/*
 * Shows the assigned background object while this component is enabled and hides it when disabled;
 * ExecuteInEditMode makes this happen in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SceneSetup : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_Background = null;

    protected virtual void OnDisable()
    {
        EnableBackground(false);
    }

    protected virtual void OnEnable()
    {
        EnableBackground(true);
    }

    protected virtual void EnableBackground(bool enabled)
    {
        // The background is optional, so a scene without one skips this.
        if (m_Background != null)
        {
            m_Background.SetActive(enabled);
        }
    }


}
