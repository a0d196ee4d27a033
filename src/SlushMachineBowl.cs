/*
 * A bowl that stands for a list of sub-bowls and cycles through them. The ingredient anchor
 * follows the selected sub-bowl.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlushMachineBowl : Bowl
{
	[SerializeField] protected List<Bowl> m_SlushBowls;
	protected int m_SlushBowlIndex;
	
// PROPERTIES ///////////////////////////////////////////////////////////////////

	public Bowl SlushBowl
	{
		get { return m_SlushBowls[m_SlushBowlIndex]; }
	}
	public Vector3 ContainerOffset
	{
		// Offset from the selected sub-bowl to this bowl.
		get { return transform.position - this.SlushBowl.transform.position; }
	}

// MONOBEHAVIOUR METHODS ////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();
		
		// Takes the anchor from the first sub-bowl, because the index starts at 0.
		m_AddIngredientAnchor = this.SlushBowl.m_AddIngredientAnchor;
	}

// OTHER METHODS ////////////////////////////////////////////////////////////////

	public void IncrementBowlIndex()
	{
		// Wraps to the start; with 3 sub-bowls, index 2 becomes 0. An empty list throws on the
		// modulo.
		m_SlushBowlIndex = (m_SlushBowlIndex + 1) % m_SlushBowls.Count;
		m_AddIngredientAnchor = this.SlushBowl.m_AddIngredientAnchor;
	}

// BASE CLASS METHODS ///////////////////////////////////////////////////////////
	
	public override bool IsReadyToExit()
	{
		// Always allows exit.
		return true;
	}
}
