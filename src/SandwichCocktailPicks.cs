/*
 * Holds the four serialized cocktail pick parts (top, left, right, bottom) behind read-only
 * properties; Sandwich moves the left, right and bottom parts in z during slicing.
 */
using UnityEngine;

public class SandwichCocktailPicks : MonoBehaviour
{

	public GameObject CocktailPickTop
	{
		get { return m_CocktailPickTop; }
	}

	public GameObject CocktailPickLeft
	{
		get { return m_CocktailPickLeft; }
	}

	public GameObject CocktailPickRight
	{
		get { return m_CocktailPickRight; }
	}

	public GameObject CocktailPickBottom
	{
		get { return m_CocktailPickBottom; }
	}
	
	[SerializeField]
	private GameObject m_CocktailPickTop;	
	[SerializeField]
	private GameObject m_CocktailPickLeft;	
	[SerializeField]
	private GameObject m_CocktailPickRight;
	[SerializeField]
	private GameObject m_CocktailPickBottom;
}
