/*
 * Tracks whether the object is highlighted and shows or hides its renderer to match. An object
 * that is still unhighlighted when Awake runs is hidden and deactivated.
 */
using UnityEngine;

public class BakingHighlightComponent : MonoBehaviour 
{
#region Data
private bool m_IsHighlighted;
#endregion

#region Monobehaviour methods
protected virtual void Awake()
{
// Highlight may run before Awake sets the flag, and in that case the object stays active.
if (!m_IsHighlighted)
{
Unhighlight();
if (gameObject.activeInHierarchy)
{
gameObject.SetActive(false);
}
}
}
#endregion

#region Highlight methods
public virtual void Highlight()
{
m_IsHighlighted = true;

if (!gameObject.activeInHierarchy)
{
gameObject.SetActive(true);
}

if (renderer != null)
{
renderer.enabled = true;
}
}

public virtual void Unhighlight()
{
m_IsHighlighted = false;

if (renderer != null)
{
renderer.enabled = false;
}
}
#endregion
}
