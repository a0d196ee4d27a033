using UnityEngine;
using System.Collections.Generic;

public class SlushLineMovementController : Subject
{
    /// <summary>
    /// All possible slush line events to notify those
    /// subscribing to the slush line movement controller
    /// </summary>
    public enum eSlushLineMovementEvent
    {
        STARTED,
        STOPPED,
    }

    /// <summary>
    /// In world units per second, since movement is scaled by Time.deltaTime.
    /// </summary>
    public const float LINE_SPEED = 150f;

    /// <summary>
    /// The line that is being drawn
    /// </summary>
    [SerializeField]
    protected SlushLineRenderer m_MovingLinePrefab;

    /// <summary>
    /// The material of the line
    /// </summary>
    [SerializeField]
    protected Material m_LineMaterial;

    /// <summary>
    /// The list of points in the line
    /// </summary>
    [SerializeField]
    protected List<Vector3> m_LinePoints;

    /// <summary>
    /// The list of line renderers in the line
    /// </summary>
    protected List<SlushLineRenderer> m_LineRenderers = new List<SlushLineRenderer>();

    /// <summary>
    /// The speed of the line
    /// </summary>
    protected float m_LineSpeed = LINE_SPEED;

    /// <summary>
    /// The color of the line
    /// </summary>
    protected Color m_LineColor;

    /// <summary>
    /// The front index that has been set
    /// </summary>
    protected int m_FrontLineIndex;

    /// <summary>
    /// The back index that has been set
    /// </summary>
    protected int m_BackLineIndex;

    /// <summary>
    /// If the line has released and is disappearing
    /// </summary>
    protected bool m_IsReleased = false;

    /// <summary>
    /// Set when the head has reached the last point.
    /// </summary>
    protected bool m_HasReached = false;

    /// <summary>
    /// If the movement of the line has started
    /// </summary>
    protected bool m_IsActive = false;

    /// <summary>
    /// Get the color of the line
    /// </summary>
    public Color Color
    {
        get
        {
            return m_LineColor;
        }
    }

    /// <summary>
    /// Get or set if the movement has been started
    /// </summary>
    public bool IsActive { get { return m_IsActive; } set { m_IsActive = value; } }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        // Update the new position of the line
        if (PauseManager.Instance.IsPaused)
            return;

