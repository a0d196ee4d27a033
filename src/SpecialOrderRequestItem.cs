/*
 * Displays one special-order request as an icon with a completion star. UpdateRequest stores the
 * type and value, shows the star when the request is accomplished and loads the icon sprite from
 * an atlas under SpriteCollections/Tray/Icons/. The string overload can also shrink the icon to
 * fit a cell. ResizeToFit records the fitted scale, and Update pulses the icon around that scale
 * until a set number of pulses ends or StopPulsing is called.
 */
using UnityEngine;

public class SpecialOrderRequestItem : MonoBehaviour
{
    private const float PULSE_SIN_VELOCITY = 5.0f;
    private const float MIN_PULSE_SCALE = 0.8f;
    protected const string SPRITE_DATA_PATH_PREFIX = "SpriteCollections/Tray/Icons/";

    public BudgeSprite m_CompletionStar;
    public GameObject m_RequestIcon;
    protected bool m_PreviousAccomplishedStatus = false;

    private bool m_IsPulsing = false;
    private float m_CurrentPulseVelocity = 0.0f;
    private int m_NumPulses = 0;
    /// <summary>
    /// Pulse amplitude: the icon's x and y scale swing by up to 0.05 around m_InitialScale, and z
    /// is left alone.
    /// </summary>
    private readonly Vector3 PULSE_SCALE = new Vector3(0.05f, 0.05f, 0.05f);
    protected Vector3 m_InitialScale = Vector3.one;

    public string RequestType { get; set; }
    public string RequestValue { get; set; }

    private void Update()
    {
        if (m_IsPulsing)
        {
            // This field adds up Time.deltaTime, so it holds the seconds since StartPulsing.
            // Multiplied by 5 it gives the sine angle, which makes one pulse about every 1.26
            // seconds.
            m_CurrentPulseVelocity += Time.deltaTime;

            float sinRad = m_CurrentPulseVelocity * PULSE_SIN_VELOCITY;

            if (m_NumPulses > 0)
            {
                // If we have a finite number of pulses, wait for ALL pulses of this sine wave to complete
                float totalPulseRad = m_NumPulses * 2.0f * Mathf.PI;
                // Pulsing stops only after whole sine cycles: 3 pulses end at 6π radians, about
                // 3.77 seconds, and StopPulsing then restores the scale. A count of 0 pulses until
                // StopPulsing is called.
                if (sinRad >= totalPulseRad)
                {
                    StopPulsing();
                    return;
                }
            }

            float sinVelocity = Mathf.Sin(sinRad);

            Vector3 pulseScale = m_InitialScale + PULSE_SCALE * sinVelocity;
            m_RequestIcon.transform.localScale = new Vector3(pulseScale.x, pulseScale.y, m_RequestIcon.transform.localScale.z);
        }
    }

    public virtual void UpdateRequest(string requestType, string requestValue, string iconPath, bool isAccomplished, Vector2 cellSize, bool resize = true)
    {
        RequestType = requestType;
        RequestValue = requestValue;

        // The hook fires only when the status differs from the previous call's, so repeated
        // updates with the same value do not trigger it again.
        if (m_PreviousAccomplishedStatus != isAccomplished)
        {
            OnAccomplishedStatusChanged(isAccomplished);
            m_PreviousAccomplishedStatus = isAccomplished;
        }

        gameObject.SetActive(true);
        ActivateCompletion(isAccomplished);

        // The sprite is swapped only when type and value are non-null and the icon object is
        // active.
        if (requestType != null && requestValue != null && m_RequestIcon.activeSelf)
        {
            SetSprite(requestType, requestValue, iconPath, resize, cellSize);
        }
    }

    /// <summary>
    /// This overload sets the star directly and swaps the sprite without resizing. It does not
    /// update m_PreviousAccomplishedStatus or call OnAccomplishedStatusChanged.
    /// </summary>
    public virtual void UpdateRequest(SpecialOrderRequest request)
    {
        RequestType = request.RequestType;
        RequestValue = request.RequestValue;

        gameObject.SetActive(true);

        if (m_CompletionStar != null)
            m_CompletionStar.gameObject.SetActive(request.IsAccomplished);

        if (request != null && m_RequestIcon.activeSelf)
        {
            BudgeSprite sprite = m_RequestIcon.GetComponent<BudgeSprite>();

            if (sprite != null)
            {
                BudgeSpriteAtlasData atlasData = Resources.Load(SPRITE_DATA_PATH_PREFIX + request.IconPath, typeof(BudgeSpriteAtlasData)) as BudgeSpriteAtlasData;
                sprite.SwitchCollectionAndSprite(atlasData, request.RequestValue);
            }
        }
    }

