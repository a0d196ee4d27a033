// Stand-in for the studio framework's View: a screen that FlowManager opens (OnViewLoaded, StartOpeningSequence -> OnViewOpened) and closes (StartClosingSequence -> OnViewClosed).
using System.Collections.Generic;
using UnityEngine;

public class View : Observer
{
    // The parameters of the last load or focus gain.
    protected Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

    // The key the flow table names this view by (given by FlowManager.RegisterView).
    private string m_Key;

    public string Key
    {
        get { return m_Key; }
        internal set { m_Key = value; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public virtual void OnViewLoaded(Dictionary<string, object> parameters)
    {
        m_Parameters = parameters ?? new Dictionary<string, object>();
    }

    // Plays the view's entrance; the default has none and ends it at once. An override calls
    // OnViewOpened when its entrance is over.
    protected virtual void StartOpeningSequence()
    {
        OnViewOpened();
    }

    // The view is on screen: its ViewComponents (children) are told, and report to the view.
    protected virtual void OnViewOpened()
    {
        foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>(true))
        {
            component.RegisterObserver(this);
            component.OnViewOpened();
        }
    }

    // Plays the view's exit; the default has none and ends it at once. An override calls
    // OnViewClosed when its exit is over.
    protected virtual void StartClosingSequence()
    {
        OnViewClosed();
    }

    // The view is gone: it is deactivated unless the flow has shown it again meanwhile.
    protected virtual void OnViewClosed()
    {
        if (FlowManager.IsInstanceNull || !FlowManager.Instance.IsShowing(this))
        {
            gameObject.SetActive(false);
        }
    }

    // Hands the view new parameters and focus: a popup above it closed (FROM = the popup's key),
    // or a caller such as the home button asks it to act on them.
    public void GainFocus(Dictionary<string, object> parameters)
    {
        m_Parameters = parameters ?? new Dictionary<string, object>();
        OnFocusGain();
    }

    protected virtual void OnFocusGain()
    {
    }

    // Called by FlowManager.
    internal void Open(Dictionary<string, object> parameters)
    {
        gameObject.SetActive(true);
        m_Parameters = parameters;
        OnViewLoaded(parameters);
        StartOpeningSequence();
    }

    // Called by FlowManager.
    internal void Close()
    {
        StartClosingSequence();
    }
}
