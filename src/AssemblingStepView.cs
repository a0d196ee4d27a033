using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Assemble the dessert.
/// </summary>
public class AssemblingStepView : AssemblingStepView<AssemblingRecipeStep>
{

}
/// <summary>
/// Defines the behaviour of the assembling step.
/// </summary>
public class AssemblingStepView<T> : RecipeStepView<T> where T : AssemblingRecipeStep
{
    public const string EVENT_ASSEMBLE_COMPLETE = "ASSEMBLE_COMPLETE";

    // Properties
    protected AssembleSceneSetup CustomSceneSetup { get { return SceneSetup as AssembleSceneSetup; } }

    // References
    public LineHintAnimation m_Hint;

    // Data
    protected Dessert m_Dessert;

    // Control data
    protected List<AssembleController> m_AssembleControllers;
    protected int m_AssembledCount;

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_Dessert = null;
    }

    /// <summary>
    /// Load this step.
    /// </summary>
    public override void LoadStep()
    {
        base.LoadStep();
        if (m_RecipeStep != null)
        {
            // The dessert is looked up with the step's dessert key for an empty argument; a
            // missing key throws from the dictionary.
            m_Dessert = RecipeManager.Instance.DessertsInRecipe[m_RecipeStep.RecipeStepDessert(string.Empty)] as Dessert;
            // Only controllers whose assembling type matches this step take part.
            m_AssembleControllers = GetAssembleControllers(m_Dessert);
            for(int i = 0; i < m_AssembleControllers.Count; i++)
            {
                m_AssembleControllers[i].RegisterObserver(this);
            }
        }

    }

    /// <summary>
    /// Raises the OnNotify event.
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="args"></param>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // Assembling control event
        if (subject is AssembleController && args is AssembleController.eAssemblingEvent)
        {
            // The enum arrives boxed and is cast through int.
            switch ((AssembleController.eAssemblingEvent)(int)args)
            {
            case AssembleController.eAssemblingEvent.ASSEMBLING:
                OnAssembleControllerAssembling();
                break;
            case AssembleController.eAssemblingEvent.ASSEMBLED:
                OnAssembleControllerAssembled();
                break;
            }
        }
    }

    /// <summary>
    /// Raises the previous step event.
    /// </summary>
    protected override void OnPreviousStep()
    {
        base.OnPreviousStep();
        // m_AssembledCount is cleared by ResetAssembling.
        ResetAssembling();
    }

    /// <summary>
    /// Starts the opening sequence.
    /// </summary>
    protected override void StartOpeningSequence()
    {
        if (CustomSceneSetup != null)
        {
            Transform _DessertAnchor = CustomSceneSetup.m_DessertAnchor;
            if (_DessertAnchor != null)
            {
                // The dessert is placed at the scene anchor before the base opening sequence
                // displays it.
                RegisterRecipeItem(m_Dessert, _DessertAnchor.position, _DessertAnchor.localScale, true, true);
            }
        }
        base.StartOpeningSequence();
    }
    
    /// <summary>
    /// Raises the display completed event.
    /// </summary>
    protected override void OnDisplayCompleted()
    {
        base.OnDisplayCompleted();
        // Controllers only react once the dessert has finished displaying.
        SetAssembleControllersActive(true);
        SetHintActive(true);
    }
    
    /// <summary>
    /// Resets the assembling.
    /// </summary>
    protected virtual void ResetAssembling()
    {
        m_AssembledCount = 0;
        if (m_Dessert != null)
        {
            // m_AssembleControllers is non-null whenever m_Dessert is, since both are set together
            // in LoadStep.
            foreach (AssembleController _Controller in m_AssembleControllers)
            {
                _Controller.Reset();
            }
            SetAssembleControllersActive(true);
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    protected virtual void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Cancelling touches on pause stops a drag from staying half done while the app is in
            // the background.
            TouchManager.Instance.CancelAllTouches();
        }
    }

    /// <summary>
    /// Raises the appliance controller assembled event.
    /// </summary>
    protected virtual void OnAssembleControllerAssembled()
    {
        m_AssembledCount++;
        // The step ends when every matched controller has reported ASSEMBLED; with none matched
        // this never fires.
        if (m_AssembledCount == m_AssembleControllers.Count)
        {
            SendEvent(EVENT_ASSEMBLE_COMPLETE,null);
            // Controllers are disabled before moving on so late touches change nothing.
            SetAssembleControllersActive(false);
            OnNextStep();
        }
    }

    /// <summary>
    /// Raises the appliance control assembling event.
    /// </summary>
    protected virtual void OnAssembleControllerAssembling()
    {
        SetHintActive(false);
    }
    
    /// <summary>
    /// Enable/disable the assemble controllers.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    protected virtual void SetAssembleControllersActive(bool enabled)
    {
        foreach (AssembleController _Controller in m_AssembleControllers)
        {
            _Controller.enabled = enabled;
        }
    }

    /// <summary>
    /// Shows/Hide the drag hint.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    protected virtual void SetHintActive(bool enabled)
    {
        if (m_Hint != null)
        {
            if (enabled)
            {
                m_Hint.gameObject.SetActive(true);
                m_Hint.StartAnimation();
            }
            else
            {
                m_Hint.StopAnimation();
                m_Hint.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Gets the assemble controllers matching the step's assembling type.
    /// </summary>
    /// <returns>The assemble controllers.</returns>
    /// <param name="dessert">Dessert.</param>
    protected virtual List<AssembleController> GetAssembleControllers(Dessert dessert)
    {
        // The search includes inactive children, and it reads m_Dessert rather than the argument.
        AssembleController[] _AssembleBehaviours = m_Dessert.GetComponentsInChildren<AssembleController>(true);
        List<AssembleController> _AssembleControllers = new List<AssembleController>();
        foreach (AssembleController _AssembleBehaviour in _AssembleBehaviours)
        {
            if (_AssembleBehaviour.AssemblingType == m_RecipeStep.AssemblingType)
            {
                _AssembleControllers.Add(_AssembleBehaviour);
            }
        }
        return _AssembleControllers;
    }
}
