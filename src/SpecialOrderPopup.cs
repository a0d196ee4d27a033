/*
 * Runs the special-orders popup. At Start it rebuilds the scroll list and parks the container
 * above the y = orthographicSize line. The opening sequence then slides it down and the closing
 * sequence slides it back up, each over 0.6 seconds with quad easing. The touch blocker stays
 * active while the panel moves and is turned off only when opening finishes. The animation end
 * callbacks call OnViewOpened and OnViewClosed, so those run when a slide completes rather than
 * when it starts. Choosing an order loads its recipe through RecipeManager.
 */
using UnityEngine;


public class SpecialOrderPopup : View
{
    private const float TRANSITION_DURATION = 0.6f;
    private const string INTRO_VO_PATH = "SpecialOrders/SSBS_Orders01";
    private const string SPECIAL_ORDER_SEPARATOR_PREFAB_PATH = "Prefabs/GameScene/SpecialOrders/SpecialOrderSeparator";

    /// <summary>
    /// Active during transitions so input is blocked while the panel moves; OnViewOpened hides it
    /// and closing shows it again.
    /// </summary>
    public GameObject m_TouchBlockerAll;

    // All components refering to a special order goes into that container
    public GameObject m_SpecialOrdersContainer;

    public ScrollItemController m_ScrollItemController;
    public SpecialOrderScrollData m_ScrollData;
    public ScrollDataItem m_Header;

    // Audio
    public AudioClip m_OpenSFX = null;
    public AudioClip m_CloseSFX = null;

    protected override void Start()
    {
        base.Start();
        Initialize();
    }

    public void OnSpecialOrderChosen(SpecialOrder specialOrder)
    {
        RecipeManager.Instance.LoadRecipe(specialOrder.Recipe, null);
    }

    protected override void StartOpeningSequence()
    {
        float topPosition = GetTopPosition(m_SpecialOrdersContainer);

        Vector3 destination = m_SpecialOrdersContainer.transform.position;
        // Places the container's highest renderer edge at y = orthographicSize. With size 5,
        // position y 0 and top edge 3, the destination is 2, so that edge ends at 5.
        destination.y = CameraManager.Instance.MainCamera.orthographicSize - (topPosition - m_SpecialOrdersContainer.transform.position.y);

        InterpolationAnimation interpolationAnimation = InterpolationAnimation.InterpolateObject(m_SpecialOrdersContainer,
                                                                                                    destination,
                                                                                                    m_SpecialOrdersContainer.transform.eulerAngles,
                                                                                                    m_SpecialOrdersContainer.transform.localScale,
                                                                                                    TRANSITION_DURATION,
                                                                                                    InterpolationAnimation.EaseInOutType.Quad,
                                                                                                    OpeningTransitionEnded,
                                                                                                    true);
        // The destination is in world space, so the animation must not treat it as a local
        // position.
        interpolationAnimation._IsLocal = false;
        interpolationAnimation.StartAnimation();

        if (m_OpenSFX != null)
            AudioManager.Instance.PlaySFXatVolume(m_OpenSFX, 1f);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        if (m_TouchBlockerAll != null)
            m_TouchBlockerAll.SetActive(false);
    }

    protected override void StartClosingSequence()
    {
        // Cuts any intro voice-over still playing before the panel leaves.
        AudioManager.Instance.StopVOSFX();

        if (m_CloseSFX != null)
            AudioManager.Instance.PlaySFXatVolume(m_CloseSFX, 1f);

        if (m_ScrollItemController != null)
            m_ScrollItemController.StopAllCoroutines();

        if (m_TouchBlockerAll != null)
            m_TouchBlockerAll.SetActive(true);

        float bottomPosition = GetBottomPosition(m_SpecialOrdersContainer);

        Vector3 destination = m_SpecialOrdersContainer.transform.position;
        // Moves the lowest renderer edge to y = orthographicSize so the whole panel sits above
        // that line: size 5, y 0 and bottom -3 give a destination of 8.
        destination.y = CameraManager.Instance.MainCamera.orthographicSize + (m_SpecialOrdersContainer.transform.position.y - bottomPosition);

        InterpolationAnimation interpolationAnimation = InterpolationAnimation.InterpolateObject(m_SpecialOrdersContainer,
                                                                                                    destination,
                                                                                                    m_SpecialOrdersContainer.transform.eulerAngles,
                                                                                                    m_SpecialOrdersContainer.transform.localScale,
                                                                                                    TRANSITION_DURATION,
                                                                                                    InterpolationAnimation.EaseInOutType.Quad,
                                                                                                    ClosingTransitionEnded,
                                                                                                    true);
        interpolationAnimation._IsLocal = false;
        interpolationAnimation.StartAnimation();
    }

    private void Initialize()
    {
        AudioManager.Instance.StopVOSFX();

        if (m_TouchBlockerAll != null)
            m_TouchBlockerAll.SetActive(true);

        BuildSpecialOrderList();

        // The starting position is applied only when a FlowManager instance exists; otherwise the
        // container stays where the scene placed it.
        if (!FlowManager.IsInstanceNull)
        {
            float bottomPosition = GetBottomPosition(m_SpecialOrdersContainer);

            Vector3 tempPosition = m_SpecialOrdersContainer.transform.position;
            tempPosition.y = CameraManager.Instance.MainCamera.orthographicSize + (m_SpecialOrdersContainer.transform.position.y - bottomPosition);
            m_SpecialOrdersContainer.transform.position = tempPosition;
        }
    }

    private void OpeningTransitionEnded(GameObject animatedObj)
    {
        // OnViewOpened runs here, at the end of the slide, and hides the touch blocker; the intro
        // voice-over starts after it.
        OnViewOpened();
        AudioManager.Instance.PlayVOSFX(INTRO_VO_PATH);
    }

    private void ClosingTransitionEnded(GameObject animatedObj)
    {
        OnViewClosed();
    }

    private float GetBottomPosition(GameObject obj)
    {
        // Starts at float.MaxValue and keeps the lowest bounds.min.y among the active child
        // renderers; with no renderers it returns float.MaxValue.
        float returnValue = float.MaxValue;

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

        foreach (Renderer child in renderers)
        {
            if (child.bounds.min.y < returnValue)
                returnValue = child.bounds.min.y;
        }

        return returnValue;
    }

    private float GetTopPosition(GameObject obj)
    {
        // Mirrors GetBottomPosition: returns the highest bounds.max.y among the active child
        // renderers, or float.MinValue if there are none.
        float returnValue = float.MinValue;

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

        foreach (Renderer child in renderers)
        {
            if (child.bounds.max.y > returnValue)
                returnValue = child.bounds.max.y;
        }

        return returnValue;
    }

    private void BuildSpecialOrderList()
    {
        // Destroy The clones
        m_Header.transform.parent = m_ScrollData.transform;
        // The header is moved under the scroll data and activated because FeedComponentList
        // collects items with GetComponentsInChildren, which finds only active children.
        m_Header.gameObject.SetActive(true);

        foreach (ScrollDataItem data in m_ScrollData.m_ComponentList)
        {
            // DestroyImmediate removes the other items at once; a deferred Destroy would leave
            // them in the hierarchy, and the next call would collect them again.
            if (data != null && data != m_Header)
                Object.DestroyImmediate(data.gameObject);
        }

        m_ScrollData.FeedComponentList();
        // The controller is reset after the list is rebuilt so it works from the new items.
        m_ScrollItemController.ResetScrollController();
    }
}
