using UnityEngine;

/// <summary>
/// Payoff state of the special order's result (REQUIREMENTSSUCCESS or REQUIREMENTSFAIL, the one
/// the reward validation names): it goes on at once to the state the scene names, the lunchbox
/// choice.
/// </summary>
public class PayoffRequirementsState : PayoffState
{
	[TypeSafeEnum(typeof(ePayoffStateId))]
	[SerializeField]
	private string m_NextStateId = null;

	public override void OnBegin()
	{
		base.OnBegin();
		StartEndPhase();
	}

	public override string GetNextStateId()
	{
		return m_NextStateId;
	}
}
