/*
 * Scene setup that exposes an Inspector-assigned anchor where the save dessert view places the
 * saved item.
 */
using UnityEngine;

public class SaveDessertSceneSetup : SceneSetup {
	#region Fields

	[SerializeField] private Transform m_SavedSceneItemAnchor;

	#endregion

	#region C# Properties
	public Transform SavedSceneItemAnchor
	{
		get
		{
			return m_SavedSceneItemAnchor;
		}
	}
	#endregion
}
