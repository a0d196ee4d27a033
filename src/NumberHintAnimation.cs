/*
 * Shows one of four number hints with a sparkle effect, then hides them all again. ShowAnimation
 * picks the number for an angle, moves the sparkles beside it and starts an iTween punch-scale on
 * the sparkles. When that tween finishes, iTween calls OnNumberAnimationCompleted by name, which
 * fires the m_OnNumberAnimationOver delegate and then hides the number and sparkles. Start hides
 * everything first, so m_Numbers and m_Sparkles must be assigned in the scene before it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NumberHintAnimation : MonoBehaviour
{
    #region Delegate
    public delegate void OnAnimCompleted();
    #endregion // Delegate

    #region Constants
    private const float PUNCH_AMOUNT = 1f;
    #endregion //Constants
    #region Members
    public OnAnimCompleted m_OnNumberAnimationOver;
    public List<GameObject> m_Numbers;
    public GameObject m_Sparkles;

    public HintArrowPointing.BakingTimerAngle m_AnimatedNumber;

    /// <summary>
    /// Sparkle local positions, one for each angle; ShowAnimation copies the matching one onto
    /// m_Sparkles.
    /// </summary>
    private Vector3 m_FifteenDegreesPosition = new Vector3(124f, 103f, -1f);
    private Vector3 m_FortyFiveDegreesPosition = new Vector3(-124f, 103f, -1f);
    private Vector3 m_ThirtyDegreesPosition = new Vector3(0f, 0f, -1f);
    private Vector3 m_SixtyDegreesPosition = new Vector3(0f, 244f, -1f);
    #endregion // Members

    #region MonoBehaviour Functions
    // Use this for initialization
    private void Start()
    {
        HideItems();
    }

    private void OnDestroy()
    {
        if (m_Numbers != null)
            m_Numbers.Clear();
        m_Numbers = null;
    }
    #endregion // MonoBehaviour Functions
    #region Functions
    /// <summary>
    /// The float is truncated to int before the enum cast, so 2.7 is treated as 2. Each angle turns
    /// on its own element of m_Numbers, indices 0 to 3, so the list needs at least four entries.
    /// For NONE or any value outside the cases, no number changes and the sparkles keep their last
    /// position. They are still toggled and punched.
    /// </summary>
    public void ShowAnimation(float number, bool activate = true)
    {
        switch ((HintArrowPointing.BakingTimerAngle)((int)number))
        {
            case HintArrowPointing.BakingTimerAngle.NONE:
                break;
            case HintArrowPointing.BakingTimerAngle.FIFTEEN_DEGREES:
                m_Numbers[0].SetActive(activate);
                m_Sparkles.transform.localPosition = m_FifteenDegreesPosition;
                break;
            case HintArrowPointing.BakingTimerAngle.THIRTY_DEGREES:
                m_Numbers[1].SetActive(activate);
                m_Sparkles.transform.localPosition = m_ThirtyDegreesPosition;
                break;
            case HintArrowPointing.BakingTimerAngle.FORTYFIVE_DEGREES:
                m_Numbers[2].SetActive(activate);
                m_Sparkles.transform.localPosition = m_FortyFiveDegreesPosition;
                break;
            case HintArrowPointing.BakingTimerAngle.SIXTY_DEGREES:
                m_Numbers[3].SetActive(activate);
                m_Sparkles.transform.localPosition = m_SixtyDegreesPosition;
                break;
        }
        // The punch runs even when activate is false.
        m_Sparkles.SetActive(activate);
        PunchScale(0.6f);
    }

    private void PunchScale(float duration)
    {
        // Z is 0, so only the width and height are punched.
        Vector3 punchScale = new Vector3(PUNCH_AMOUNT, PUNCH_AMOUNT, 0f);
        iTween.PunchScale(m_Sparkles, new System.Collections.Hashtable
                        {
                            { "amount", punchScale },
                            { "time", duration },
                            { "easetype", iTween.EaseType.linear },
                            { "oncomplete", "OnNumberAnimationCompleted" },
                            { "oncompletetarget", gameObject }
                        });
    }

    public void OnNumberAnimationCompleted()
    {
        // The listener runs before HideItems, so the number and sparkles are still visible while
        // it runs.
        if (m_OnNumberAnimationOver != null)
            m_OnNumberAnimationOver();
        HideItems();
    }

    private void HideItems()
    {
        m_Numbers.ForEach(c =>
        {
            if (c.activeInHierarchy)
                c.SetActive(false);
        });
        if (m_Sparkles.activeInHierarchy)
            m_Sparkles.SetActive(false);
    }
    #endregion // Functions
}
