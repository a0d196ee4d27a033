/*
 * Glass variant of the smoothie bowl: its touch target starts inactive from Awake, and each frame
 * while not paused the icing's x can be pinned to the mixture top's x, keeping its own y and z.
 */
using UnityEngine;

public class GlassBowl : SmoothieBowl 
{
    /// <summary>
    /// Deactivated in Awake; nothing in this class turns it back on.
    /// </summary>
    public BakingTouchableObject m_TouchableObject;
    
    public GameObject m_Icing;

    public bool m_ForceCenterPositionWhileDrinking;
    public Transform m_MixtureTop;

    public BakingTouchableObject TouchableObject
    {
        get
        {
            return m_TouchableObject;
        }
    }

    public GameObject Icing
    {
        get
        {
            return m_Icing;
        }
        set
        {
            m_Icing = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if(null != m_TouchableObject)
        {
            m_TouchableObject.IsActive = false;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_TouchableObject = null;
    }

    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        
        // Runs only when the flag is set and both transforms are assigned; only x changes, so the
        // icing keeps its height and depth.
        if(m_ForceCenterPositionWhileDrinking && null != m_MixtureTop && null != m_Icing)
        {
            m_Icing.transform.position = new Vector3(m_MixtureTop.position.x, m_Icing.transform.position.y, m_Icing.transform.position.z);
        }
    }
}
