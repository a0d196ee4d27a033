/*
 * Bowl and mixing-tool anchors, and whether the bowl moves into the scene.
 */
using UnityEngine;

public class MixingSceneSetup : SceneSetup
{
	public Transform m_BowlAnchor;

	public Transform m_MixToolStartAnchor;

	public Transform m_MixToolFadeAnchor;

	public bool m_MoveBowlIntoScene = true;
}