    public void StartPulsing(int numPulses = 0)
    {
        // A count of 0 means the pulse never ends on its own. Restarting resets the elapsed time,
        // so the wave begins again at zero.
        m_NumPulses = numPulses;

        m_CurrentPulseVelocity = 0;
        m_IsPulsing = true;
    }

    public void StopPulsing()
    {
        m_IsPulsing = false;

        if (m_RequestIcon != null)
            m_RequestIcon.transform.localScale = new Vector3(m_InitialScale.x, m_InitialScale.y, m_RequestIcon.transform.localScale.z);
    }

    public virtual void ResizeToFit(GameObject objectToResize, Vector2 cellSize)
    {
        // The scale is reset to one first so the measured size is the unscaled size and repeated
        // calls do not compound.
        objectToResize.transform.localScale = Vector3.one;
        Vector2 newScale = GetNewScale(objectToResize, cellSize);
        objectToResize.transform.localScale = new Vector3(newScale.x, Mathf.Abs(newScale.y), objectToResize.transform.localScale.z);

        // Stored so pulsing and StopPulsing return to the fitted scale rather than to one.
        m_InitialScale = objectToResize.transform.localScale;
    }

    protected virtual void SetSprite(string requestType, string requestValue, string iconPath, bool resize, Vector2 cellSize)
    {
        BudgeSprite sprite = m_RequestIcon.GetComponent<BudgeSprite>();

        if (sprite != null)
        {
            // iconPath names the atlas under the icon prefix, and requestValue names the sprite
            // within it.
            BudgeSpriteAtlasData atlasData = Resources.Load(SPRITE_DATA_PATH_PREFIX + iconPath, typeof(BudgeSpriteAtlasData)) as BudgeSpriteAtlasData;
            sprite.SwitchCollectionAndSprite(atlasData, requestValue);

            if (resize)
                ResizeToFit(m_RequestIcon, cellSize);
        }
    }

    protected virtual void ActivateCompletion(bool isAccomplished)
    {
        if (m_CompletionStar != null)
            m_CompletionStar.gameObject.SetActive(isAccomplished);
    }

    protected Vector2 GetNewScale(GameObject objectToResize, Vector2 cellSize)
    {
        // Starting at 1 means the icon can only shrink. A 200 by 100 icon in a 100 by 100 cell
        // gets min(1, 0.5) = 0.5 on both axes, so its aspect ratio is kept.
        float scale = 1.0f;

        Vector2 dimensions = GetRendererSize(objectToResize);

        if (dimensions.x > cellSize.x)
            scale = Mathf.Min(scale, cellSize.x / dimensions.x);

        if (dimensions.y > cellSize.y)
            scale = Mathf.Min(scale, cellSize.y / dimensions.y);

        Vector2 returnValue = new Vector2(scale, scale);
        return returnValue;
    }

    // Override this if you need to make stuff happen when the accomplished status changes
    protected virtual void OnAccomplishedStatusChanged(bool isAccomplished)
    { }

    private Vector2 GetRendererSize(GameObject obj)
    {
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        // Includes inactive renderers and takes the union of their world bounds. Each renderer is
        // detached for the measurement and then put back under its original parent.
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);

        foreach (Renderer render in renderers)
        {
            Transform rendererParent = render.transform.parent;
            render.transform.parent = null;

            if (render.bounds.min.x < min.x)
                min.x = render.bounds.min.x;

            if (render.bounds.min.y < min.y)
                min.y = render.bounds.min.y;

            if (render.bounds.max.x > max.x)
                max.x = render.bounds.max.x;

            if (render.bounds.max.y > max.y)
                max.y = render.bounds.max.y;

            render.transform.parent = rendererParent;
        }

        Vector2 returnValue = new Vector2(max.x - min.x, max.y - min.y);
        return returnValue;
    }
}
