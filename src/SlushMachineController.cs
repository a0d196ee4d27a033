/*
 * Runs a slush machine. Awake links every child SlushContainer to this controller and subscribes
 * to the containers' line controllers and to the output controller, whose events come back through
 * OnNotify. Init must be called with the bowl before pouring: it gives the bowl to the output and
 * collects the containers that the hint methods use. StartSlush admits containers while the output
 * can still pour. While any container is active, Update asks the output to reserve fill each frame
 * and stops every container once it refuses. When the output reports Complete, observers receive
 * GlassFull.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class SlushMachineController: SubjectObserver  

{
#region Data
public enum eSlushEvent
{
GlassFull
}
public AudioClip m_SFXStart;
public AudioClip m_SFXLoop;
public AudioClip m_SFXEnd;
[SerializeField]
protected int m_MaxSimultaneousInputs = 2;
[SerializeField]
protected SlushOutputController m_SlushOutputController;
[SerializeField]
protected float m_GlassFillSpeed = 0.1f;

/// <summary>
/// Containers that are currently pouring; StartSlush caps their number at m_MaxSimultaneousInputs.
/// </summary>
protected List<SlushContainer> m_ActiveContainers = new List<SlushContainer>();
protected List<SlushContainer> m_AllSlushContainers;
/// <summary>
/// Set once the hints have been reset while idle, and cleared by StopContainerHints, so
/// ResetContainerHints runs once per idle period instead of every frame.
/// </summary>
protected bool m_ResetHints = false;
#endregion
#region Init
protected virtual void Awake()
{
SlushContainer[] slushContainers = GetComponentsInChildren<SlushContainer>();

foreach (SlushContainer t_Container in slushContainers)
{
t_Container.SlushMachineController = this;
t_Container.LineController.RegisterObserver(this);
}

m_SlushOutputController.RegisterObserver(this);
m_SlushOutputController.Init(m_GlassFillSpeed);
}
#endregion
#region Update methods
protected void Update()
{
if (m_ActiveContainers.Count > 0)
{
// TryFill returns false once current plus reserved fill reaches the limit, and at that point every
// container is stopped.
if ( m_SlushOutputController.TryFill() == false)
{
StopAll();
}
}
else if (m_ResetHints == false)
{
ResetContainerHints ();
m_ResetHints = true;
}
}
#endregion
#region Initiating the slush machine
public void Init(SlushBowl glass)
{
m_SlushOutputController.SlushBowl = glass;
StartContainerHints();
}
#endregion
#region Notifications
public override void OnNotify (ISubject subject, object args)
{
base.OnNotify(subject, args);

// SlushOutputController derives from SlushLineController, so it is the type of args, not of the
// subject, that keeps line events apart from output events.
if (subject as SlushLineController && args is SlushLineController.eLineEvent)
{
switch ((SlushLineController.eLineEvent)args)
{
case SlushLineController.eLineEvent.STARTED:
OnLineReachedOutput(subject as SlushLineController);
break;
case SlushLineController.eLineEvent.STOPPED:
OnSlushLineComplete(subject as SlushLineController);
break;
}
}
else if (subject as SlushOutputController && args is SlushOutputController.eOutputEvent)
{
if ((SlushOutputController.eOutputEvent)args == SlushOutputController.eOutputEvent.Complete)
{
NotifyObservers(eSlushEvent.GlassFull);
}
}
}
#endregion
#region Adding and removing slush containers
public virtual bool StartSlush(SlushContainer container)
{
// A full list rejects the container before any other check. The equality test relies on the count
// never passing the cap, and only this method adds to the list.
if(m_ActiveContainers.Count == m_MaxSimultaneousInputs) return false;

if ( !m_ActiveContainers.Contains(container) && m_SlushOutputController.CanPour == true)
{
m_ActiveContainers.Add(container);
// Starting a pour stops the hints and clears m_ResetHints, so the next idle period resets them
// again.
StopContainerHints();
return true;
}

return false;
}

public virtual void StopSlush(SlushContainer container)
{
if ( m_ActiveContainers.Contains(container))
{
m_ActiveContainers.Remove(container);
}
}
#endregion
#region Slush Output Processing
protected virtual void OnLineReachedOutput(SlushLineController controller)
{
// The output controller is itself a line controller. Its own STARTED event is not added to its
// list of inputs, but it still starts the loop sound.
if (controller != m_SlushOutputController)
{
m_SlushOutputController.Add(controller);
}

PlaySlushOutputSFXLoop();
}

protected virtual void OnSlushLineComplete(SlushLineController controller)
{
m_SlushOutputController.Remove(controller);
StopSlushOutputSFXLoop();
}

protected virtual void StopAll()
{
StopContainerHints();
// Containers are fetched afresh here, so every child container is stopped, not only the active
// ones.
SlushContainer[] slushContainers = GetComponentsInChildren<SlushContainer>();

foreach (SlushContainer t_Container in slushContainers)
{
t_Container.IsActive = false;
t_Container.StopSlush();
}
}
#endregion

#region SFX methods
protected virtual void PlaySlushOutputSFXLoop()
{
if (m_SFXLoop != null)
{
// The start, loop and end clips share one key, which StopSlushOutputSFXLoop uses to stop the same
// loop.
AudioManager.Instance.PlayLoopingSFX("PoorSlush",
m_SFXStart,
m_SFXLoop,
m_SFXEnd);
}
}

protected virtual void StopSlushOutputSFXLoop()
{
if (m_SFXLoop != null)
AudioManager.Instance.StopLoopingSFX("PoorSlush");
}
#endregion
#region Container hints

private void StartContainerHints()
{
#region LINQ Cleanup
m_AllSlushContainers = GetComponentsInChildren<SlushContainer>().ToList<SlushContainer>();
m_AllSlushContainers.ForEach(delegate(SlushContainer container)
{
container.StartHint();
});
#endregion
}

private void ResetContainerHints()
{
if(m_AllSlushContainers == null)
return;

#region LINQ Cleanup
m_AllSlushContainers.ForEach(delegate(SlushContainer container)
{
container.ResetHint();
});
#endregion
}

private void StopContainerHints()
{
m_ResetHints = false;

#region LINQ Cleanup
m_AllSlushContainers.ForEach(delegate(SlushContainer container)
{
container.StopHint();
});
#endregion
}
#endregion
}
