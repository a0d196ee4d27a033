/*
 * Scene configuration for add-ingredients steps: a bowl anchor, a flag for sliding the bowl in and
 * out, and a list of ingredient anchors set in the inspector and exposed read-only.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddIngredientsSceneSetup : SceneSetup
{
	//-------------------------------------------------------------------------
	public Transform					m_BowlAnchor;
	public bool							m_SlideBowlInOut					= true;
	/// <summary>
	/// Kept protected but serialized, so the anchors are assigned in the inspector and read
	/// elsewhere through IngredientAnchors.
	/// </summary>
	[SerializeField]
	protected List<Transform>			m_IngredientAnchors;
	//-------------------------------------------------------------------------
	#region Properties
	//-------------------------------------------------------------------------
	public List<Transform> IngredientAnchors
	{
		get
		{
			return m_IngredientAnchors;
		}
	}
	#endregion
	//-------------------------------------------------------------------------
}
