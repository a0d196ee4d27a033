/*
 * Scene anchors for dragging items from several start points to one target.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragToAnchorsSceneSetup : SceneSetup
{
	[SerializeField]
	private Transform m_ToAnchor;

	[SerializeField]
	private List<Transform> m_FromAnchors = new List<Transform>();

	public Transform ToAnchor => m_ToAnchor;

	public List<Transform> FromAnchors => m_FromAnchors;
}
