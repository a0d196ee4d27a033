/*
 * Exposes the dessert anchor set in the inspector as a read-only property.
 */
using UnityEngine;

public class SlicingSceneSetup : SceneSetup
{
	[SerializeField]
    private Transform m_DessertAnchor;
    public Transform DessertAnchor { get { return m_DessertAnchor; } }
}
