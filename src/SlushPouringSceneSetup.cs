/*
 * Scene settings for slush pouring: a glass anchor and a bowl-slide flag.
 */
using UnityEngine;

public class SlushPouringSceneSetup : SceneSetup
{
	public Transform 	m_GlassAnchor;
	public bool 		m_SlideBowlInOut = true;
}
