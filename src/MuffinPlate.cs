using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Field Test class for MUffin Recipe.
/// Displays side and top views of the plate
/// </summary>
public class MuffinPlate : Bowl
{
	/// <summary>
	/// These are the states that can be displayed
	/// on the bowl.
	/// </summary>
	private enum eState
	{
		EMPTY_PLATE = 0,
        CUP,
		OVEN
	}

	#region Private members
	/// <summary>
	/// The current state
	/// </summary>
	private eState m_CurrentState = eState.EMPTY_PLATE;

	//side view
	[SerializeField] private GameObject m_SideView;

    //top view
    [SerializeField] private GameObject m_TopView;

    [SerializeField] private List<BudgeSprite> m_SideViewCupsFront;
    [SerializeField] private List<BudgeSprite> m_SideViewCupsBack;
    private string m_MuffinCupPrefix;
    private const string BACK = "Back";
    private const string FRONT = "Front";
    #endregion

    #region public Methods
    public string MuffinCupPrefix
    {
        get { return m_MuffinCupPrefix; }
    }

    protected override void Awake()
    {
        base.Awake();
        Reset();
    }

	/// <summary>
	/// Reset this instance to a empty state.
	/// </summary>
	public override void Reset()
	{
        base.Reset();
		SetState(eState.EMPTY_PLATE);
	}

	/// <summary>
	/// Changes the state of the bowl.
	/// Note that sometimes the index is relative
	/// to certain state ex. :
	/// 
	/// Bowl's base state with two sub states.
	/// 
	/// eState = { EMPTY, HALF, FULL}
	/// 
	/// EMPTY on index 0:
	///     index 0 = EMPTY
	///     index 1 = HALF
	///     index 2 = FULL
	/// HALF on index 1:
	///     index 0 = HALF
	///     index 1 = FULL
	/// FULL on index 2:
	///     index 0 = FULL
	/// </summary>
	/// <param name="stateIndex">The new state.</param>
	public override void UpdateState(int stateIndex = 0)
	{

		// Rejects indexes above 2, the number of plate states minus one. Negative values are
		// passed on.
		if(stateIndex > Enum.GetNames(typeof(eState)).Length - 1)
		{

			Debug.LogWarning(String.Format("Invalid state index ({0}).", stateIndex), this.gameObject);
			return;

		}
		
		base.UpdateState(stateIndex);
		
		// Each update moves the plate one state forward: EMPTY_PLATE, then CUP, then OVEN. Once at
		// OVEN, further updates change nothing here.
		switch(m_CurrentState)
		{
			case eState.EMPTY_PLATE:
                SetState(eState.CUP);
				break;
			case eState.CUP:
				SetState(eState.OVEN);
				break;
		}
	}
    public void UpdateCups(string cupId)
    {
        // Sprite names are built as the cup id plus "Front" or "Back", so both variants must exist
        // for every cup id used.
        m_MuffinCupPrefix = cupId;
        foreach (BudgeSprite cup in m_SideViewCupsFront)
        {
            cup.SwitchSprite(cupId + FRONT);
        }

        foreach (BudgeSprite cup in m_SideViewCupsBack)
        {
            cup.SwitchSprite(cupId + BACK);
        }
    }

    /// <summary>
    /// Never cleared in Reset, so coloring is accepted only once per plate instance.
    /// </summary>
    private bool m_FoodColorAdded = false;

    public override void AddFoodColoring(string ingredientName, float quantity)
    {
        if (!m_FoodColorAdded)
        {
            m_FoodColorAdded = true;
            base.AddFoodColoring(ingredientName, quantity);
        }
    }
	#endregion

    #region Private Methods
	/// <summary>
	/// Sets the state and also controls the
	/// substates.
	/// </summary>
	/// <param name="state">The new state.</param>
	private void SetState(eState state)
	{

		m_CurrentState = state;

		switch(m_CurrentState)
		{
            case eState.EMPTY_PLATE:
                m_SideView.SetActive(false);
                m_TopView.SetActive(true);
                break;
			case eState.OVEN:
				m_SideView.SetActive(true);
                m_TopView.SetActive(false);
				break;
            case eState.CUP:
                // Moves the content controller to the next sub-container each time the plate
                // enters CUP.
                m_BowlContentController.SubContainerIndex = m_BowlContentController.SubContainerIndex + 1;
                break;
		}
	}
    #endregion
}
