// Stand-in for the studio framework's FlowManager: follows the flow table in Resources/Flow.xml (action -> view key), opening and closing the registered Views.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class FlowManager : ManagerSingleton<FlowManager>
{
    // Resources path of the flow table.
    private const string FLOW_TABLE_PATH = "Flow";

    // The "FROM" parameter: the key of the view shown before, given to a view the flow opens in
    // place of the others (the school yard's entry reads it) and to a view that gets focus back
    // when a popup above it closes.
    private const string FROM_KEY = "FROM";

    private class FlowEntry
    {
        public string ViewKey;
        public bool IsPopup;   // opens above the current view, which stays open underneath
        public bool IsBack;    // goes back to the view before
    }

    private Dictionary<string, FlowEntry> m_Table;
    private readonly Dictionary<string, View> m_Views = new Dictionary<string, View>();
    // Keys of the views open under the current popup(s), bottom first.
    private readonly List<string> m_Underneath = new List<string>();
    private string m_CurrentViewKey;
    private string m_FromViewKey = string.Empty;
    private string m_LastAction;
    private Dictionary<string, object> m_LastParameters;

    // Raised after each TriggerAction, once the flow has answered it (CurrentViewKey / CurrentView).
    // Outside the game's API: for the host and tests.
    public event Action<string, Dictionary<string, object>> ActionTriggered;

    // The view on top (null when no view is registered under the current key).
    public View CurrentView
    {
        get { return GetView(CurrentViewKey); }
    }

    public string CurrentViewKey
    {
        get
        {
            LoadTable();
            return m_CurrentViewKey;
        }
    }

    // The key of the view shown before the current one.
    public string FromViewKey
    {
        get { return m_FromViewKey; }
    }

    // The last action and its parameters (outside the game's API: for the host and tests).
    public string LastAction
    {
        get { return m_LastAction; }
    }

    public Dictionary<string, object> LastParameters
    {
        get { return m_LastParameters; }
    }

    // A second flow manager goes at once: the first stays the one.
    protected override void Awake()
    {
        if (!IsInstanceNull && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        base.Awake();
    }

    // Registers the view answering a view key of the flow table; it is hidden until the flow shows
    // it. Outside the game's API (in Unity the views come with their scenes): the host and tests call it.
    public void RegisterView(string key, View view)
    {
        m_Views[key] = view;
        view.Key = key;
        if (!IsShowing(view))
        {
            view.gameObject.SetActive(false);
        }
    }

    public void TriggerAction(string action, Dictionary<string, object> parameters = null, Action onActionDone = null)
    {
        LoadTable();
        if (parameters == null)
        {
            parameters = new Dictionary<string, object>();
        }
        m_LastAction = action;
        m_LastParameters = parameters;

        FlowEntry entry;
        if (action == null || !m_Table.TryGetValue(action, out entry))
        {
            Debug.LogError("FlowManager: the flow table has no action " + action);
        }
        else if (entry.IsBack)
        {
            GoBack(parameters);
        }
        else if (entry.IsPopup)
        {
            OpenPopup(entry.ViewKey, parameters);
        }
        else
        {
            GoTo(entry.ViewKey, parameters);
        }

        if (ActionTriggered != null)
        {
            ActionTriggered(action, parameters);
        }
        if (onActionDone != null)
        {
            onActionDone();
        }
    }

    // Whether the view is on screen: on top or under a popup.
    internal bool IsShowing(View view)
    {
        if (view == null)
        {
            return false;
        }
        if (GetView(m_CurrentViewKey) == view)
        {
            return true;
        }
        foreach (string key in m_Underneath)
        {
            if (GetView(key) == view)
            {
                return true;
            }
        }
        return false;
    }

    // Closes every open view and opens the target in their place.
    private void GoTo(string viewKey, Dictionary<string, object> parameters)
    {
        string oldKey = m_CurrentViewKey;
        List<View> closing = new List<View>();
        AddIfPresent(closing, GetView(m_CurrentViewKey));
        for (int i = m_Underneath.Count - 1; i >= 0; i--)
        {
            AddIfPresent(closing, GetView(m_Underneath[i]));
        }

        m_Underneath.Clear();
        m_CurrentViewKey = viewKey;
        // Closing views still read the old FromViewKey.
        foreach (View view in closing)
        {
            view.Close();
        }
        m_FromViewKey = oldKey ?? string.Empty;

        View target = GetView(viewKey);
        if (target != null)
        {
            target.Open(WithFrom(parameters, oldKey));
        }
    }

    // The parameters a view is opened with: the caller's, with FROM = the key of the view before
    // when the caller gave none (the caller's dictionary is left as it was).
    private static Dictionary<string, object> WithFrom(Dictionary<string, object> parameters, string fromKey)
    {
        if (fromKey == null || parameters.ContainsKey(FROM_KEY))
        {
            return parameters;
        }
        Dictionary<string, object> withFrom = new Dictionary<string, object>(parameters);
        withFrom.Add(FROM_KEY, fromKey);
        return withFrom;
    }

    // Opens the target above the current view, which stays open.
    private void OpenPopup(string viewKey, Dictionary<string, object> parameters)
    {
        if (m_CurrentViewKey != null)
        {
            m_Underneath.Add(m_CurrentViewKey);
        }
        m_FromViewKey = m_CurrentViewKey ?? string.Empty;
        m_CurrentViewKey = viewKey;

        View target = GetView(viewKey);
        if (target != null)
        {
            target.Open(parameters);
        }
    }

    // Closes a popup and gives focus back to the view under it (with FROM = the popup's key);
    // with no popup open, goes back to the view before.
    private void GoBack(Dictionary<string, object> parameters)
    {
        if (m_Underneath.Count == 0)
        {
            if (string.IsNullOrEmpty(m_FromViewKey))
            {
                Debug.LogError("FlowManager: there is no view to go back to from " + m_CurrentViewKey);
                return;
            }
            GoTo(m_FromViewKey, parameters);
            return;
        }

        string popupKey = m_CurrentViewKey;
        View popup = GetView(popupKey);
        m_CurrentViewKey = m_Underneath[m_Underneath.Count - 1];
        m_Underneath.RemoveAt(m_Underneath.Count - 1);
        if (popup != null)
        {
            popup.Close();
        }
        m_FromViewKey = popupKey ?? string.Empty;

        Dictionary<string, object> focusParameters = new Dictionary<string, object>(parameters);
        if (!focusParameters.ContainsKey(FROM_KEY))
        {
            focusParameters.Add(FROM_KEY, popupKey);
        }
        View below = GetView(m_CurrentViewKey);
        if (below != null)
        {
            below.GainFocus(focusParameters);
        }
    }

    private View GetView(string key)
    {
        View view;
        if (key != null && m_Views.TryGetValue(key, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    private static void AddIfPresent(List<View> views, View view)
    {
        if (view != null && !views.Contains(view))
        {
            views.Add(view);
        }
    }

    // Reads the flow table: <flow start="VIEW_KEY"> <action name="..." view="..." [popup="true"] [back="true"]/> </flow>.
    private void LoadTable()
    {
        if (m_Table != null)
        {
            return;
        }
        m_Table = new Dictionary<string, FlowEntry>();
        TextAsset asset = Resources.Load(FLOW_TABLE_PATH) as TextAsset;
        if (asset == null)
        {
            Debug.LogError("FlowManager: no flow table at Resources/" + FLOW_TABLE_PATH);
            return;
        }
        XElement root = XDocument.Parse(asset.text).Root;
        m_CurrentViewKey = (string)root.Attribute("start");
        foreach (XElement action in root.Elements("action"))
        {
            FlowEntry entry = new FlowEntry();
            entry.ViewKey = (string)action.Attribute("view");
            entry.IsPopup = (bool?)action.Attribute("popup") ?? false;
            entry.IsBack = (bool?)action.Attribute("back") ?? false;
            m_Table[(string)action.Attribute("name")] = entry;
        }
    }
}
