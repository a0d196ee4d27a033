/*
 * Handles touches on a placed sticker by observing its TransformableController. Touch start pauses
 * and resets the sticker's random animation. Movement dims the clipping mask. Touch end either
 * plays the drop sound or, when the sticker no longer overlaps the lunchbox shape, removes it.
 * m_SFXTouchEnd and m_LunchboxManager are assigned by CustomStickerOnStageManager.AddSticker when
 * it wires the sticker.
 */
using TelraTia.Extensions;

using System.Collections.Generic;
using UnityEngine;

public class StickerTouchBehaviour : SubjectObserver
{
    public AudioClip m_SFXTouchEnd;
    public LunchboxManager m_LunchboxManager;

    private PlayAnimationRandomly m_PlayAnimationRandomly;
    private TransformableController m_TransformableController;
    private PolygonCollider2D m_StickerCollider;
    private WorldSpaceMask m_WorldSpaceMask;

    public  PolygonCollider2D StickerCollider
    {
        get
        {
            return m_StickerCollider;
        }
    }

    protected override void Start()
    {
        // Creates the subject list so it is not null when base.Start runs.
        if (null == m_SubjectsList)
        {
            m_SubjectsList = new List<Subject>();
        }

        base.Start();
        m_PlayAnimationRandomly = GetComponentInChildren<PlayAnimationRandomly>();
        m_StickerCollider = GetComponentInChildren<PolygonCollider2D>();
        m_TransformableController = GetComponent<TransformableController>();
        m_WorldSpaceMask = GetComponentInChildren<WorldSpaceMask>();

        // Registration needs both components, so OnNotify only hears from this controller when
        // m_PlayAnimationRandomly exists, and the cases below can use it unchecked.
        if (null != m_PlayAnimationRandomly && null != m_TransformableController)
        {
            m_TransformableController.RegisterObserver(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (null != m_PlayAnimationRandomly && null != m_TransformableController)
        {
            m_TransformableController.UnregisterObserver(this);
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is TransformableController)
        {
            // args must be a boxed TouchStates; an argument of any other type throws
            // InvalidCastException on this unboxing cast.
            TransformableController.TouchStates touchState = (TransformableController.TouchStates)args;
            switch (touchState)
            {
                case TransformableController.TouchStates.TouchStart:
                    m_PlayAnimationRandomly.IsPaused = true;
                    m_PlayAnimationRandomly.StopAnimation();
                    // Also stops any iTween running on this object, such as a rotation or scale
                    // still in progress.
                    iTween.Stop(gameObject);
                    break;

                case TransformableController.TouchStates.TouchMove:
                    if (null != m_WorldSpaceMask)
                    {
                        // Only the first WorldSpaceMask under the sticker is dimmed to 0.2; other
                        // parts keep their alpha.
                        m_WorldSpaceMask.SetAlpha(0.2f);
                    }
                    break;

                case TransformableController.TouchStates.TouchEnd:
                    m_PlayAnimationRandomly.IsPaused = false;
                    // A sticker dropped off the lunchbox is removed from the stage manager and
                    // then from the sticker layer.
                    if (this.IsInsideLunchboxShape())
                    {
                        if (m_SFXTouchEnd != null)
                        {
                            AudioManager.Instance.PlaySFX(m_SFXTouchEnd);
                        }
                    }
                    else
                    {
                        StickerOnStageManager.Instance.RemoveSticker(this.gameObject);
                        m_LunchboxManager.StickerLayer.RemoveSticker(this.gameObject);
                    }
                    break;
            }
        }
    }

    public bool IsInsideLunchboxShape()
    {
        // Tests overlap between the sticker's first PolygonCollider2D and the shape layer's
        // sticker collider.
        return m_StickerCollider.IsCollidingWithPolygon(m_LunchboxManager.ShapeLayer.StickerCollider);
    }
}
