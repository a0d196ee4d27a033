using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that stands for one appliance (a tool, an oven...), in the appliance menu and beside the
/// revealing canvas. Init gives it its appliance and shows the visual of that appliance; taps are
/// reported to observers by the UIButton base, as button states.
/// </summary>
public class ApplianceButton : UIButton
{
    /// <summary>
    /// Button states as the tool buttons read them. The values are the ButtonComponent states the
    /// UIButton base notifies, so a notified button state casts to these; TAP is a release on the
    /// button (ButtonFire).
    /// </summary>
    public enum ApplianceButtonState
    {
        TAP = (int)ButtonComponent.ButtonState.ButtonFire
    }

    /// <summary>
    /// Events observers test as integers; BUTTON_PRESSED is the tap (ButtonFire).
    /// </summary>
    public enum ObservedEvents
    {
        BUTTON_PRESSED = (int)ButtonComponent.ButtonState.ButtonFire
    }

    /// <summary>
    /// Name of the appliance this button selects.
    /// </summary>
    public string m_ApplianceName = string.Empty;

    /// <summary>
    /// One visual per appliance, named after it; Init shows the one matching its appliance.
    /// </summary>
    [SerializeField]
    protected List<GameObject> m_ApplianceVisuals = new List<GameObject>();

    /// <summary>
    /// Shown while the button's appliance is the one in use.
    /// </summary>
    [SerializeField]
    protected GameObject m_SelectedVisual;

    protected bool m_IsSelected = false;

    public bool IsSelected
    {
        get { return m_IsSelected; }
    }

    /// <summary>
    /// Stores the appliance and shows its visual. A button without per-appliance visuals (a
    /// prefab made for one appliance) keeps its own look.
    /// </summary>
    public virtual void Init(string applianceName)
    {
        m_ApplianceName = applianceName;

        if (m_ApplianceVisuals != null && m_ApplianceVisuals.Count > 0)
        {
            foreach (GameObject visual in m_ApplianceVisuals)
            {
                if (visual != null)
                {
                    visual.SetActive(visual.name == applianceName);
                }
            }
        }

        SetSelected(m_IsSelected);
    }

    /// <summary>
    /// A locked (not bought) appliance is no valid pick: its button takes no touch, so no tap is reported.
    /// </summary>
    public override bool OnTouchBegan(TouchEvent evt)
    {
        return LockableItem.IsItemUnlocked(m_ApplianceName) && base.OnTouchBegan(evt);
    }

    public virtual void SetSelected(bool selected)
    {
        m_IsSelected = selected;

        if (m_SelectedVisual != null)
        {
            m_SelectedVisual.SetActive(selected);
        }
    }
}
