using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Purpose : Zoom action along with UI blur.
/// </summary>
public class CafeteriaZoom : CafeteriaState 
{
    /// <summary>
    /// One entry per zoom option, chosen when m_ZoomId equals the context's Zoom string.
    /// </summary>
    [Serializable]
    public struct ZoomTargetsStruct
    {
        public string m_ZoomId;

        public float m_Size;

        public Transform m_TargetLocation;
        /// <summary>
        /// How much time it takes to complete zoom action
        /// </summary>
        public float m_TimeToZoom;
        /// <summary>
        /// The state to switch to after zoom.
        /// </summary>
        [TypeSafeEnum(typeof(eCafeteriaStateId))]
        public string m_NextState;

        public InterpolationAnimation.EaseInOutType m_ZoomType;

        /// <summary>
        /// Target audio.
        /// </summary>
        public AudioClip m_AudioPlayed;
        /// <summary>
        /// Used to identify blur type in each zoom option.
        /// </summary>
        public eZoomBlurState m_BlurType;
        /// <summary>
        /// Renderer used to blur when zooming.
        /// </summary>
        public Renderer m_Renderer;

        public float Size
        {
            get { return m_Size; }
        }
    }
    /// <summary>
    /// Specified zoom type state
    /// </summary>
    public enum eZoomBlurState
    {
        NONE,
        IN,
        OUT
    }

    public List<ZoomTargetsStruct> m_ZoomTargets = new List<ZoomTargetsStruct>();

    /// <summary>
    /// For normal zooming.
    /// </summary>
    private Timer m_ZoomTimer = new Timer(0.0f); 
    /// <summary>
    /// Camera position when the zoom starts.
    /// </summary>
    private Vector3 m_InitialZoomPosition = Vector3.zero;
    /// <summary>
    /// Target values
    /// </summary>
    private ZoomTargetsStruct m_CurrentZoom;
    /// <summary>
    /// Initial size, size is not exact (384x586.66...)
    /// </summary>
    private float m_InitialSize;
    /// <summary>
    /// size difference from initial size and target zoom size.
    /// </summary>
    private float m_DifferenceInSize;

    protected override void Awake()
    {
       base.Awake();
        // The timer drives the whole zoom: each tick moves size, position and blur, and finishing
        // ends the state.
        m_ZoomTimer.m_OnUpdate += UpdateSize;
        m_ZoomTimer.m_OnDone += StartEndPhase;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes the same handlers Awake added.
        m_ZoomTimer.m_OnDone -= StartEndPhase;
        m_ZoomTimer.m_OnUpdate -= UpdateSize;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        // base.OnBegin runs first so Init has run before the zoom data is looked up.
        PerformZoom();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Snaps to the final size and position so the camera lands on the target even if the state
        // ends before the timer finishes. It reads the zoom found in OnBegin.
        ForceCameraTo(m_CurrentZoom.Size,m_CurrentZoom.m_TargetLocation.position);
        // Cleared so every entry into this state needs a fresh zoom id.
        m_CafeteriaContext.Zoom = string.Empty;
    }

    public override string  GetNextStateId()
    {
        return m_CurrentZoom.m_NextState;
    }
    /// <summary>
    /// Used to immediately set the camera
    /// </summary>
    /// <param name="size"></param>
    /// <param name="location"></param>
    public static void ForceCameraTo(float size, Vector3 location)
    {
        CameraManager.Instance.MainCamera.orthographicSize = size;
        // Z is fixed at -500 so the orthographic camera sits in front of the scene.
        CameraManager.Instance.MainCamera.gameObject.transform.position = new Vector3(location.x,location.y,-500.0f);
    }

    
    /// <summary>
    /// Update timer
    /// </summary>
    public override void  UpdateState()
    {
        base.UpdateState();

        m_ZoomTimer.Update();
    }

