/*
 * Keeps the game's special orders in a lazily created singleton whose constructor loads them from
 * an XML resource. Each order element becomes one order with its unlock links and requests.
 * Callers then query the shared list for the first order matching a recipe or state, lock or
 * unlock orders by name, or read a sorted, read-only view. Code can add orders only when the file
 * produced none. The SpecialOrders getter sorts the shared list itself, so after it has been read
 * the Find methods search in sorted order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security;
using TelraTia.Extensions;

public class SpecialOrderManager
{
	private const string XML_PATH = "XML/Recipes/SpecialOrders";

	private const string ORDER_TAG = "order";

	private const string ORDER_NAME_ATTRIBUTE = "name";

	private const string ORDER_RECIPE_ATTRIBUTE = "recipe";

	private const string ORDER_FRIEND_ATTRIBUTE = "friend";

	private const string ORDER_LOCKED_ATTRIBUTE = "locked";

	private const string ORDER_REWARD_ATTRIBUTE = "reward";
	
	private const string UNLOCK_ORDER_TAG = "unlockOrder";

	private const string UNLOCK_ORDER_NAME_ATTRIBUTE = "name";
	
	private const string REQUEST_TAG = "request";
	
	private const string REQUEST_TYPE_ATTRIBUTE = "type";
	
	private const string REQUEST_VALUE_ATTRIBUTE = "value";

	private const string REQUEST_ICON_PATH_ATTRIBUTE = "iconPath";

	public static bool m_UseEncryptionSaving = true;

	protected bool m_OrdersLoadedFromFile;

	private static SpecialOrderManager m_Instance;

	private List<SpecialOrder> m_SpecialOrders = new List<SpecialOrder>();

	/// <summary>
	/// The manager is created on first access, which is also when the XML is loaded; every later
	/// call returns the same object.
	/// </summary>
	public static SpecialOrderManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new SpecialOrderManager();
			}
			return m_Instance;
		}
	}

	public IList<SpecialOrder> SpecialOrders
	{
		get
		{
			// Sorts the backing list in place with SpecialOrder's default comparer, then wraps it
			// so callers cannot change it through the returned view.
			m_SpecialOrders.Sort();
			return m_SpecialOrders.AsReadOnly();
		}
	}

	private SpecialOrderManager()
	{
		LoadSpecialOrders();
	}

	~SpecialOrderManager()
	{
		m_Instance = null;
		m_SpecialOrders.Clear();
		m_SpecialOrders = null;
	}

	public void Initialize()
	{
	}

	public SpecialOrder FindFirstAccomplishedSpecialOrder()
	{
		SpecialOrder result = null;
		foreach (SpecialOrder specialOrder in m_SpecialOrders)
		{
			// An order qualifies when it is unlocked, not yet completed and all its requests are
			// accomplished; if none does, null is returned.
			if (!specialOrder.IsLocked && !specialOrder.IsCompleted && specialOrder.IsAllRequestsAccomplished)
			{
				result = specialOrder;
				break;
			}
		}
		return result;
	}

	public SpecialOrder FindFirstIncompleteSpecialOrder()
	{
		SpecialOrder result = null;
		SpecialOrder newlyCompletedSpecialOrder = RecipeManager.Instance.NewlyCompletedSpecialOrder;
		// An order that RecipeManager reports as just completed takes priority, even though it is
		// completed, when it belongs to the loaded recipe. Otherwise the first unlocked,
		// incomplete order for that recipe is chosen.
		if (newlyCompletedSpecialOrder != null && newlyCompletedSpecialOrder.Recipe == RecipeManager.Instance.Recipe.RecipeName)
		{
			result = newlyCompletedSpecialOrder;
		}
		else
		{
			foreach (SpecialOrder specialOrder in m_SpecialOrders)
			{
				if (specialOrder != null && !specialOrder.IsLocked && !specialOrder.IsCompleted && specialOrder.Recipe == RecipeManager.Instance.Recipe.RecipeName)
				{
					result = specialOrder;
					break;
				}
			}
		}
		return result;
	}

	public SpecialOrder FindFirstIncompleteSpecialOrder(string recipe)
	{
		foreach (SpecialOrder specialOrder in m_SpecialOrders)
		{
			if (specialOrder != null && !specialOrder.IsLocked && !specialOrder.IsCompleted && specialOrder.Recipe == recipe)
			{
				return specialOrder;
			}
		}
		return null;
	}

	public bool CanUnlockSpecialOrders(IList<string> orderNames)
	{
		bool result = false;
		foreach (SpecialOrder specialOrder in m_SpecialOrders)
		{
			// Returns true as soon as one named order is still locked. Names that match no order,
			// or only unlocked orders, give false.
			if (orderNames.Contains(specialOrder.OrderName) && specialOrder.IsLocked)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public void UnlockSpecialOrders(IList<string> orderNames, bool unlock)
	{
		foreach (SpecialOrder specialOrder in m_SpecialOrders)
		{
			if (orderNames.Contains(specialOrder.OrderName))
			{
				// Passing unlock=false relocks the named orders. Every order sharing a listed name
				// is changed, not just the first.
				specialOrder.IsLocked = !unlock;
			}
		}
	}

	public void AddSpecialOrder(SpecialOrder specialOrder)
	{
		// Once the XML has produced at least one order, code additions are refused and only
		// logged.
		if (m_OrdersLoadedFromFile)
		{
			Debug.LogError("**** SpecialOrderManager, AddSpecialOrder: Special Orders can only be added via this method if XML empty.");
		}
		else
		{
			m_SpecialOrders.Add(specialOrder);
		}
	}

	public void RemoveSpecialOrder(SpecialOrder specialOrder)
	{
		foreach (SpecialOrder existingOrder in m_SpecialOrders)
		{
			// Matches by recipe, not by reference or name, so the first order with the same recipe
			// is removed. The break is needed because continuing the foreach after Remove would
			// throw, since the list has changed.
			if (existingOrder.Recipe.CompareTo(specialOrder.Recipe) == 0)
			{
				m_SpecialOrders.Remove(existingOrder);
				break;
			}
		}
	}

	private void LoadSpecialOrders()
	{
		// Resources.Load returns null for a missing path; the manager then starts empty and
		// AddSpecialOrder is allowed.
		TextAsset textAsset = Resources.Load(XML_PATH) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("**** SpecialOrderManager, LoadSpecialOrders: The path of the special order XML doesn't exist.");
			m_OrdersLoadedFromFile = false;
		}
		else
		{
			Mono.Xml.SecurityParser securityParser = new Mono.Xml.SecurityParser();
			securityParser.LoadXml(textAsset.text);
			SecurityElement root = securityParser.ToXml();
			ArrayList orderElements = root.GetElementsByTagName(ORDER_TAG);
			if (orderElements != null)
			{
				for (int i = 0; i < orderElements.Count; i++)
				{
					SecurityElement orderElement = orderElements[i] as SecurityElement;
					// Orders missing a name, recipe or friend attribute are skipped without a
					// message.
					if (orderElement.Attributes == null || !orderElement.Attributes.ContainsKey(ORDER_NAME_ATTRIBUTE) || !orderElement.Attributes.ContainsKey(ORDER_RECIPE_ATTRIBUTE) || !orderElement.Attributes.ContainsKey(ORDER_FRIEND_ATTRIBUTE))
					{
						continue;
					}
					string orderName = orderElement.Attribute(ORDER_NAME_ATTRIBUTE);
					string recipe = orderElement.Attribute(ORDER_RECIPE_ATTRIBUTE);
					string friend = orderElement.Attribute(ORDER_FRIEND_ATTRIBUTE);
					string reward = string.Empty;
					if (orderElement.Attributes.ContainsKey(ORDER_REWARD_ATTRIBUTE))
					{
						reward = orderElement.Attribute(ORDER_REWARD_ATTRIBUTE);
					}
					bool isLocked = false;
					if (orderElement.Attributes.ContainsKey(ORDER_LOCKED_ATTRIBUTE))
					{
						// A value that cannot be parsed leaves isLocked false, because TryParse
						// sets its output to false on failure.
						bool.TryParse(orderElement.Attribute(ORDER_LOCKED_ATTRIBUTE), out isLocked);
					}
					// An empty name also causes the order to be skipped.
					if (!string.IsNullOrEmpty(orderName))
					{
						List<string> unlockOrderNames = new List<string>();
						ArrayList unlockOrderElements = orderElement.GetElementsByTagName(UNLOCK_ORDER_TAG);
						if (unlockOrderElements != null)
						{
							foreach (SecurityElement unlockOrderElement in unlockOrderElements)
							{
								if (unlockOrderElement.Attributes != null && unlockOrderElement.Attributes.ContainsKey(UNLOCK_ORDER_NAME_ATTRIBUTE))
								{
									unlockOrderNames.Add(unlockOrderElement.Attribute(UNLOCK_ORDER_NAME_ATTRIBUTE));
								}
							}
						}
						// The loop index i is passed on, so it is the position among all order
						// elements, skipped ones included.
						SpecialOrder specialOrder = new SpecialOrder(orderName, recipe, friend, isLocked, unlockOrderNames, reward, i);
						m_SpecialOrders.Add(specialOrder);
						ArrayList requestElements = orderElement.GetElementsByTagName(REQUEST_TAG);
						if (requestElements != null)
						{
							foreach (SecurityElement requestElement in requestElements)
							{
								if (requestElement.Attributes != null && requestElement.Attributes.ContainsKey(REQUEST_TYPE_ATTRIBUTE) && requestElement.Attributes.ContainsKey(REQUEST_VALUE_ATTRIBUTE))
								{
									string requestType = requestElement.Attribute(REQUEST_TYPE_ATTRIBUTE);
									string requestValue = requestElement.Attribute(REQUEST_VALUE_ATTRIBUTE);
									// Attribute returns null when iconPath is absent, and the
									// check below then drops the request.
									string iconPath = requestElement.Attribute(REQUEST_ICON_PATH_ATTRIBUTE);
									if (!string.IsNullOrEmpty(requestValue) && !string.IsNullOrEmpty(requestType) && !string.IsNullOrEmpty(iconPath))
									{
										SpecialOrderRequest specialOrderRequest = new SpecialOrderRequest(requestType, requestValue, iconPath);
										// When AddRequest returns false, the order takes no more
										// requests; the extra request is dropped with a warning.
										if (!specialOrder.AddRequest(specialOrderRequest))
										{
											Debug.LogWarning("**** SpecialOrderManager, LoadSpecialOrders: Too many requests for special order " + orderName);
										}
									}
								}
							}
						}
					}
				}
			}
			// Counts only orders actually created, so a file whose orders were all skipped still
			// allows AddSpecialOrder.
			m_OrdersLoadedFromFile = m_SpecialOrders.Count > 0;
		}
	}
}
