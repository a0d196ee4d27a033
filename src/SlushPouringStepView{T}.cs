/*
 * Runs the step where the slush machine pours into the glass. On load, the recipe's slush bowl is
 * placed at the scene's glass anchor and the machine bowl at the machine anchor. When the display
 * completes, the machine bowl is removed, and the controller is shown, observed and given the
 * glass bowl. A GlassFull event starts a coroutine that waits m_TimeBeforeGoingToNextStep and then
 * finishes the step.
 */
using UnityEngine;
using System.Collections.Generic;


public class SlushPouringStepView<T>: RecipeStepView<T> 
where T : SlushPouringRecipeStep  

{
#region Data
protected const float TIME_BEFORE_COLOR_CHANGE = 1.5f;
protected SlushBowl m_SlushBowl;
[SerializeField]
protected SlushMachineController m_SlushMachineController;
[SerializeField]
protected Transform m_SlushMachineAnchor;	

protected float m_DelayBeforePouring = 0.5f;
[SerializeField]
protected float m_TimeBeforeGoingToNextStep = 1.5f;
protected float m_TimeBeforeColorChange;
private SlushMachineBowl m_SlushMachineBowl;
#endregion
#region Get
protected SlushPouringSceneSetup CustomSceneSetup
{
get { return SceneSetup as SlushPouringSceneSetup; }
}
#endregion
#region (un)Load and destroy objects
protected override void OnDestroy()
{
base.OnDestroy();

m_SlushBowl = null;
}

public override void LoadStep()
{
base.LoadStep();
}

protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
{
base.OnStepViewLoaded(parameters);

// The "as" cast gives null when the bowl is not a SlushBowl; the controller's Init is then skipped
// in OnDisplayCompleted.
m_SlushBowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as SlushBowl;
RegisterRecipeItem(m_SlushBowl, CustomSceneSetup.m_GlassAnchor.position, CustomSceneSetup.m_GlassAnchor.localScale);

m_SlushMachineBowl = RecipeManager.Instance.GetRecipeItem<Bowl>("SlushMachineBowl", BakingEnums.eComponentTypes.BOWL) as SlushMachineBowl;
RegisterRecipeItem(m_SlushMachineBowl, m_SlushMachineAnchor.transform.position, m_SlushMachineAnchor.transform.localScale);
}
#endregion

#region Notifications
public override void OnNotify (ISubject subject, object args)
{
base.OnNotify(subject, args);

// Only GlassFull events sent by a SlushMachineController act here; any other subject or argument
// only reaches the base class.
if (subject as SlushMachineController && args is SlushMachineController.eSlushEvent)
{
if ((SlushMachineController.eSlushEvent)args == SlushMachineController.eSlushEvent.GlassFull)
{
StartCoroutine(OnGlassFull());
}
}
}
#endregion

#region Display Control

protected override void OnDisplayCompleted()
{
base.OnDisplayCompleted();
// The positioner lets go of the machine bowl before the bowl is destroyed.
m_ItemPositionner.UnregisterItem(m_SlushMachineBowl);
RecipeManager.Instance.DestroyItem(m_SlushMachineBowl);
m_SlushMachineController.gameObject.SetActive(true);
m_SlushMachineController.RegisterObserver(this);

if (m_SlushBowl != null)
m_SlushMachineController.Init(m_SlushBowl);
}

protected override void OnNextStep()
{
// Calls Fill with 1 before the base moves on, even when the step is left before GlassFull.
m_SlushBowl.Fill(1f);
base.OnNextStep();
}
#endregion
#region User input
private System.Collections.IEnumerator OnGlassFull()
{
yield return new WaitForSeconds(m_TimeBeforeGoingToNextStep);
OnStepFinish();
}
#endregion
}
