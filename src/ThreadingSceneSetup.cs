/*
 * Exposes the inspector-set transform where the skewer is placed in the threading step.
 */
using UnityEngine;
using System.Security;
public class ThreadingSceneSetup : SceneSetup
{
    [SerializeField]
    private Transform m_SkewerAnchor;
    public Transform SkewerAnchor
    {
        get
        {
            return this.m_SkewerAnchor;
        }
    }
}
