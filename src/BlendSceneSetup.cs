/*
 * Adds two inspector-set values to the scene setup: an optional anchor for placing the blender
 * bowl, and the side the blender base comes in from.
 */
using UnityEngine;

public class BlendSceneSetup : SceneSetup
{
    [SerializeField]
    protected Transform m_BowlAnchor = null;
    [SerializeField]
    protected bool m_MoveBlenderBaseFromLeftSide = true;

    public Transform BowlAnchor{
		get { return m_BowlAnchor; }
	}
    public bool MoveBlenderBaseFromLeftSide{
		get { return m_MoveBlenderBaseFromLeftSide; }
	}
}
