// Stand-in for the studio framework's InterpolationAnimation: moves, turns and scales an object to a target over a duration on the engine's frames, with easing, then raises its completion delegate.
using UnityEngine;

public class InterpolationAnimation : MonoBehaviour
{
    public enum EaseInOutType
    {
        Linear,
        Quad,
        Expo,
        QuadEaseOut
    }

    public delegate void InterpolationCompleteDelegate(GameObject interpolatedObject);

    public InterpolationCompleteDelegate m_InterpolationCompleteDelegate;

    /// <summary>When set, the targets are local position, local angles and local scale; otherwise world position and angles.</summary>
    public bool _IsLocal;

    private Vector3 m_TargetPosition;
    private Quaternion m_TargetRotation;
    private Vector3 m_TargetScale;
    private Vector3 m_StartPosition;
    private Quaternion m_StartRotation;
    private Vector3 m_StartScale;
    private float m_Duration;
    private float m_Time;
    private EaseInOutType m_EaseType;
    private bool m_DestroyOnComplete;
    private bool m_IsAnimating;

    /// <summary>
    /// Adds an interpolation to the object, to start with StartAnimation. With destroyOnComplete the component
    /// removes itself once finished.
    /// </summary>
    public static InterpolationAnimation InterpolateObject(GameObject objectToInterpolate, Vector3 position, Vector3 eulerAngles, Vector3 scale,
        float duration, EaseInOutType easeType, InterpolationCompleteDelegate onComplete, bool destroyOnComplete = false)
    {
        InterpolationAnimation animation = objectToInterpolate.AddComponent<InterpolationAnimation>();
        animation.m_TargetPosition = position;
        animation.m_TargetRotation = Quaternion.Euler(eulerAngles);
        animation.m_TargetScale = scale;
        animation.m_Duration = duration;
        animation.m_EaseType = easeType;
        animation.m_InterpolationCompleteDelegate = onComplete;
        animation.m_DestroyOnComplete = destroyOnComplete;
        return animation;
    }

    /// <summary>The eased ratio (0 to 1) of <paramref name="current"/> between <paramref name="start"/> and <paramref name="end"/>.</summary>
    public static float GetInterpolationRatio(float start, float end, float current, EaseInOutType easeType)
    {
        float t = end > start ? Mathf.Clamp01((current - start) / (end - start)) : 1f;
        switch (easeType)
        {
            case EaseInOutType.Quad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseInOutType.Expo:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case EaseInOutType.QuadEaseOut:
                return 1f - (1f - t) * (1f - t);
            default:
                return t;
        }
    }

    /// <summary>Starts from where the object is now.</summary>
    public void StartAnimation()
    {
        Transform t = transform;
        m_StartPosition = _IsLocal ? t.localPosition : t.position;
        m_StartRotation = _IsLocal ? t.localRotation : t.rotation;
        m_StartScale = t.localScale;
        m_Time = 0f;
        m_IsAnimating = true;
    }

    /// <summary>Stops where the object is, without raising the completion delegate; with destroy the component is removed.</summary>
    public void StopAnimation(bool destroy)
    {
        m_IsAnimating = false;
        if (destroy)
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        if (!m_IsAnimating)
        {
            return;
        }
        m_Time += Time.deltaTime;
        Apply(GetInterpolationRatio(0f, m_Duration, m_Time, m_EaseType));
        if (m_Time < m_Duration)
        {
            return;
        }
        m_IsAnimating = false;
        if (m_DestroyOnComplete)
        {
            Destroy(this);
        }
        if (m_InterpolationCompleteDelegate != null)
        {
            m_InterpolationCompleteDelegate(gameObject);
        }
    }

    private void Apply(float ratio)
    {
        Transform t = transform;
        Vector3 position = Vector3.Lerp(m_StartPosition, m_TargetPosition, ratio);
        Quaternion rotation = Quaternion.Slerp(m_StartRotation, m_TargetRotation, ratio);
        if (_IsLocal)
        {
            t.localPosition = position;
            t.localRotation = rotation;
        }
        else
        {
            t.position = position;
            t.rotation = rotation;
        }
        t.localScale = Vector3.Lerp(m_StartScale, m_TargetScale, ratio);
    }
}