        // The pause check comes first, so head and tail both freeze while paused.
        if (m_IsActive)
        {
            MoveLine();
        }
    }

    /// <summary>
    /// Sets up a line renderer for every segment of the line and the speed of its movement
    /// </summary>
    public virtual void Initialize(List<Vector3> linePositions, Color color, float lineWidth, float lineTime = 0f)
    {
        m_LineColor = color;
        // Copies the list, so later changes to the caller's list don't move this line.
        m_LinePoints = new List<Vector3>(linePositions);

        float masterDistance = 0f;

        // Instantiate a line renderer for every line segment
        for (int point = 1; point < m_LinePoints.Count; point++)
        {
            SlushLineRenderer movingLine = Instantiate(m_MovingLinePrefab) as SlushLineRenderer;
            movingLine.transform.parent = transform;
            movingLine.SharedMaterial = m_LineMaterial;
            movingLine.SetWidth(lineWidth, lineWidth);
            movingLine.SetVertexCount(2);
            movingLine.SetColors(m_LineColor, m_LineColor);
            movingLine.UseWorldSpace = true;
            // Every renderer starts collapsed on the first point, so nothing shows until the head
            // reaches its segment.
            movingLine.SetPosition(0, m_LinePoints[0]);
            movingLine.SetPosition(1, m_LinePoints[0]);

            m_LineRenderers.Add(movingLine);

            masterDistance += Vector3.Distance(m_LinePoints[point - 1], m_LinePoints[point]);
        }

        // If the line has a lifetime, figure out the speed of the movement
        if (lineTime > 0)
        {
            // The speed is chosen to finish in lineTime. A total length of 300 over 2 seconds
            // gives 150 units per second; otherwise LINE_SPEED stays.
            m_LineSpeed = (masterDistance / lineTime);
        }

        m_FrontLineIndex = 0;
        m_BackLineIndex = 0;
    }

    /// <summary>
    /// Change the color of the substrokes
    /// </summary>
    /// <param name="color"></param>
    public void ChangeColor(Color color)
    {
        m_LineColor = color;

        foreach (SlushLineRenderer line in m_LineRenderers)
        {
            line.SetColors(m_LineColor, m_LineColor);
        }
    }

    /// <summary>
    /// Starts stroke movement
    /// </summary>
    public void StartSlush()
    {
        m_IsActive = true;
    }

    /// <summary>
    /// Triggers the back movement, which destroys the gameobject when it reaches the end
    /// </summary>
    public void StopSlush()
    {
        m_IsReleased = true;
    }

    /// <summary>
    /// Updates the top and tail lines
    /// </summary>
    protected void MoveLine()
    {
        // Get the displacement of the line this frame
        float frontDisplacement = m_LineSpeed * Time.deltaTime;
        // Head and tail share one speed, so after release the drawn length holds steady until the
        // head reaches the end.
        float backDisplacement = m_LineSpeed * Time.deltaTime;

        if (!m_HasReached)
        {
            // Loops so that one frame's movement can cross several short segments. It stops when
            // the displacement is used up or the index passes the last renderer.
            do
            {
                if (m_FrontLineIndex + 1 < m_LinePoints.Count)
                {
                    SetDisplacement(ref m_FrontLineIndex, 0, ref frontDisplacement);
                }
                else
                {
                    // Fires once, when the head reaches the last point. m_HasReached stops any
                    // further head movement.
                    NotifyObservers(eSlushLineMovementEvent.STARTED);
                    m_HasReached = true;
                }
            } while (m_FrontLineIndex < m_LineRenderers.Count && frontDisplacement > 0);
        }

        if (m_IsReleased)
        {
            do
            {
                if (m_BackLineIndex + 1 < m_LinePoints.Count)
                {
                    SetDisplacement(ref m_BackLineIndex, 1, ref backDisplacement);
                }
                // Destroy the game object after reaching the end
                else
                {
                    // Destroy only takes effect at the end of the frame. Clearing m_IsReleased
                    // keeps STOPPED from firing more than once.
                    NotifyObservers(eSlushLineMovementEvent.STOPPED);
                    Destroy(gameObject);
                    m_IsReleased = false;
                }
            } while (m_BackLineIndex < m_LineRenderers.Count && backDisplacement > 0);
        }
    }

    protected void SetDisplacement(ref int lineRendererIndex, int pointIndex, ref float displacement)
    {
        // Set the direction in which the line will move
        Vector3 direction = m_LinePoints[lineRendererIndex + 1] - m_LinePoints[lineRendererIndex];
        Vector3 moveBy = displacement * direction.normalized;

        // Ratio of the distance from the start point and the current point and the distance between the start and end points
        float distanceRatio = Vector3.Distance(m_LineRenderers[lineRendererIndex].GetPosition(pointIndex), m_LinePoints[lineRendererIndex]);
        float distanceTotal = Vector3.Distance(m_LinePoints[lineRendererIndex + 1], m_LinePoints[lineRendererIndex]);

        float relativeRatio = (distanceRatio == 0) ? 0 : distanceRatio / distanceTotal;
        float relativeFrontRatio = displacement / distanceTotal;

        // If the line renderer has traveled past the point it's heading for
        if (relativeRatio + relativeFrontRatio > 1)
        {
            // Make sure the next line renderer's movement is off by the same amount
            displacement = (relativeRatio + relativeFrontRatio - 1) * distanceTotal;

            // Move the front of the line renderer to the point it's supposed to be heading for
            m_LineRenderers[lineRendererIndex].SetPosition(pointIndex, m_LinePoints[lineRendererIndex + 1]);
            // Switch to the next line renderer
            lineRendererIndex += 1;

            // Only the head prepares the next renderer. It collapses that renderer onto its own
            // start point so it grows from there; the tail always finds its renderer already
            // placed by the head.
            if (lineRendererIndex < m_LineRenderers.Count && pointIndex == 0)
            {
                // Set the starting points of the next line renderer to it's starting point, so it'll start growing from there
                m_LineRenderers[lineRendererIndex].SetPosition(0, m_LinePoints[lineRendererIndex]);
                m_LineRenderers[lineRendererIndex].SetPosition(1, m_LinePoints[lineRendererIndex]);
            }
        }
        // The front of the line renderer has not reached the end point yet
        else
        {
            m_LineRenderers[lineRendererIndex].SetPosition(pointIndex, m_LineRenderers[lineRendererIndex].GetPosition(pointIndex) + moveBy);
            displacement = 0f;
        }

    }
}
