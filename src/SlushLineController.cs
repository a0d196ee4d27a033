/*
 * Owns at most one moving slush line at a time. StartLine instantiates the prefab, parents it
 * under m_MovingLineParent, and initialises it with the world positions of the points, color,
 * width and time. StopLine stops that line and forgets it. The line's STARTED and STOPPED events
 * are sent on as eLineEvent to this controller's own observers.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlushLineController : SubjectObserver
{
	public enum eLineEvent
	{
		STARTED,
		STOPPED
	}
	
	// CONSTANT VARIABLES ///////////////////////////////////////////////////////
	
	protected const float SLUSH_LINE_WIDTH = 30f;
	
	// MEMBER VARIABLES /////////////////////////////////////////////////////////
	
	protected SlushLineMovementController m_ActiveLine;
	protected Color m_SlushColor;
	
	// MEMBER VARIABLES - EXPOSED TO EDITOR /////////////////////////////////////
	
	[SerializeField] protected GameObject m_LinePrefab;
	[SerializeField] protected Transform m_MovingLineParent;
	[SerializeField] protected float m_LineTime;
	[SerializeField] protected List<Transform> m_LinePoints = new List<Transform>();
	[SerializeField] protected float m_LineWidth = SLUSH_LINE_WIDTH;
	
	// PROPERTIES ///////////////////////////////////////////////////////////////
	
	public Color SlushColor
	{
		get { return m_SlushColor; }
		set { m_SlushColor = value; }
	}

	// OTHER METHODS ////////////////////////////////////////////////////////////

	public virtual void StartLine()
	{
		// Does nothing while a line is active, so repeated starts don't stack lines.
		if(m_ActiveLine == null)
		{
			m_ActiveLine = (GameObject.Instantiate(m_LinePrefab) as GameObject).GetComponent<SlushLineMovementController>();
			m_ActiveLine.RegisterObserver(this);
			m_ActiveLine.transform.parent = m_MovingLineParent;
			m_ActiveLine.transform.localPosition = Vector3.zero;
			
			// Point positions are read in world space when the line starts.
			m_ActiveLine.Initialize(GetLinePositions(), m_SlushColor, m_LineWidth, m_LineTime);
			m_ActiveLine.StartSlush();
		}
	}
	
	public virtual void StopLine(bool restart = false)
	{
		if(m_ActiveLine != null)
		{
			m_ActiveLine.StopSlush();
			// The stopped line is not unregistered here, so its later events are still forwarded.
			m_ActiveLine = null;

			if(restart)
			{
				// A restart happens only when a line was active.
				StartLine();
			}
		}
	}

	public override void OnNotify(ISubject subject, System.Object args)
	{
		base.OnNotify(subject, args);
		
		if(subject is SlushLineMovementController && args is SlushLineMovementController.eSlushLineMovementEvent)
		{
			switch((SlushLineMovementController.eSlushLineMovementEvent)args)
			{
				case SlushLineMovementController.eSlushLineMovementEvent.STOPPED:
					NotifyObservers(eLineEvent.STOPPED);
					break;
				case SlushLineMovementController.eSlushLineMovementEvent.STARTED:
					NotifyObservers(eLineEvent.STARTED);
					break;
			}
		}
	}

	protected List<Vector3> GetLinePositions()
	{
		// Each call builds a new list in the order of m_LinePoints.
		List<Vector3> positions = new List<Vector3>();
		foreach (Transform t in m_LinePoints) 
		{
			positions.Add(t.position);
		}
		return positions;
	}
}
