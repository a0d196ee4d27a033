/*
 * Button that shows one of several child visuals, picked by name, and stores that name as its
 * appliance. Awake hides all visuals, and SetVisual then activates only those whose GameObject
 * name equals the given string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplianceToolSelectionButton : UIButton
{
    protected string m_ApplianceName = string.Empty; //Name of our appliance

    [SerializeField]
    private List<GameObject> m_ButtonVisuals = new List<GameObject>();

    public string ApplianceName
    {
        get { return m_ApplianceName; }
    }

    protected override void Awake()
    {
        base.Awake();

        //On start - hide our images
        HideAllVisuals();
    }

    public virtual void SetVisual(string gameObjectName)
    {
        m_ApplianceName = gameObjectName;
        
        foreach (GameObject visual in m_ButtonVisuals)
        {
            // If no visual matches, all stay hidden, but the name is still stored.
            visual.SetActive(visual.name == gameObjectName);
        }
    }

    private void HideAllVisuals()
    {
        foreach (GameObject visual in m_ButtonVisuals)
        {
            visual.SetActive(false);
        }
    }
}
