/*
 * Holds scene references to a gift box's bow, box and two line sprites.
 */
using UnityEngine;

public class HKGiftBox : MonoBehaviour
{
	public BudgeSprite m_BowAnchor;

	public BudgeSprite m_BoxAnchor;

	public BudgeSprite m_Line1;

	public BudgeSprite m_Line2;
}
