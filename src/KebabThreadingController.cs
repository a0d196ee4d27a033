/*
 * Reports to the thread controller the widest smaller-collider X size among the list items whose
 * displayed object has a KebabThreadableObject. If no item has one, float.MinValue is passed on.
 */
using UnityEngine;

public class KebabThreadingController : ThreadingController
{
	public override void CalculateMaxThreadableObjectWidth(ScrollData scrollData)
	{
		float maxWidth = float.MinValue;
		
		foreach (ScrollDataItem item in scrollData.m_ComponentList)
		{
			KebabThreadableObject threadable = item.m_ToBeDisplayed.GetComponent<KebabThreadableObject>();
			
			if (threadable != null)
			{
				if (threadable.SmallerColliderSize.x > maxWidth)
				{
					maxWidth = threadable.SmallerColliderSize.x;
				}
			}
		}
		
		if (m_ThreadController != null)
		{
			m_ThreadController.SetMaxThreadableObjectWidth(maxWidth);
		}
	}
}
