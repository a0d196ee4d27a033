/*
 * Each unpaused frame while active, reads the device's sideways tilt and tells the assigned
 * pouring item to start or pause. It also manages a tilt hint, loaded from a Resources prefab on
 * first use.
 */
using System;
using UnityEngine;

public class PouringTilt : MonoBehaviour {

    //Path to tilt prefab from prefab folder
    public const string TILT_PREFAB_PATH        = "Prefabs/GameScene/Hints/TiltHint";
    /// <summary>
    /// Input.acceleration.x at or below this value starts pouring.
    /// </summary>
    public const float  POURING_TILT_TRIGGER    = -.4f;

    /// <summary>
    /// When set, levelling the device after pouring has begun does not pause it.
    /// </summary>
    [SerializeField]
    private bool m_OneTimePour;
    protected bool m_IsActive;
    protected TiltHint m_TiltHint;

    protected IPouring m_PouringItem;           //This may be an Icing or a regular tilt pouring item

    #region Setters/Getters
    public TiltHint TiltHint
    {
        get { return m_TiltHint; }
    }

    public IPouring PouringItem
    {
        set { m_PouringItem = value; }
    }

    public bool IsActive
    {
        get { return m_IsActive; }
        set 
        {
            // The hint animation is stopped only on a change from active to inactive.
            if (!value && m_IsActive)
            {
                DisableHint();
            }

            m_IsActive = value;
        }
    }
    #endregion

    #region Overrides
    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused)
            return;

        if (m_IsActive)
        {
            if (Input.acceleration.x <= POURING_TILT_TRIGGER)
            {
                // Called every frame while tilted, not only on the transition; PouringItem must be
                // assigned before activation because it is used here without a null check.
                m_PouringItem.BeginPouring();
            }
            else if(!m_OneTimePour)
            {
                m_PouringItem.PausePouring();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        m_PouringItem = null;

        DestroyTilt();
    }
    #endregion

    public void DestroyTilt()
    {
        if (m_TiltHint != null)
        {
            Destroy(m_TiltHint.gameObject);
            m_TiltHint = null;
        }
    }

    #region Hints

    public void ActivateHint()
    {
        if (m_TiltHint == null)
        {
            CreateTiltHintObject();
        }

        // A failed prefab load logs an error and leaves m_TiltHint null, so nothing animates and a
        // later call retries the load.
        if (m_TiltHint != null)
        {
            m_TiltHint.StartAnimation();
        }
    }

    public void DisableHint()
    {
        if (m_TiltHint != null)
        {
            m_TiltHint.StopAnimation();
        }
    }
    #endregion

    void CreateTiltHintObject()
    {
        GameObject hintPrefab = Resources.Load(TILT_PREFAB_PATH) as GameObject;

        if (hintPrefab == null)
        {
            Debug.LogError(String.Format("Failed to load prefab: {0}", TILT_PREFAB_PATH), gameObject);
            return;
        }

        //Instantiate a tilt hint object
        GameObject tiltObject = Instantiate(hintPrefab) as GameObject;
        if (tiltObject != null)
        {
            // The component may sit on a child of the instantiated root.
            m_TiltHint = tiltObject.GetComponentInChildren<TiltHint>();
            if (m_TiltHint != null)
            {
                // Centres the hint at world x and y zero while keeping its z.
                m_TiltHint.transform.position = new Vector3(0, 0, m_TiltHint.transform.position.z);
            }
        }
    }
}
