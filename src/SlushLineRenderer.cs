/*
 * Wraps a LineRenderer and keeps its own copy of the points, so GetPosition can read them back.
 * The width and color setters resend both ends to the renderer. Because of ExecuteInEditMode,
 * OnEnable also fetches the renderer in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (LineRenderer))]
[ExecuteInEditMode]
public class SlushLineRenderer : MonoBehaviour
{
	protected LineRenderer m_LineRenderer;
	/// <summary>
	/// Needs a slot for every index before SetPosition is called; SetVertexCount grows it.
	/// </summary>
	protected List<Vector3> m_Positions = new List<Vector3>();
	protected float m_StartWidth = 1f;
	protected float m_EndWidth = 1f;
	protected Color m_StartColor = Color.white;
	protected Color m_EndColor = Color.white;
	
	// PROPERTIES ///////////////////////////////////////////////////////////////

	public LineRenderer LineRenderer
	{
		get { return m_LineRenderer; }
	}
	public List<Vector3> Positions
	{
		get { return m_Positions; }
	}
	public Material SharedMaterial
	{
		get 
		{ 
			// Reaches the renderer through the property; this is null until OnEnable has run.
			return LineRenderer.sharedMaterial;
		}	
		set
		{ 
			LineRenderer.sharedMaterial = value;
		}	
	}
	public float StartWidth
	{
		get { return m_StartWidth; }
		set
		{
			m_StartWidth = value;
			// Each single-end setter resends both stored values.
			m_LineRenderer.SetWidth(m_StartWidth, m_EndWidth);
		}
	}
	public float EndWidth
	{
		get { return m_EndWidth; }
		set
		{
			m_EndWidth = value;
			m_LineRenderer.SetWidth(m_StartWidth, m_EndWidth);
		}
	}
	public Color StartColor
	{
		get { return m_StartColor; }
		set
		{
			m_StartColor = value;
			m_LineRenderer.SetColors(m_StartColor, m_EndColor);
		}
	}
	public Color EndColor
	{
		get { return m_EndColor; }
		set
		{
			m_EndColor = value;
			m_LineRenderer.SetColors(m_StartColor, m_EndColor);
		}
	}
	public bool UseWorldSpace
	{
		get { return m_LineRenderer.useWorldSpace; }
		set { m_LineRenderer.useWorldSpace = value; }
	}
	
// MONOBEHAVIOUR METHODS ////////////////////////////////////////////////////////

	protected void OnEnable()
	{
		m_LineRenderer = GetComponent<LineRenderer>();
		// Hides the LineRenderer in the Inspector, so it is set through this component instead.
		m_LineRenderer.hideFlags = HideFlags.HideInInspector;
	}

// OTHER METHODS ////////////////////////////////////////////////////////////////
	
	public void SetPosition(int index, Vector3 position)
	{
		// The renderer is updated first; the list indexer then throws if the index is not below
		// the number of stored points.
		m_LineRenderer.SetPosition(index, position);
		m_Positions[index] = position;
	}
	public Vector3 GetPosition(int index)
	{
		return m_Positions[index];
	}
	public void SetColors(Color start, Color end)
	{
		StartColor = start;
		EndColor = end;
	}
	public void SetWidth(float start, float end)
	{
		StartWidth = start;
		EndWidth = end;
	}
	public void SetVertexCount(int count)
	{
		// Growing repeats the last point, or zero if the list is empty. Example: [a, b] with count
		// 4 becomes [a, b, b, b]. Shrinking drops points from the end, and the renderer is then
		// refreshed.
		if (count > m_Positions.Count)
		{
			while (m_Positions.Count < count)
			{
				if(Positions.Count > 0)
				{
					Positions.Add(Positions[Positions.Count - 1]);
				}
				else
				{
					Positions.Add(Vector3.zero);
				}
			}
		}
		else if (m_Positions.Count > count)
		{
			if (count == 0)
			{
				Positions.Clear();
			}
			else
			{
				while (m_Positions.Count > count)
				{
					Positions.RemoveAt(Positions.Count - 1);
				}
			}
		}
		UpdateLineRendererPositions();
	}
	public void UpdateLineRendererPositions()
	{
		// Sends the full point list, so the renderer matches m_Positions.
		LineRenderer.SetVertexCount(Positions.Count);
		for (int i = 0; i < Positions.Count; i++)
		{
			LineRenderer.SetPosition(i, Positions[i]);
		}
	}
}
