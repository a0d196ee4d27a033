using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Order for one recipe with up to MaxRequests extra requests. Completed and locked flags are
/// persisted per order name.
/// </summary>
public class SpecialOrder : IComparable 
{
	#region Constants
	private const int MAX_NB_REQUESTS = 3;

	/// <summary>
	/// Save keys embed the order name, so two orders with the same name share saved state.
	/// </summary>
	private const string SAVE_MANAGER_IS_COMPLETED_KEY = "SPECIAL_ORDER_COMPLETED_{0}";
	private const string SAVE_MANAGER_IS_LOCKED_KEY = "SPECIAL_ORDER_LOCKED_{0}";

	private const string LOCALIZED_KEY_REQUEST_RECIPE = "SPECIAL_ORDER_REQUEST_RECIPE";
	#endregion

	#region Properties
	/// <summary>
	/// Max amount of requests to resolve.
	/// </summary>
	private static int m_MaxRequests = MAX_NB_REQUESTS;
	/// <summary>
	/// Static, so changing it affects every order. Lowering it does not remove requests that were
	/// already added.
	/// </summary>
	public static int MaxRequests 
	{
		get 
		{
			return m_MaxRequests;
		}
		set 
		{
			m_MaxRequests = value;	
		}
	} // MaxRequests

	/// <summary>
	/// Gets the name of the order.
	/// </summary>
	/// <value>The name of the order.</value>
	public string OrderName 
	{
		get 
		{
			return m_OrderName;
		}
	} // OrderName

	/// <summary>
	/// Gets the recipe name to be cooked.
	/// </summary>
	/// <value>The recipe.</value>
	public string Recipe 
	{
		get 
		{
			return m_RecipeName;
		}
	} // Recipe

	/// <summary>
	/// Gets the name of the friend.
	/// </summary>
	/// <value>The name of the friend.</value>
	public string Friend 
	{
		get 
		{
			return m_Friend;
		}
	}

