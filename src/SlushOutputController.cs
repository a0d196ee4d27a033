/*
 * Acts as the last line of the slush machine: it merges the colours of its input lines, pours
 * particles into the bowl and tracks how full the bowl is. Fill is kept as two ratios. TryFill,
 * driven by the machine while inputs are active, adds to a reserved future ratio, and Fill moves
 * the same per-frame amount from future to current and passes the current ratio to the bowl. Line
 * movement events start and stop the particles, and coroutines delay the pouring flag by the
 * particles' travel time. Complete is sent once, when the bowl is full or nothing is left to pour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SlushOutputController: SlushLineController  

{
#region Data
public enum eOutputEvent
{
Complete
}

public ParticleSystem m_ParticleSystem;

/// <summary>
/// Fill does not clamp the current ratio, so it can pass 1. Update compares it with this constant,
/// while CanPour and CanFill use the serialized m_FillCompleteValue.
/// </summary>
public const float FILL_COMPLETE_VALUE = 1.14f;
[SerializeField]
protected float m_FillCompleteValue = FILL_COMPLETE_VALUE;

protected SlushBowl m_SlushBowl;

protected bool m_IsPouring = false;
protected bool m_Active = true;
protected float m_WaitTimer;
protected float m_CurrentFillRatio = 0f;
/// <summary>
/// Fill reserved by TryFill but not yet moved into the bowl; TryFill and Fill both clamp it to
/// 0..1.
/// </summary>
protected float m_FutureFillRatio = 0f;

protected float m_FillSpeed;

protected List<SlushLineController> m_ActiveOutputs = new List<SlushLineController>();
protected Color averageColor = Color.white;
#endregion
#region Get/Set
public SlushBowl SlushBowl
{
set{m_SlushBowl = value;}
}

protected bool IsPouring
{
get{ return m_IsPouring;}
set{ m_IsPouring = value;}
}
#endregion
#region Pouring methods
//This functions gets called in the Update and will constantly update the fill. If there are no children on the line and no fill is left, we notify that the pour is complete.
public virtual void Update()
{
if (IsPouring == true)
{
// Filling goes on while current plus reserved fill is below the limit, or while any input line is
// still active.
if (CanFill() || m_ActiveOutputs.Count > 0)

{
Fill();
m_ParticleSystem.startLifetime = CalculateTime();
}
}


// m_Active lets this fire only once. It fires when the current ratio reaches the constant, or when
// no input is left and current plus reserved fill has reached the serialized limit.
if (m_Active && (m_CurrentFillRatio >= FILL_COMPLETE_VALUE || 
(m_ActiveOutputs.Count == 0 && !CanFill())))
{
m_Active = false;
NotifyObservers(eOutputEvent.Complete);
(m_SlushBowl.BowlContentController.CurrentBowlContent as SlushMixture).IsFilling = false;
}
}

public bool CanPour
{
get 
{ return (m_CurrentFillRatio + m_FutureFillRatio) < m_FillCompleteValue; }
}

public void Init(float fillSpeed)
{
m_FillSpeed = fillSpeed;
}

public override void StopLine(bool restart)
{
base.StopLine(restart);
}
#endregion
#region Active Slush output controllers
public void Add( SlushLineController controller)
{
if(m_ActiveOutputs.Contains(controller) == false)
{
m_ActiveOutputs.Add(controller);
AverageColors();
// Each new input recomputes the mixed colour, then stops and restarts this line.
StopLine(false);
StartLine();
}
}

public void Remove( SlushLineController controller)
{
if( m_ActiveOutputs.Contains(controller))
{
m_ActiveOutputs.Remove(controller);
AverageColors();
// The restart flag is true only while other inputs remain.
StopLine(m_ActiveOutputs.Count > 0);
}
}
#endregion

#region Pouring Coroutines
public IEnumerator WaitAndPour( float time, Color color)
{
// IsPouring turns on only after the particle travel time has passed, and at that point the bowl
// takes the line's colour.
m_ParticleSystem.startLifetime = CalculateTime();
yield return new WaitForSeconds(time);
m_SlushBowl.SetColor(color);
IsPouring = true;
}

public IEnumerator WaitAndStop( float time)
{
yield return new WaitForSeconds(time);
if (m_ActiveOutputs.Count == 0)
{
IsPouring = false;
}
}
#endregion
#region Notifications
public override void OnNotify (ISubject subject, object args)
{
base.OnNotify(subject, args);

if (subject as SlushLineMovementController && args is SlushLineMovementController.eSlushLineMovementEvent)
{
SlushLineMovementController controller = subject as SlushLineMovementController;

switch ((SlushLineMovementController.eSlushLineMovementEvent)args)
{
case SlushLineMovementController.eSlushLineMovementEvent.STARTED:
m_ParticleSystem.startColor = controller.Color;
m_ParticleSystem.Play();
StartCoroutine(WaitAndPour(CalculateTime(), controller.Color));
break;
case SlushLineMovementController.eSlushLineMovementEvent.STOPPED:
if (m_ActiveOutputs.Count == 0)
{
m_ParticleSystem.Stop();
// Waits 1.10 times the travel time. WaitAndStop checks the input count again, so an input added in
// the meantime keeps pouring on.
StartCoroutine(WaitAndStop(CalculateTime() * 1.10f));
}
break;
}
}
}
#endregion
#region Fill methods
public bool TryFill()
{
bool canFill = CanFill();

if ( canFill == true)
{
// For example, a speed of 0.1 at a deltaTime of 0.02 reserves 0.002 this frame.
m_FutureFillRatio += m_FillSpeed * Time.deltaTime;
m_FutureFillRatio = Mathf.Clamp01(m_FutureFillRatio);
}

return canFill;
}

protected void Fill()
{
float changeAmount = m_FillSpeed * Time.deltaTime;

m_CurrentFillRatio += changeAmount;
// This is the same per-frame amount that TryFill reserves; the reserved ratio is clamped back to 0
// once it is drained.
m_FutureFillRatio -= changeAmount;
m_FutureFillRatio = Mathf.Clamp01(m_FutureFillRatio);

m_SlushBowl.Fill(m_CurrentFillRatio);
}
#endregion
#region Particle effect methods
protected float CalculateTime()
{
float speed, distance;
Vector2 particleLocation = new Vector2(m_ParticleSystem.transform.position.x, m_ParticleSystem.transform.position.y);
Vector2 slushLocation = new Vector2(m_SlushBowl.m_MixtureTop.position.x, m_SlushBowl.m_MixtureTop.position.y);
distance = Vector2.Distance(particleLocation, slushLocation);
speed = m_ParticleSystem.startSpeed;
// Travel time is the planar distance divided by the start speed, with z ignored; for example, 2
// units at speed 4 gives 0.5 s.
return (distance / speed);
}
#endregion
#region Averages colors
protected void AverageColors()
{
Color color = averageColor;
int index = 0;
// The first input sets the colour, and each further input is blended into the running result at
// 0.5. With no inputs, the previous average is kept.
foreach (SlushLineController controller in m_ActiveOutputs)
{
Color controllerColor = controller.SlushColor;

if (index == 0)
{
color = controllerColor;
}
else
{
color = HSLUtility.AverageColor(color, controllerColor, .5f);
}

index++;
}

averageColor = color;
SlushColor = color;
}
#endregion
#region Fill method
protected virtual bool CanFill()
{
return ( m_FutureFillRatio + m_CurrentFillRatio ) < m_FillCompleteValue;
}
#endregion
}
