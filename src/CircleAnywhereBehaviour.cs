/*
 * Recognizes a circle drawn anywhere on screen. The touch-down point is the pivot, and each long
 * enough move adds or removes the unsigned angle swept around that pivot, depending on whether the
 * path turns in the configured direction. Once the running total reaches the required degrees, the
 * gesture is latched as complete, and touch end notifies the controller of success or failure. The
 * start-direction and completion flags carry across moves and are cleared only in OnTouchEnded.
 */
using UnityEngine;

public class CircleAnywhereBehaviour : TouchBehaviour 
{
    public enum eRotationDirection
    {
        CLOCKWISE = 0,
        COUNTER_CLOCKWISE,
    }

    private const float REQUIRED_DEGREE_FOR_COMPLETION      = 100;
    /// <summary>
    /// Compared against a squared distance, so a move must cover at least 10 world units before it
    /// counts.
    /// </summary>
    private const float MOVEMENT_THRESHOLD                  = 100f;
    protected float   m_TimeLength;
    public    eRotationDirection m_RotationDirection        = eRotationDirection.CLOCKWISE;

    private bool      m_RotationComplete                    = false;
    private bool      m_StartDirectionObtained              = false;
    /// <summary>
    /// The current angle we have reached (starts at 0)
    /// </summary>
    private float     m_CurrentAngle                        = 0f;

    private Vector3   m_StartingCirclePosition              = Vector3.zero;
    private Vector3   m_PrimaryPosition                     = Vector3.zero;
    private Vector3   m_SecondaryPosition                   = Vector3.zero;
    /// <summary>
    /// Direction from the pivot at the last counted move; the next swept angle is measured from it.
    /// </summary>
    private Vector3   m_PreviousTouchDirection              = Vector3.zero;

    public CircleAnywhereBehaviour(TouchController touchController) :
        base(touchController)
    {
    }

    #region Event handler methods

    public override bool OnTouchBegan(TouchEvent evt)
    {
        m_TimeLength    = 0f;
        m_CurrentAngle  = 0f;

        m_StartingCirclePosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);

        return base.OnTouchBegan(evt);
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        m_TimeLength += evt.deltaTime;

        // The first move only fixes the starting direction; a move that lands exactly on the pivot
        // normalizes to zero and is retried on the next event.
        if (!m_StartDirectionObtained)
        {
            m_PreviousTouchDirection = (CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position) - m_StartingCirclePosition).normalized;
            if (m_PreviousTouchDirection != Vector3.zero)
            {
                m_StartDirectionObtained = true;
                m_PrimaryPosition = m_StartingCirclePosition;
                m_SecondaryPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
            }
        }
        else if (!m_RotationComplete)
        {
            Vector3 currentPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);

            if ((currentPosition - m_SecondaryPosition).sqrMagnitude >= MOVEMENT_THRESHOLD)
            {
                // Orientation of secondary, primary, current: with y pointing up, positive means
                // the path primary→secondary→current turns clockwise, negative counterclockwise,
                // and zero (collinear) changes nothing, so the next angle spans both moves.
                int clockDirection = RotatingDirection(m_SecondaryPosition, m_PrimaryPosition, currentPosition);
                m_PrimaryPosition  = m_SecondaryPosition;
                m_SecondaryPosition = currentPosition;

                Vector3 touchDirection = (currentPosition - m_StartingCirclePosition).normalized;

                if (m_RotationDirection == eRotationDirection.CLOCKWISE)
                {
                    if (clockDirection > 0)
                    {
                        // Vector3.Angle is unsigned (0 to 180), so the turn sense supplies the
                        // sign; e.g. previous direction (1,0,0) and current (0,-1,0) turning
                        // clockwise adds 90.
                        m_CurrentAngle += Vector3.Angle(m_PreviousTouchDirection, touchDirection);
                        m_PreviousTouchDirection = touchDirection;
                    }
                    else if (clockDirection < 0)
                    {
                        m_CurrentAngle -= Vector3.Angle(m_PreviousTouchDirection, touchDirection);
                        m_PreviousTouchDirection = touchDirection;
                        // Backtracking can cancel progress but never drives the total below zero.
                        if (m_CurrentAngle < 0)
                        {
                            m_CurrentAngle = 0;
                        }
                    }
                }
                else if (m_RotationDirection == eRotationDirection.COUNTER_CLOCKWISE)
                {
                    if (clockDirection < 0)
                    {
                        m_CurrentAngle += Vector3.Angle(m_PreviousTouchDirection, touchDirection);
                        m_PreviousTouchDirection = touchDirection;
                    }
                    else if (clockDirection > 0)
                    {
                        m_CurrentAngle -= Vector3.Angle(m_PreviousTouchDirection, touchDirection);
                        m_PreviousTouchDirection = touchDirection;
                        if (m_CurrentAngle < 0)
                        {
                            m_CurrentAngle = 0;
                        }
                    }
                }

                // Completion is latched; later moves skip all angle work until the touch ends.
                if (m_CurrentAngle >= REQUIRED_DEGREE_FOR_COMPLETION)
                {
                    m_RotationComplete = true;
                }
            }
        }
        base.OnTouchMoved(evt);
    }

    public override void OnTouchEnded(TouchEvent evt)
    {
        base.OnTouchEnded(evt);
        m_TimeLength += evt.deltaTime;

        if (m_RotationComplete)
        {
            m_TouchController.Notify(TouchController.eTouchBehaviourSuccessEvent.SUCCESS);
        }
        else
        {
            m_TouchController.Notify(TouchController.eTouchBehaviourSuccessEvent.FAIL);
        }

        // Cleared here so the next touch re-derives its start direction; m_CurrentAngle and
        // m_TimeLength are reset in OnTouchBegan instead.
        m_RotationComplete = false;
        m_StartDirectionObtained = false;
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Sign of the 2D cross product of (b - a) and (c - a); z is ignored.
    /// </summary>
    protected virtual int RotatingDirection(Vector3 a, Vector3 b, Vector3 c)
    {
        float k = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        if (k > 0)
        {
            return 1;
        }
        else if (k < 0)
        {
            return -1;
        }
        return 0;
    }
    #endregion
}
