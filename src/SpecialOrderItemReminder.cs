/*
 * Lays out a compact reminder of a special order after the base class fills it. Request containers
 * move to inspector anchors when more than two requests show and otherwise keep their x and y,
 * with z set to -0.05 either way; every checkmark is placed at one point and scaled from
 * m_ShowCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialOrderItemReminder : SpecialOrderItem
{
	[SerializeField] private List<Transform> m_Anchors = new List<Transform>();
	[SerializeField] private List<Transform> m_Checkmarks = new List<Transform>();
	
	public SpecialOrderItemReminder()
	{
	}
	
	public override void UpdateItem( SpecialOrder specialOrder, bool updateStar )
	{
		base.UpdateItem(specialOrder, updateStar);

		ResizeAndMoveItemAnchors();

		ResizeAndMoveCheckmarks();
	}

	private void ResizeAndMoveItemAnchors()
	{
		if (m_ShowCount > 2)
		{
			// m_Anchors needs an entry for every request container, matched by index.
			for(int i = 0; i < m_RequestContainers.Count; ++i )
			{
				m_RequestContainers[i].gameObject.transform.localPosition = new Vector3(m_Anchors[i].localPosition.x, m_Anchors[i].localPosition.y, -0.05f);
				m_RequestContainers[i].gameObject.transform.localScale = m_Anchors[i].localScale;
			}
		}
		else
		{
			for(int i = 0; i < m_RequestContainers.Count; ++i )
			{
				m_RequestContainers[i].gameObject.transform.localPosition = new Vector3(m_RequestContainers[i].gameObject.transform.localPosition.x, m_RequestContainers[i].gameObject.transform.localPosition.y, -0.05f);
			}
		}
	}

	private void ResizeAndMoveCheckmarks()
	{
		foreach(Transform checkmark in m_Checkmarks)
		{
			// Example: m_ShowCount 3 gives x -14, y 17 and scale 0.4; a count of 1 gives -20, 21
			// and 0.8.
			checkmark.localPosition = new Vector3( GetCheckmarkPositionX(), GetCheckmarkPositionY(), -1);
			checkmark.localScale = GetScaleOfCheckMark();
		}
	}

	private float GetCheckmarkPositionX()
	{
		return -20 + 3 * (m_ShowCount - 1);
	}

	private float GetCheckmarkPositionY()
	{
		return 21 - 2 * (m_ShowCount - 1);
	}
	
	private Vector3 GetScaleOfCheckMark()
	{
		// Scale drops 0.2 per shown request and reaches zero at five.
		float randomScale = 1 - 0.2f * m_ShowCount; 

		return new Vector3(randomScale, randomScale, randomScale);
	}
}
