/*
 * Drives one lunchbox prefab: it plays the open and close animations and reports their progress
 * and end through delegates polled in Update. It also routes latch-button presses to a delegate
 * supplied by the caller, and looks up each shape's position and scale in a static table keyed by
 * lunchbox name. Awake prepares the animation and its events; Initialize, called by ShapeLayer
 * after instantiation, links the owning LunchboxManager, which GetShapeScale, GetShapePosition and
 * TransferLayers all read. TransferLayers moves the manager's sticker, drawing and background
 * layers under this prefab's mask object, and the gallery methods put copies of a saved item's
 * textures on the SelneRen renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class LunchboxShape : Observer
{
    private const string START_ANIMATION_NAME = "Close";
    private const string SFX_OPEN = "GeneralFeedback/SELNEREN_MainMenu_LunchboxOpened";
    private const string SFX_CLOSE = "GeneralFeedback/SELNEREN_MainMenu_LunchboxClosed";

    public delegate void OnAnimationEnd();
	public delegate void OnAnimationUpdate();
    public delegate void OnLatchPress();

    /// <summary>
    /// Pairs the position and scale used in the full customization view with those used in the
    /// zoomed view.
    /// </summary>
    private struct LunchBoxAnchors
    {
        public PositionScale m_FullViewCustomizationAnchor;
        public PositionScale m_ZoomedViewCustomizationAnchor;

        public LunchBoxAnchors(PositionScale fullViewCustomizationAnchor, PositionScale zoomedViewCustomizationAnchor)
        {
            m_FullViewCustomizationAnchor = fullViewCustomizationAnchor;
            m_ZoomedViewCustomizationAnchor = zoomedViewCustomizationAnchor;
        }
    }

    private struct PositionScale
    {
        public Vector3 m_Position;
        public Vector3 m_LocalScale;

        public PositionScale(Vector3 position, Vector3 localScale)
        {
            m_Position = position;
            m_LocalScale = localScale;
        }
    }

    /// <summary>
    /// Filled once by the static constructor; keys must match ShapeLayer.LunchboxName, since
    /// unknown names fall back to defaults in GetShapeScale and GetShapePosition.
    /// </summary>
    private static readonly Dictionary<string, LunchBoxAnchors> LUNCH_BOX_ANCHORS;

    [SerializeField]
    private Animation m_LunchboxAnimation;

    /// <summary>
    /// Name passed to GameObject.Find in TransferLayers; Find returns only active objects, so only
    /// an active object with this name can receive the layers.
    /// </summary>
    [SerializeField]
    private string m_AnimationParentNullMaskName = "NullMask";

    [SerializeField]
    private string m_AnimationOpenClipName = "Open";
    /// <summary>
    /// Time into the open clip at which the LunchboxOpening event added in Awake fires; the close
    /// time below does the same for LunchboxClosing.
    /// </summary>
    [SerializeField]
    private float m_AnimationOpenDisappearTime = 0.283f;
    [SerializeField]
    private string m_AnimationCloseClipName = "Close";
    [SerializeField]
    private float m_AnimationCloseDisappearTime = 0.367f;

    [SerializeField]
    private Transform m_StickerOnTapPosition;

    [SerializeField]
    private PolygonCollider2D m_StickerCollider;

    [SerializeField]
    private UIButton m_LatchButton;
    [SerializeField]
    private LunchboxLineHintArrow m_LatchHint;

    [SerializeField]
    private Transform m_MaskScalingTransform;

    [SerializeField]
    private SelneRen m_SelneRenTextures;

    [SerializeField]
    private GameObject m_GradientTexture;

    /// <summary>
    /// Set by OpenLunchbox and CloseLunchbox and cleared by Update once the clip stops; while it is
    /// set, latch presses are ignored in OnNotify.
    /// </summary>
    private bool m_AnimationPlaying;

    /// <summary>
    /// Callbacks for the current animation only; a new open or close call replaces them, so earlier
    /// callbacks are dropped without being called.
    /// </summary>
    private OnAnimationEnd AnimationEndDelegate;
	private OnAnimationUpdate AnimationUpdateDelegate;

    private LunchboxManager m_LunchboxManagerParent;

    private OnLatchPress LatchPressDelegate;

    /// <summary>
    /// The instantiated texture copies now shown on the SelneRen renderers, kept so ShowTextureCopy
    /// can destroy each one before showing its replacement.
    /// </summary>
    private Texture m_SurfaceTextureCopy;
    private Texture m_StickerTextureCopy;
    private Texture m_GlitterTextureCopy;

    public Transform StickerOnTapPosition
    {
        get { return m_StickerOnTapPosition; }
    }

    public PolygonCollider2D StickerCollider
    {
        get { return m_StickerCollider; }
    }

    public LunchboxLineHintArrow LatchHint
    {
        get { return m_LatchHint;}
    }

    public Transform MaskScalingTransform
    {
        get { return m_MaskScalingTransform; }
    }

    public SelneRen SelneRenTextures
    {
        get { return m_SelneRenTextures; }
    }

    public Animation LunchboxAnimation
    {
        get { return m_LunchboxAnimation; }
    }

    static LunchboxShape() 
    {
        Dictionary<string, LunchBoxAnchors> lunchBoxAnchors = new Dictionary<string, LunchBoxAnchors>();

        // For example, GetShapeScale(true) for "Lunchbox2" returns (0.75, 0.75, 1) and
        // GetShapeScale(false) returns (0.84, 0.84, 1); in every entry the zoomed scale is larger
        // than the full-view scale.
        lunchBoxAnchors.Add("Lunchbox1", new LunchBoxAnchors(new PositionScale(new Vector3(0, 110, 0), new Vector3(0.81f, 0.81f, 1)), new PositionScale(new Vector3(0, 110, 0), new Vector3(0.89f, 0.89f, 1))));
        lunchBoxAnchors.Add("Lunchbox2", new LunchBoxAnchors(new PositionScale(new Vector3(0, 67, 0), new Vector3(0.75f, 0.75f, 1)), new PositionScale(new Vector3(0, 65, 0), new Vector3(0.84f, 0.84f, 1))));
        lunchBoxAnchors.Add("Lunchbox3", new LunchBoxAnchors(new PositionScale(new Vector3(0, 104, 0), new Vector3(0.8f, 0.8f, 1)), new PositionScale(new Vector3(0, 104, 0), new Vector3(0.94f, 0.94f, 1))));
        lunchBoxAnchors.Add("Lunchbox4", new LunchBoxAnchors(new PositionScale(new Vector3(0, 115, 0), new Vector3(0.82f, 0.82f, 1)), new PositionScale(new Vector3(0, 115, 0), new Vector3(0.93f, 0.93f, 1))));
        lunchBoxAnchors.Add("Lunchbox5", new LunchBoxAnchors(new PositionScale(new Vector3(0, 152, 0), new Vector3(0.69f, 0.69f, 1)), new PositionScale(new Vector3(0, 152, 0), new Vector3(0.88f, 0.88f, 1))));
        lunchBoxAnchors.Add("Lunchbox6", new LunchBoxAnchors(new PositionScale(new Vector3(0, 67, 0), new Vector3(0.75f, 0.75f, 1)), new PositionScale(new Vector3(0, 67, 0), new Vector3(0.84f, 0.84f, 1))));

        LUNCH_BOX_ANCHORS = lunchBoxAnchors;
    }

    private void Awake()
    {
        // Puts the lunchbox in the closed pose before anything else plays.
        ResetAnimation();
        // The events component is added here and only fetched in Initialize, so Awake must run
        // before Initialize for the manager link to be set on it.
        LunchboxAnimationEvents lunchaboxEvents = m_LunchboxAnimation.gameObject.AddComponent<LunchboxAnimationEvents>();
        if( null != lunchaboxEvents)
        {
            lunchaboxEvents.m_SelneRen = m_SelneRenTextures;
            lunchaboxEvents.m_LunchBoxGradient = m_GradientTexture;
        }

        // Unity sends these events by function name to the components on the Animation's
        // GameObject, which includes the one added above.
        AnimationClip openCilp = m_LunchboxAnimation.GetClip(m_AnimationOpenClipName);
        AnimationEvent openEvent = new AnimationEvent();
        openEvent.functionName = "LunchboxOpening";
        openEvent.time = m_AnimationOpenDisappearTime;

        AnimationClip closingCilp = m_LunchboxAnimation.GetClip(m_AnimationCloseClipName);
        AnimationEvent closingEvent = new AnimationEvent();
        closingEvent.functionName = "LunchboxClosing";
        closingEvent.time = m_AnimationCloseDisappearTime;
        
        openCilp.AddEvent(openEvent);
        closingCilp.AddEvent(closingEvent);
    }

    private void Update()
    {
        // While paused, neither the end nor the update delegate is called, so completion is
        // reported on the first unpaused frame.
        if (PauseManager.Instance.IsPaused) return;

        if (m_AnimationPlaying)
        {
            // Completion is detected by polling. The first frame on which the Animation reports it
            // has stopped ends the run, calls the end delegate once and clears both delegates; on
            // frames while it is still playing, the update delegate runs instead.
            if (!m_LunchboxAnimation.isPlaying)
            {
                m_AnimationPlaying = false;
                if (AnimationEndDelegate != null)
                {
                    AnimationEndDelegate();
                    AnimationEndDelegate = null;
					AnimationUpdateDelegate = null;
                }
            }
            else if (AnimationUpdateDelegate != null)
            {
				AnimationUpdateDelegate();
            }
        }
    }

    public void Initialize(LunchboxManager lunchboxManagerParent)
    {
        m_LunchboxManagerParent = lunchboxManagerParent;

        LunchboxAnimationEvents lunchaboxEvents = m_LunchboxAnimation.gameObject.GetComponent<LunchboxAnimationEvents>();
        if (null != lunchaboxEvents)
        {
            lunchaboxEvents.m_LunchBoxManager = m_LunchboxManagerParent;
            lunchaboxEvents.m_LunchBoxGradient = m_GradientTexture;
        }

        // The textures stay hidden until EnableAndScaleTextures activates them.
        if (null != m_SelneRenTextures)
        {
            m_SelneRenTextures.gameObject.SetActive(false);
        }
    }

    public void ResetAnimation()
    {
        m_LunchboxAnimation.Play(START_ANIMATION_NAME);
        // Jumping to the clip's length leaves it on its last frame, so the closed pose is shown at
        // once instead of animating.
        m_LunchboxAnimation[START_ANIMATION_NAME].time = m_LunchboxAnimation[START_ANIMATION_NAME].length;
    }

    public void EnableLatchButton(bool enable = true, OnLatchPress LatchPress = null)
    {
        m_LatchButton.m_IsEnabled = enable;
        // Passing no delegate clears the stored one, so later presses do nothing until a new one
        // is given.
        LatchPressDelegate = LatchPress;
    }

    public void EnableLunchboxButtons(bool enable = true)
    {
        // Calls without a delegate, so enabling through here also drops any latch callback set
        // earlier.
        EnableLatchButton(enable);
    }

    public Vector3 GetShapeScale(bool forFullView)
    {
        // Requires Initialize to have set the manager. An empty name, or one missing from the
        // table, logs a warning and yields Vector3.one, which leaves the scale unchanged.
        if (false == string.IsNullOrEmpty(m_LunchboxManagerParent.ShapeLayer.LunchboxName) &&
            LUNCH_BOX_ANCHORS.ContainsKey(m_LunchboxManagerParent.ShapeLayer.LunchboxName))
        {
            if (forFullView)
            {
                LunchBoxAnchors lunchBoxAnchors = LUNCH_BOX_ANCHORS[m_LunchboxManagerParent.ShapeLayer.LunchboxName];

                return lunchBoxAnchors.m_FullViewCustomizationAnchor.m_LocalScale;
            }

            LunchBoxAnchors zoomedViewAnchors = LUNCH_BOX_ANCHORS[m_LunchboxManagerParent.ShapeLayer.LunchboxName];

            return zoomedViewAnchors.m_ZoomedViewCustomizationAnchor.m_LocalScale;
        }
        else
        {
            Debug.LogWarning("LunchboxName is undefined.");
        }

        return Vector3.one;
    }

    public Vector3 GetShapePosition(bool forFullView)
    {
        // Same lookup as GetShapeScale, but the fallback is Vector3.zero; for an unknown name,
        // ShapeLayer therefore places the manager at the world origin.
        if (false == string.IsNullOrEmpty(m_LunchboxManagerParent.ShapeLayer.LunchboxName) &&
            LUNCH_BOX_ANCHORS.ContainsKey(m_LunchboxManagerParent.ShapeLayer.LunchboxName))
        {
            if (forFullView)
            {
                LunchBoxAnchors lunchBoxAnchors = LUNCH_BOX_ANCHORS[m_LunchboxManagerParent.ShapeLayer.LunchboxName];

                return lunchBoxAnchors.m_FullViewCustomizationAnchor.m_Position;
            }

            LunchBoxAnchors zoomedViewAnchors = LUNCH_BOX_ANCHORS[m_LunchboxManagerParent.ShapeLayer.LunchboxName];

            return zoomedViewAnchors.m_ZoomedViewCustomizationAnchor.m_Position;
        }
        else
        {
            Debug.LogWarning("LunchboxName is undefined.");
        }

        return Vector3.zero;
    }

    public void TransferLayers()
    {
        // Only an active object can be found, which is why ShapeLayer deactivates the previous
        // shape before the new one takes the layers. If nothing is found, the layers stay where
        // they are.
        GameObject maskNull = GameObject.Find(m_AnimationParentNullMaskName);
        if (null != maskNull)
        {
            Transform newParent = maskNull.transform;

            ReparentGameObject(m_LunchboxManagerParent.StickerLayer.gameObject, newParent);
            ReparentGameObject(m_LunchboxManagerParent.DrawingLayer.gameObject, newParent);
            ReparentGameObject(m_LunchboxManagerParent.BackgroundLayer.gameObject, newParent);
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Latch presses are ignored while an open or close animation is running, and when the
        // subject is anything but this shape's latch button.
        if (!m_AnimationPlaying && m_LatchButton == subject && m_LatchButton.IsFired(subject, args) && LatchPressDelegate != null)
        {
            LatchPressDelegate();
        }
    }

    public void OpenLunchbox(OnAnimationEnd AnimationEnd = null, OnAnimationUpdate AnimationUpdate = null)
    {
        AnimationEndDelegate = AnimationEnd;
        AnimationUpdateDelegate = AnimationUpdate;
        m_AnimationPlaying = true;
        AudioManager.Instance.PlaySFX(SFX_OPEN, false, 0f);
        m_LunchboxAnimation.Play(m_AnimationOpenClipName);
    }

    public void CloseLunchbox(OnAnimationEnd AnimationEnd = null, OnAnimationUpdate AnimationUpdate = null)
    {
        AnimationEndDelegate = AnimationEnd;
        AnimationUpdateDelegate = AnimationUpdate;
        m_AnimationPlaying = true;
        AudioManager.Instance.PlaySFX(SFX_CLOSE, false, 0f);
        m_LunchboxAnimation.Play(m_AnimationCloseClipName);
    }

    public void ApplySurfaceAndGlitterTexturesFromGalleryIndex(int index)
    {
        GalleryItemData galleryItem = null;
        // A negative index or an empty gallery leaves the item null, and
        // ApplySurfaceAndGlitterTextures then does nothing.
        if (GalleryItemManager.Instance.GalleryItems.Count > 0 && index >= 0)
        {
            galleryItem = GalleryItemManager.Instance.GetGalleryItem(index);
        }

        ApplySurfaceAndGlitterTextures(galleryItem);
    }

    public void ApplyLastSurfaceAndGlitterTextures()
    {
        GalleryItemData galleryItem = null;
        if (GalleryItemManager.Instance.GalleryItems.Count > 0)
        {
            // The newest item is taken as the last in the list; with three items, that is index 2.
            int pictureIndex = GalleryItemManager.Instance.GalleryItems.Count - 1;
            galleryItem = GalleryItemManager.Instance.GetGalleryItem(pictureIndex);
        }
        
        ApplySurfaceAndGlitterTextures(galleryItem);
    }

    public void ApplySurfaceAndGlitterTextures(GalleryItemData item)
    {
        // Each texture is applied only when the item has it, and the sticker texture also needs
        // the sticker renderer to exist. All copies are made before CleanItem is called on the
        // item.
        if (item != null)
        {
            if (null != item.FullResolutionTexture)
            {
                ShowTextureCopy(m_SelneRenTextures.SurfaceTexture, item.FullResolutionTexture, ref m_SurfaceTextureCopy);
            }

            if ( (null != item.FullResolutionStickerTexture) && (null != m_SelneRenTextures.SurfaceTextureStickers))
            {
                ShowTextureCopy(m_SelneRenTextures.SurfaceTextureStickers, item.FullResolutionStickerTexture, ref m_StickerTextureCopy);
            }

            if (null != item.FullResolutionGlitter)
            {
                ShowTextureCopy(m_SelneRenTextures.GlitterTexture, item.FullResolutionGlitter, ref m_GlitterTextureCopy);
            }
            item.CleanItem();
        }   
    }

    /// <summary>
    /// Shows a copy of the texture on the renderer, destroying the copy shown there before.
    /// </summary>
    private void ShowTextureCopy(Renderer textureRenderer, Texture texture, ref Texture shownCopy)
    {
        // Destroying the previous copy first keeps one live copy per renderer rather than one per
        // call. The new copy is stored back through the ref so the next call can destroy it.
        if (null != shownCopy) Destroy(shownCopy);
        shownCopy = Instantiate(texture) as Texture;
        textureRenderer.material.SetTexture("_MainTex", shownCopy);
    }

    public void EnableAndScaleTextures(SelneRen.eMaskType maskType, bool enabled = true)
    {
        // The mask type is set and SetMaskSize is run before the object is shown or hidden.
        m_SelneRenTextures.m_MaskType = maskType;
        m_SelneRenTextures.SetMaskSize();

        m_SelneRenTextures.gameObject.SetActive(enabled);
    }


    private void ReparentGameObject(GameObject objectToReparent, Transform newParent)
    {
        // Local scale and position are read before reparenting and written back afterwards, so the
        // layer keeps the same local values under its new parent as it had under the old one.
        Vector3 localScale = Vector3.one;
        Vector3 localPosition = Vector3.zero;

        localScale = objectToReparent.transform.localScale;
        localPosition = objectToReparent.transform.localPosition;

        objectToReparent.transform.parent = newParent;
        objectToReparent.transform.localScale = localScale;
        objectToReparent.transform.localPosition = localPosition;
    }
}
