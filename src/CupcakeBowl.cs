using System;
using UnityEngine;

/// <summary>
/// Field Test class for CupCake Recipe.
/// </summary>
public class CupcakeBowl : Bowl
{
    /// <summary>
    /// These are the states that can be displayed
    /// on the bowl.
    /// </summary>
    private enum eState
    {
        EMPTY = 0,
        EGG_BEGONE
    }

    #region Private members

    /// <summary>
    /// The current state
    /// </summary>
    private eState m_CurrentState = eState.EMPTY;

    [SerializeField] private GameObject m_Ingredients;

    #endregion
    #region Unity lifecycle
    protected override void Awake()
    {
        base.Awake();

        Reset();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Reset this instance to a empty state.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        SetState(eState.EMPTY);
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
    public override void UpdateState(int stateIndex)
    {

        // Rejects indexes past the last state. Negative indexes are not checked here.
        if (stateIndex > Enum.GetNames(typeof(eState)).Length - 1)
        {

            Debug.LogWarning(String.Format("Invalid state index ({0}).", stateIndex), this.gameObject);
            return;

        }

        base.UpdateState(stateIndex);

        // The index is passed only to the base class. The bowl itself always moves EMPTY to
        // EGG_BEGONE on the first update and ignores later ones.
        switch (m_CurrentState)
        {

            case eState.EMPTY:
                SetState(eState.EGG_BEGONE);
                break;
        }
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Sets the state and also controls the
    /// substates.
    /// </summary>
    /// <param name="state">The new state.</param>
    private void SetState(eState state)
    {

        m_CurrentState = state;

        switch (m_CurrentState)
        {

            case eState.EMPTY:
                m_Ingredients.SetActive(true);
                break;

            case eState.EGG_BEGONE:
                // Hides the ingredient objects once the egg has been used.
                m_Ingredients.SetActive(false);
                break;
        }
    }
    #endregion
 
}
