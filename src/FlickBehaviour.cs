/*
 * Tests whether a touch is a quick stroke toward a set target: touch begin fixes the expected
 * direction, moves sum the elapsed time, and touch end reports SUCCESS or FAIL to the owning
 * TouchController through Notify.
 */
using UnityEngine;

public class FlickBehaviour : TouchBehaviour {

    protected const float MAX_FLICK_TIME = 1f;
    protected const float MAX_ANGLE_DIFFERENCE = 45f;

    protected float m_TimeLength;
    protected Vector2 m_TargetDirection;
    protected Vector2 m_TargetPosition;

    public FlickBehaviour( TouchController touchController ) : base( touchController ) {}

    public Vector3 TargetPosition { set { m_TargetPosition = new Vector2( value.x, value.y ); } }

    public override bool OnTouchBegan( TouchEvent evt ) {
        m_TimeLength = 0f;

        Vector3 worldPos = GetWorldPosition( evt.position );
        Vector2 startCurrentPosition = new Vector2( worldPos.x, worldPos.y );
        // The touch offset is added to the target and then subtracted again, so the direction is
        // always target minus collider centre, wherever the collider is touched: target (5,0),
        // centre (1,0) and touch (1.5,0.5) give offset (0.5,0.5), shifted target (5.5,0.5) and
        // direction (4,0).
        Vector3 touchOffset = startCurrentPosition - ( new Vector2(m_TouchController.collider.bounds.center.x, m_TouchController.collider.bounds.center.y) );
        Vector2 touchOffset2 = new Vector2( touchOffset.x, touchOffset.y );
        Vector2 targetPosition = m_TargetPosition + touchOffset2;
        m_TargetDirection = targetPosition - startCurrentPosition;

        return base.OnTouchBegan( evt );
    }

    public override void OnTouchMoved( TouchEvent evt ) {
        m_TimeLength += evt.deltaTime;

        base.OnTouchMoved( evt );
    }

    public override void OnTouchEnded( TouchEvent evt ) {
        // The base call must come first because it sets m_EndPosition, which IsFlickSucceded
        // reads.
        base.OnTouchEnded( evt );

        if ( IsFlickSucceded() == true ) {
            m_TouchController.Notify( TouchController.eTouchBehaviourSuccessEvent.SUCCESS );
        } else {
            m_TouchController.Notify( TouchController.eTouchBehaviourSuccessEvent.FAIL );
        }
    }

    protected virtual bool IsFlickSucceded() {
        // Both limits are inclusive, so a stroke of (3,3) against direction (4,0) is exactly 45
        // degrees and passes; only move events add to the time.
        if ( m_TimeLength <= MAX_FLICK_TIME ) {
            Vector2 startPosition = new Vector2( m_StartPosition.x, m_StartPosition.y );
            Vector2 endPosition = new Vector2( m_EndPosition.x, m_EndPosition.y );
            float angle = Vector2.Angle( ( endPosition - startPosition ), m_TargetDirection );
            if ( angle <= MAX_ANGLE_DIFFERENCE ) {
                return true;
            }
        }
        return false;
    }
}