    /// <summary>
    /// Handles the full zoom 
    /// </summary>
    private void PerformZoom() 
    {
        // With no match nothing plays and the timer never starts, so the state does not end on its
        // own.
        if (FindZoomId())
        {
            if (m_CurrentZoom.m_AudioPlayed != null)
            {
                AudioManager.Instance.PlaySFX(m_CurrentZoom.m_AudioPlayed);
            }

            // The start size must be read before the timer starts changing it.
            SetTargetSize();

            Zoom();
        }
        else 
        {
            Debug.LogError("Zoom id was not set comming from scene " + m_CafeteriaContext.FromStateId);
        }
    }

    /// <summary>
    /// Finds the zoom data
    /// </summary>
    /// <returns></returns>
    private bool FindZoomId()
    {
        // The first matching id wins; later entries with the same id are never used.
        foreach (ZoomTargetsStruct zoom in m_ZoomTargets)
        {
            if (zoom.m_ZoomId.Equals(m_CafeteriaContext.Zoom))
            {
                m_CurrentZoom = zoom;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets variables and starts timer.
    /// </summary>
    private void Zoom()
    {
        m_InitialZoomPosition = CameraManager.Instance.MainCamera.gameObject.transform.position;
        m_ZoomTimer.Start(m_CurrentZoom.m_TimeToZoom);
    }

    /// <summary>
    /// Set Target position and initial position + the difference in size
    /// </summary>
    private void SetTargetSize()
    {
        m_InitialSize = CameraManager.Instance.MainCamera.orthographicSize;
        m_DifferenceInSize = m_InitialSize - m_CurrentZoom.Size;
    }

    /// <summary>
    /// Updates zoom position and blur while animating in.
    /// </summary>
    private void UpdateSize()
    {
        float ratio = InterpolationAnimation.GetInterpolationRatio(0, 1.0f, m_ZoomTimer.Ratio, m_CurrentZoom.m_ZoomType);
        CameraManager.Instance.MainCamera.orthographicSize = CalculateSize(ratio);

        Vector3 target = new Vector3(m_CurrentZoom.m_TargetLocation.position.x, m_CurrentZoom.m_TargetLocation.position.y, CameraManager.Instance.MainCamera.gameObject.transform.position.z);
        // Only x and y move; the camera keeps its current z.
        CameraManager.Instance.MainCamera.gameObject.transform.position = Vector3.Lerp(m_InitialZoomPosition, target, ratio);

        Blur(ratio);
    }

    /// <summary>
    /// Calculates how much has changed from the intial and desired zoom type and outputs the nonchanged size for zooming out.
    /// Outputs the changed size delta
    /// </summary>
    /// <param name="ratio"></param>
    /// <returns></returns>
    private float CalculateSize(float ratio) 
    {
        float returnSize = m_CurrentZoom.Size;

        // Example: start 384, target 200 gives a difference of 184, so size = 184 * (1 - ratio) +
        // 200, which is 384 at ratio 0 and 200 at ratio 1. Zooming out from 200 to 384 uses 184 *
        // ratio + 200.
        if (m_DifferenceInSize > 0.0f)
        {
            returnSize = Mathf.Abs(m_DifferenceInSize) * (1.0f - ratio) + (m_CurrentZoom.Size);
        }
        else if (m_DifferenceInSize < 0.0f)
        {
            returnSize = Mathf.Abs(m_DifferenceInSize) * ratio + (m_InitialSize);
        }

        return returnSize;
    }

    /// <summary>
    /// Blurs depending on ratio state set in target property.
    /// </summary>
    /// <param name="ratio"></param>
    private void Blur(float ratio)
    {
        // Reading renderer.material gives this renderer its own material instance.
        Color color = m_CurrentZoom.m_Renderer.material.color;

        // NONE leaves the alpha as it was.
        switch (m_CurrentZoom.m_BlurType)
        {
            case eZoomBlurState.IN:
                color.a = ratio;
                break;
            case eZoomBlurState.OUT:
                color.a = 1.0f - ratio;
                break;
        }

        m_CurrentZoom.m_Renderer.material.color = color;
    }
}
