/*
 * Lays out one special order panel. It shows the friend's localized title and sprite and the
 * completion star, then places one request container per shown request in equal-width columns
 * across the container collider, moving separators to the column boundaries.
 * UpdateItem(SpecialOrder) stores the order, and the parameterless UpdateItem, the pulsing methods
 * and ShowCompletionStar all read that stored order. When m_ShowRecipeIcon is false, the order's
 * first request is skipped and the layout uses one column fewer. With m_ShowOnlyCurrentChallenge
 * set, requests whose type differs from the current recipe step's type are hidden and not counted,
 * except those of type "Recipe".
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialOrderItem : ScrollDataItem{

	#region Constant
	public const string SPECIAL_ORDER_TEXT_PREFIX = "SPECIAL_ORDER_";
	public const float SPACE_BETWEEN_REQUESTS = 25f;
	private const string RECIPE = "Recipe";
	#endregion
	
	#region Public Fields
	public BudgeSprite m_FriendAsset;
	public List<SpecialOrderRequestItem> m_RequestContainers = new List<SpecialOrderRequestItem>();
	public List<GameObject> m_RequestSeparators = new List<GameObject>();
	public BoxCollider m_RequestContainerSize;
	public BoundedText m_OrderName;
	public GameObject m_Decorations;
	public GameObject m_Star;
	#endregion
	
	#region Protected Fields
	protected SpecialOrder m_SpecialOrder;
	protected bool m_ShowRecipeIcon;
	/// <summary>
	/// Number of containers placed during the current layout pass. CenterRequest uses it as the
	/// next column index, and UpdateItem resets it to zero before each pass.
	/// </summary>
	protected int m_ShowCount;
	protected Vector2 m_LastCellSize = Vector2.zero;

	[SerializeField]
	protected bool m_ShowOnlyCurrentChallenge;
	[SerializeField]
	protected float m_SpaceBetweenRequests = SPACE_BETWEEN_REQUESTS;
	#endregion
	
	#region Properties
	public int ShowCount { get{return m_ShowCount;} }
	#endregion
	
	#region Decorations behind special order panel
	public void DisplayDecorations(bool display)
	{
		if (m_Decorations != null) {
			m_Decorations.SetActive(display);
		}
	}
	#endregion

	
	#region Update Item
	/// <summary>
	/// Just a method to manually call item updates will only work if the item has been updated atleast once.
	/// </summary>
	public void UpdateItem(bool updateStar = true)
	{
		if (m_SpecialOrder != null) {
			UpdateItem(m_SpecialOrder, updateStar);
		}
	}
	
	/// <summary>
	/// Updates the item.
	/// </summary>
	/// <param name="specialOrder">Special order item.</param>
	public virtual void UpdateItem (SpecialOrder specialOrder, bool updateStar = true)
	{
		m_SpecialOrder = specialOrder;

		if(m_SpecialOrder != null)
		{
			if(m_OrderName != null)
				m_OrderName.UpdateText(LocalizationManager.Instance.GetLocalizedString(SPECIAL_ORDER_TEXT_PREFIX+m_SpecialOrder.Friend.ToUpper()));

			if(m_FriendAsset != null && !string.IsNullOrEmpty(specialOrder.Friend))
			{
				m_FriendAsset.SwitchSprite(specialOrder.Friend);
			}

			UpdateCompletionStar(specialOrder, updateStar);

			if (m_RequestContainers.Count > 0)
			{
				string type = "";
				// If there is no recipe manager or no current step, type stays empty, so
				// DisplayTotal counts every request and only containers whose request type is also
				// empty stay visible.
				if( !RecipeManager.IsInstanceNull && RecipeManager.Instance.GetCurrentRecipeStep() != null)
				{
					type = RecipeManager.Instance.GetCurrentRecipeStep().SpecialOrderType;
				}
				float columnSize = CalculateColumnSize(specialOrder, type);

				// The cell width is the column width minus the gap scaled by the world x scale.
				// Mathf.Abs keeps the height positive even when the collider's y size is negative.
				Vector2 cellSize = new Vector2(columnSize - (m_SpaceBetweenRequests * transform.lossyScale.x) , Mathf.Abs(m_RequestContainerSize.size.y));
				m_ShowCount = 0;
				for(int i=0; i< m_RequestContainers.Count ; i++)
				{
					// With the recipe icon hidden, container i shows request i+1. For example,
					// with three containers and three requests, containers 0 and 1 show requests 1
					// and 2, and container 2 goes to HandleUnusedContainer.
					int requestIndex = m_ShowRecipeIcon ? i : i+1;
					if(requestIndex < specialOrder.Requests.Count)
					{
						SpecialOrderRequest request = specialOrder.Requests[requestIndex];

						UpdateRequest(i, request, cellSize);
						CenterRequest(i, columnSize, !m_ShowOnlyCurrentChallenge || request.RequestType.CompareTo(type) == 0);
					}
					else
					{
						HandleUnusedContainer(specialOrder, i , columnSize, cellSize);
					}
				}
			}
		}
	}
	#endregion

	#region Pulsing
	/// <summary>
	/// Pulses the unaccomplished requests.
	/// </summary>
	public void PulseUnaccomplishedRequests() {
		foreach (SpecialOrderRequestItem requestItem in m_RequestContainers)
		{
			foreach (SpecialOrderRequest request in m_SpecialOrder.Requests) 
			{
				if(!string.IsNullOrEmpty(requestItem.RequestType) && 
				   !string.IsNullOrEmpty(requestItem.RequestValue)&& 
				   !string.IsNullOrEmpty(request.RequestType) && 
				   !string.IsNullOrEmpty(request.RequestValue)&&
				   requestItem.RequestType == request.RequestType &&
				   requestItem.RequestValue == request.RequestValue && 
				   !request.IsAccomplished)
				{
					requestItem.StartPulsing(2);
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the pulsing request.
	/// </summary>
	/// <param name="request">Request.</param>
	public void StartPulsingRequest(SpecialOrderRequest request)
	{
		foreach (SpecialOrderRequestItem requestItem in m_RequestContainers)
		{
			if(!string.IsNullOrEmpty(requestItem.RequestType) && 
			   !string.IsNullOrEmpty(requestItem.RequestValue) && 
			   requestItem.RequestType == request.RequestType &&
			   requestItem.RequestValue == request.RequestValue)
			{
				requestItem.StartPulsing(0);
				// Only the first container whose type and value match is pulsed for a given
				// request.
				break;
			}
		}
	}
	
	/// <summary>
	/// Stops the pulsing request.
	/// </summary>
	public void StopPulsingRequest()
	{
		foreach (SpecialOrderRequestItem requestItem in m_RequestContainers)
		{
			if (requestItem != null) {
				requestItem.StopPulsing();
			}
		}
	}
	#endregion

	#region Completion Star
	/// <summary>
	/// Shows or hides a green star that indicates that the order was fulfilled.
    /// </summary>
	public virtual void ShowCompletionStar ()
	{
		m_Star.SetActive(m_SpecialOrder.IsCompleted);
	}

	/// <summary>
	/// Updates the completion star.
	/// </summary>
	/// <param name="specialOrder">Special order.</param>
	public virtual void UpdateCompletionStar (SpecialOrder specialOrder, bool updateStar)
	{
		if (updateStar) {
			m_Star.SetActive(specialOrder.IsCompleted);
		} // if
	} // UpdateCompletionStar
	#endregion
	
	#region Virtual Methods
	protected virtual void UpdateRequest(int index, SpecialOrderRequest request, Vector2 cellSize , bool resize = true)
	{
		m_RequestContainers[index].UpdateRequest(request.RequestType, request.RequestValue, request.IconPath, request.IsAccomplished, cellSize, resize);
	}

	protected virtual float CalculateColumnSize(SpecialOrder specialOrder, string type = "")
	{
		// The divisor is the number of visible requests. For example, with a collider 300 wide and
		// three requests, columns are 100 wide when the icon is shown and 300 / 2 = 150 wide when
		// it is hidden.
		return m_RequestContainerSize.size.x / (m_ShowRecipeIcon ? DisplayTotal(specialOrder, type) : DisplayTotal(specialOrder, type) - 1);
	}

	protected void CenterRequest(int index, float columnSize, bool active)
	{
		m_RequestContainers[index].gameObject.SetActive(active);
		
		if (active) {
			Vector3 requestPos = m_RequestContainers[index].transform.position;
			// Containers are centred in their columns. With min.x at 0 and a column width of 100,
			// the first shown container lands at 50 and the second at 150, because the
			// post-increment advances m_ShowCount after each placement.
			requestPos.x = m_RequestContainerSize.bounds.min.x + (columnSize * m_ShowCount++) + columnSize / 2;
			m_RequestContainers[index].transform.position = requestPos;
		}
		
		// A separator moves only once at least two containers are shown and only while separators
		// remain. Its x comes from the container index, not the show count: for index 1 and a
		// column width of 100, separator 0 goes to min.x + 100.
		if(active && m_ShowCount > 1 && index-1 >= 0 && m_ShowCount-1 < m_RequestSeparators.Count)
		{
			Vector3 separatorPosition = m_RequestSeparators[index-1].transform.position;
			separatorPosition.x = m_RequestContainerSize.bounds.min.x + (columnSize * index);
			m_RequestSeparators[index-1].transform.position = separatorPosition;
		}
	}
	
	protected virtual int DisplayTotal(SpecialOrder specialOrder, string type)
	{
		int total = specialOrder.Requests.Count;
		if(m_ShowOnlyCurrentChallenge && specialOrder != null && !string.IsNullOrEmpty(type))
		{
			foreach(SpecialOrderRequest request in specialOrder.Requests)
			{
				// Requests of type "Recipe" are always counted. All other requests are counted
				// only when their type equals the current step's type.
				if(!request.RequestType.Equals(type) && !request.RequestType.Equals(RECIPE))
				{
					total--;
				}
			}
		}

		return total;
	}

	protected virtual void HandleUnusedContainer(SpecialOrder specialOrder, int containerIndex, float columnSize, Vector2 cellSize)
	{ 
			// An unused container is hidden, and because it is inactive it does not advance
			// m_ShowCount.
			CenterRequest(containerIndex, columnSize, false);
	}
	#endregion
}
