/*
 * Scene points for where muffin cups start and where the muffin plate sits.
 */
using UnityEngine;

public class AddOneToManyAnchorsSceneSetup : SceneSetup 
{
	public Transform m_MuffinCupsStartLocation;
	public Transform m_MuffPlateLocation;
}
