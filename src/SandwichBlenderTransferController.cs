/*
 * After the base class advances the transfer state, the liquid assets are hidden once the transfer
 * is complete. Enabling the transfer also moves the hint animation under the current view and
 * starts it.
 */
using UnityEngine;

public class SandwichBlenderTransferController : BowlTransferController
{
	[SerializeField]
	private Transform m_LiquidAssets;
	
	protected override void UpdateToNextState( eBowlTransferState? nextState = null )
	{
		base.UpdateToNextState( nextState );
			
		if ( m_LiquidAssets != null && IsTransferCompleted )
		{
			m_LiquidAssets.gameObject.SetActive( false );
		}
	}

	public override void EnableBowlTransfer( bool enable )
	{
		base.EnableBowlTransfer( enable );
		
		if (enable && null != m_HintAnimation && null != FlowManager.Instance.CurrentView) 
		{
			m_HintAnimation.transform.parent = FlowManager.Instance.CurrentView.transform;
			m_HintAnimation.StartAnimation();
		}
	}
}
