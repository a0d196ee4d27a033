/*
 * Thought-bubble view of a special order that places request containers on anchor sets chosen by
 * request count and runs a checkmark payoff. UpdateItem shows the containers only for orders with
 * more than one request, then moves them onto the matching anchor group. SetupPayoffSequence
 * collects the checkmark animations of accomplished requests, then sizes and places them.
 * GetNextCheckmark hands them out one at a time. IsRibbonReward and LoadCorrectFood query the
 * recipe's reward config and the managed special orders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpecialOrderToughtBubble : SpecialOrderItem
{
	protected const string MAIN_MENU = "MainMenu";

	protected const string SPRITE_DATA_PATH_PREFIX = "SpriteCollections/Tray/CustomizationIcons/";

	protected const string DRAWING_ITEM_TRAY_LOCATION = "Prefabs/GameScene/Reward/Drawing";

	[SerializeField]
	protected List<GameObject> m_ItemRewardAnchors = new List<GameObject>();

	private List<Animation> m_Animations = new List<Animation>();

	private int m_RevealCount;

	public int CheckmarkCount
	{
		get
		{
			return m_Animations.Count;
		}
	}

	public void SetupPayoffSequence()
	{
		foreach (LunchboxSpecialOrderRequestItem requestContainer in m_RequestContainers)
		{
			Animation checkmarkAnimation = requestContainer.CheckmarkAnimation;
			if (checkmarkAnimation != null && requestContainer.IsAccomplished)
			{
				m_Animations.Add(checkmarkAnimation);
			}
		}
		ResizeAndMoveCheckmarks();
	}

	public Animation GetNextCheckmark()
	{
		// Returns null once every collected checkmark has been handed out.
		return (m_RevealCount < m_Animations.Count) ? m_Animations[m_RevealCount++] : null;
	}

	public bool IsRibbonReward()
	{
		if (m_SpecialOrder != null && m_SpecialOrder.Recipe != null)
		{
			Hashtable recipeConfig = ConfigurationManager.Instance.GetObjectValue(m_SpecialOrder.Recipe) as Hashtable;
			bool hasNoReward = string.IsNullOrEmpty(m_SpecialOrder.RewardName);
			// A ribbon is a reward name present in the recipe config with an empty string value;
			// an order with no reward name also counts.
			bool isRibbon = !hasNoReward && recipeConfig != null && recipeConfig.ContainsKey(m_SpecialOrder.RewardName) && string.IsNullOrEmpty(recipeConfig[m_SpecialOrder.RewardName].ToString());
			return isRibbon || hasNoReward;
		}
		return false;
	}

	public void LoadCorrectFood(string food)
	{
		List<SpecialOrder> specialOrders = SpecialOrderManager.Instance.SpecialOrders.ToList();
		foreach (SpecialOrder item in specialOrders)
		{
			// Every order whose Recipe matches exactly is applied in turn, so with duplicates the
			// last one wins.
			if (item.Recipe.CompareTo(food) == 0)
			{
				UpdateItem(item, false);
			}
		}
	}

	public override void UpdateItem(SpecialOrder specialOrder, bool updateStar)
	{
		m_SpecialOrder = specialOrder;
		m_RequestSeparators.ForEach(delegate(GameObject seperator)
		{
			seperator.GetComponent<TextMesh>().text = "+";
		});
		// Single-request orders hide all containers and skip the base update.
		if (specialOrder.Requests.Count > 1)
		{
			SwapActiveObjects(true);
			base.UpdateItem(specialOrder, updateStar);
		}
		else
		{
			SwapActiveObjects(false);
		}
		// Anchor sets are indexed by request count minus one, so three requests use
		// m_ItemRewardAnchors[2]. The order therefore needs at least one request and a matching
		// anchor set.
		UpdateChallengePosition(specialOrder, m_ItemRewardAnchors[specialOrder.Requests.Count - 1]);
	}

	protected override void UpdateRequest(int index, SpecialOrderRequest request, Vector2 cellSize, bool resize)
	{
		// Ignores the caller's resize flag and always asks the base class to resize.
		base.UpdateRequest(index, request, cellSize, true);
	}

	private void UpdateChallengePosition(SpecialOrder specialOrder, GameObject anchors, bool active = true)
	{
		int containerIndex = 0;
		// Child anchors map to containers in order, so an anchor set must have no more children
		// than there are containers.
		foreach (Transform item in anchors.transform)
		{
			m_RequestContainers[containerIndex++].gameObject.transform.position = item.transform.position;
		}
	}

	private void SwapActiveObjects(bool active)
	{
		foreach (SpecialOrderRequestItem requestContainer in m_RequestContainers)
		{
			requestContainer.gameObject.SetActive(active);
		}
	}

	private void ResizeAndMoveCheckmarks()
	{
		foreach (Animation animation in m_Animations)
		{
			// All checkmarks get the same position and scale, moving right and down and shrinking
			// as m_ShowCount grows. For example, m_ShowCount 3 gives (-14, 17, -1) and a scale of
			// 0.4.
			animation.transform.localPosition = new Vector3(GetCheckmarkPositionX(), GetCheckmarkPositionY(), -1f);
			animation.transform.localScale = GetScaleOfCheckMark();
		}
	}

	private float GetCheckmarkPositionX()
	{
		return -20f + 3f * (m_ShowCount - 1f);
	}

	private float GetCheckmarkPositionY()
	{
		return 21f - 2f * (m_ShowCount - 1f);
	}

	private Vector3 GetScaleOfCheckMark()
	{
		float scale = 1f - 0.2f * m_ShowCount;
		return new Vector3(scale, scale, scale);
	}
}