	public string RewardName {
		get {
			return m_RewardName;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SpecialOrder"/> is completed.
	/// </summary>
	/// <value><c>true</c> if is completed; otherwise, <c>false</c>.</value>
	public bool IsCompleted 
	{
		get 
		{
			return m_IsCompleted;
		}
		set 
		{
			m_IsCompleted = value;
			// Every set writes the save and propagates to dependent orders, even when the value is
			// unchanged. Setting false passes false to UnlockSpecialOrders as well.
			SaveManager.Instance.Save(string.Format(SAVE_MANAGER_IS_COMPLETED_KEY, m_OrderName), m_IsCompleted);

			if (m_UnlockOrderNames != null && m_UnlockOrderNames.Count > 0) {
				SpecialOrderManager.Instance.UnlockSpecialOrders(m_UnlockOrderNames.AsReadOnly(), m_IsCompleted);
			}
		}
	} // IsCompleted

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SpecialOrder"/> is locked.
	/// </summary>
	/// <value><c>true</c> if is locked; otherwise, <c>false</c>.</value>
	public bool IsLocked 
	{
		get 
		{
			return m_IsLocked;
		}
		set 
		{
			m_IsLocked = value;
			SaveManager.Instance.Save(string.Format(SAVE_MANAGER_IS_LOCKED_KEY, m_OrderName), m_IsLocked);
		}
	} // IsLocked

	/// <summary>
	/// Gets the sort identifier.
	/// </summary>
	/// <value>The sort identifier.</value>
	public int SortId
	{
		get 
		{
			return m_SortId;
		}
	} // SortId
	
	/// <summary>
	/// Gets a value indicating whether this instance is all request were accomplished.
	/// </summary>
	/// <value><c>true</c> if this instance is all requests were accomplished; otherwise, <c>false</c>.</value>
	public bool IsAllRequestsAccomplished
	{
		get
		{
			
			// With no requests, this is true as soon as the current recipe matches.
			bool result = true;
			
			// it's the current recipe
			if (m_RecipeName == RecipeManager.Instance.Recipe.RecipeName) {
			
				// Go through each request
				foreach (SpecialOrderRequest request in m_Requests) {
					// Each request is refreshed before it is read, so the result reflects the
					// current state. The scan stops at the first request that is not met.
					request.UpdateRequestAccomplishment();
					if (!request.IsAccomplished) {
						result = false;
						break;
					}
				}
			}
			else {
				result = false;
			}
			
			return result;
		}
	} // IsRequestsAccomplished

	/// <summary>
	/// Gets the requests.
	/// </summary>
	public IList<SpecialOrderRequest> Requests
	{
		get 
		{
			return m_Requests.AsReadOnly();
		}
	}
	
	public bool IsRecipeRequestAccomplished {
		get {
			return RecipeManager.Instance.Recipe != null && m_RecipeName == RecipeManager.Instance.Recipe.RecipeName;
		}
	}

	public bool CanUnlockSpecialOrders {
		get {
			return SpecialOrderManager.Instance.CanUnlockSpecialOrders(m_UnlockOrderNames);
		}
	}

	#endregion
	
	#region Members
	
	/// <summary>
	/// The list of requests.
	/// </summary>
	private List<SpecialOrderRequest> m_Requests = new List<SpecialOrderRequest>();
	
	/// <summary>
	/// The recipe name.
	/// </summary>
	private string m_RecipeName = string.Empty;
		
	/// <summary>
	/// The name of the friend.
	/// </summary>
	private string m_Friend = string.Empty;
	
	/// <summary>
	/// The name of the order.
	/// </summary>
	private string m_OrderName = string.Empty;
	
	/// <summary>
	/// The sort order id.
	/// </summary>
	private int m_SortId;
	
	/// <summary>
	/// The special order names unlocked when this special order is completed.
	/// </summary>
	private List<string> m_UnlockOrderNames = new List<string>();

	/// <summary>
	/// The order state completed or not.
	/// </summary>
	private bool m_IsCompleted;

	/// <summary>
	/// The lock state.
	/// </summary>
	private bool m_IsLocked;

	/// <summary>
	/// The reward name
	/// </summary>
	private string m_RewardName;

	#endregion
	
	#region Methods
	
	public SpecialOrder(string orderName, string recipe, string friend,  bool isLocked, List<string> unlockOrderNames, string rewardName, int sortId)
	{
		m_SortId = sortId;
		m_OrderName = orderName;
		m_RecipeName = recipe;
		m_Friend = friend;
		m_UnlockOrderNames = unlockOrderNames;
		m_RewardName = rewardName;
		// Keys have to be registered as encrypted before the Load calls below, so they are read in
		// the same mode they are saved in.
		if (SpecialOrderManager.m_UseEncryptionSaving) {
			SaveManager.Instance.AddEncryptedKey(string.Format(SAVE_MANAGER_IS_COMPLETED_KEY, m_OrderName));
			SaveManager.Instance.AddEncryptedKey(string.Format(SAVE_MANAGER_IS_LOCKED_KEY, m_OrderName));
		}
		
		// Loading writes the fields directly rather than through the setters, which avoids
		// re-saving and unlocking other orders during construction.
		m_IsCompleted = SaveManager.Instance.Load(string.Format(SAVE_MANAGER_IS_COMPLETED_KEY, m_OrderName), false);
		// The isLocked argument is only the default; a saved value takes precedence over it.
		m_IsLocked = SaveManager.Instance.Load(string.Format(SAVE_MANAGER_IS_LOCKED_KEY, m_OrderName), isLocked);
	}

	/// <summary>
	/// Clears the owned lists on finalization.
	/// </summary>
	~SpecialOrder ()
	{	
		m_Requests.Clear();
		m_Requests = null;
		
		m_UnlockOrderNames.Clear();
		m_UnlockOrderNames = null;
	}

	public void ResetRequests()
	{
		foreach (SpecialOrderRequest request in m_Requests) {
			request.Reset();	
		}
	}
	
	/// <summary>
	/// Gets the content of the recipe text.
	/// </summary>
	/// <returns>The recipe text.</returns>
	public string GetRecipeText()
	{
		return string.Format(LocalizationManager.Instance.GetLocalizedString(LOCALIZED_KEY_REQUEST_RECIPE), LocalizationManager.Instance.GetLocalizedString(m_RecipeName));
	}
	
	/// <summary>
	/// Adds a request to the list if the request doesn't already exist.
	/// </summary>
	/// <param name="request">A new <see cref="SpecialOrderRequest"/> request to add to the current list.</param>
	/// <returns><c>true</c> if the request was added, otherwise <c>false</c> if it wasn't.</returns>
	public bool AddRequest(SpecialOrderRequest request)
	{
		bool result = false;
		
		// Duplicates are rejected by List.Contains, which uses the request's Equals, and the count
		// cap is checked against the current MaxRequests.
		if (m_Requests.Count < MaxRequests && !m_Requests.Contains(request))
		{
			m_Requests.Add(request);
			result = true;
		}
		
		return result;
	}
	
	public void UpdateRequestAccomplishment () 
	{
		foreach (SpecialOrderRequest request in m_Requests) {
			request.UpdateRequestAccomplishment();
		}
	}
	
	/// <summary>
	/// Finds if current request is accomplishable for the recipestep.
	/// </summary>
	/// <returns>The requests accomplishable.</returns>
	/// <param name="step">Step.</param>
	public List<SpecialOrderRequest> FindRequestsAccomplishable(RecipeStep step)
	{
		List<SpecialOrderRequest> availableRequests = new List<SpecialOrderRequest>();
		
		foreach (SpecialOrderRequest orderRequest in m_Requests)
		{
			if (orderRequest.IsRequestAccomplishable(step))
			{
				availableRequests.Add(orderRequest);
			}
		}
		
		return availableRequests;
	}
	
	public bool IsPastRequestsAccomplished(SpecialOrderRequest request)
	{
		// Checks the requests earlier in the list than this one. Earlier unmet requests of the
		// same type are ignored, so same-type requests do not block each other. A request not in
		// the list gives -1, the loop does not run, and the result is true.
		int positionIndex = m_Requests.IndexOf(request);
		for (int index = positionIndex-1; index >= 0; index--)
		{
			m_Requests[index].UpdateRequestAccomplishment();
			if (!m_Requests[index].IsAccomplished && m_Requests[index].RequestType != m_Requests[positionIndex].RequestType)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Checks if all past requests of the given <paramref name="requests"/> are accomplished.
	/// </summary>
	/// <returns><c>true</c>, if all past requests are accomplished, <c>false</c> otherwise.</returns>
	/// <param name="requests">Requests.</param>
	public bool IsPastRequestsAccomplished(List<SpecialOrderRequest> requests)
	{
		foreach (SpecialOrderRequest request in requests) {
			if (!IsPastRequestsAccomplished(request))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Verify if the request is in this SpecialOrder
	/// </summary>
	/// <returns><c>True</c> if the request is in this SpecialOrder</returns>
	/// <param name="request">Request.</param>
	public bool HasRequest(SpecialOrderRequest request)
	{
		return m_Requests.Contains(request);
	}
	#endregion
	
	#region IComparable implementation
	
	/// <summary>
	/// Compares to.
	/// </summary>
	/// <returns>1 if this order sorts after the other one, -1 if it sorts before, 0 otherwise.</returns>
	/// <param name="other">Other.</param>
	public int CompareTo (object other)
	{
		// Incomplete orders sort before completed ones, then by ascending SortId. A
		// non-SpecialOrder compares as equal.
		int result = 0;

		if (other is SpecialOrder) {
			SpecialOrder otherSpecialOrder = other as SpecialOrder;

			if (IsCompleted && !otherSpecialOrder.IsCompleted) {
				result = 1;
			}
			else if (!IsCompleted && otherSpecialOrder.IsCompleted) {
				result = -1;
			}
			else if (m_SortId > otherSpecialOrder.m_SortId) {
				result = 1;
			}
			else if (m_SortId < otherSpecialOrder.m_SortId) {
				result = -1;
			}
		}

		return result;
	}
	
	#endregion
	
	public void SortRequests()
	{
		// sort requests
		m_Requests = m_Requests.OrderBy(orderRequest => orderRequest.PositionIndex).ToList();
	}
} // SpecialOrder
