/*
 * UI button that holds the special order it is linked to.
 */
using UnityEngine;

public class SpecialOrderPlayButton : UIButton
{
	public SpecialOrder m_SpecialOrder;
}
