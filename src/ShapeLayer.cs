/*
 * Swaps the lunchbox shape. SwitchLunchboxShape records the new shape name, and CreateLunchbox
 * instantiates the matching prefab from Resources as a child of this layer. The new LunchboxShape
 * is initialized with the owning manager and then used to place the manager and scale this layer.
 * It takes over the other layers through TransferLayers, and the manager receives the shape and
 * sticker masks loaded under the same name.
 */
using UnityEngine;

public class ShapeLayer : LunchboxLayer
{
    private const string SHAPE_PATH = "Prefabs/LunchboxCustomization/LunchboxShapes/";
    private const string MASK_PATH = "Textures/Masks/LunchboxMasks/";
    private const string MASK_SUFFIX = "Mask";
    private const string STICKER_MASK_SUFFIX = "StickerMask";

    private LunchboxShape m_LunchboxShape;
    private PolygonCollider2D m_StickerCollider;

    [SerializeField]
    private AudioClip m_ShapeSelectedSFX;

    private string m_LunchboxName = string.Empty;

    public PolygonCollider2D StickerCollider
    {
        get { return m_StickerCollider; }
    }

    public LunchboxShape LunchboxShape
    {
        get { return m_LunchboxShape; }
    }

    public string LunchboxName
    {
        get { return m_LunchboxName; }
    }

    public void SwitchLunchboxShape(string newShapeID)
    {
        if (false == string.IsNullOrEmpty(newShapeID))
        {
            // Nothing happens for an empty ID, for the shape already shown, or for an ID that
            // GenericFunctions.IsRecipe accepts.
            if ((newShapeID != m_LunchboxName) && (!GenericFunctions.IsRecipe(newShapeID)))
            {
                if (null != m_ShapeSelectedSFX)
                {
                    AudioManager.Instance.PlaySFX(m_ShapeSelectedSFX);
                }
                GameObject oldShape = null;
                if (null != m_LunchboxShape)
                {
                    oldShape = m_LunchboxShape.gameObject;
                    // Inactive, so that the new shape's "NullMask" is the one that takes the layers.
                    oldShape.SetActive(false);
                }

                // The name must be set before CreateLunchbox, because it picks the prefab and
                // because GetShapePosition and GetShapeScale read it back through the manager's
                // ShapeLayer.
                m_LunchboxName = newShapeID;
                CreateLunchbox();

                // The old shape is destroyed only after the new shape's TransferLayers has had the
                // chance to move the layers out of it.
                GameObject.Destroy(oldShape);

                LunchboxManagerParent.OnShapeSet(GetShapeMask(), GetStickerMask());
            }                    
        }
    }

    public Texture2D GetShapeMask()
    {
        // For "Lunchbox2", this loads "Textures/Masks/LunchboxMasks/Lunchbox2Mask", and
        // GetStickerMask loads ".../Lunchbox2StickerMask"; a missing or non-texture asset gives
        // null.
        return Resources.Load(MASK_PATH + m_LunchboxName + MASK_SUFFIX) as Texture2D;
    }

    public Texture2D GetStickerMask()
    {
        return Resources.Load(MASK_PATH + m_LunchboxName + STICKER_MASK_SUFFIX) as Texture2D;
    }

    private void CreateLunchbox()
    {
        if (false == string.IsNullOrEmpty(m_LunchboxName))
        {
            GameObject createdLunchbox = Instantiate(Resources.Load(SHAPE_PATH + m_LunchboxName)) as GameObject;
            if (null != createdLunchbox)
            {
                createdLunchbox.name = m_LunchboxName;

                // The prefab's own local position and scale are reapplied after parenting, so they
                // are kept relative to this layer.
                Vector3 oldPosition = createdLunchbox.transform.localPosition;
                Vector3 oldScale = createdLunchbox.transform.localScale;

                createdLunchbox.transform.parent = transform;

                createdLunchbox.transform.localPosition = oldPosition;
                createdLunchbox.transform.localScale = oldScale;

                m_LunchboxShape = createdLunchbox.GetComponent<LunchboxShape>();
                m_LunchboxShape.Initialize(LunchboxManagerParent);

                // Uses the full-view anchors, so a new shape always starts in the full
                // customization view.
                LunchboxManagerParent.transform.position = m_LunchboxShape.GetShapePosition(true);

                transform.localScale = m_LunchboxShape.GetShapeScale(true);

                m_StickerCollider = m_LunchboxShape.StickerCollider;

                m_LunchboxShape.TransferLayers();
            }
        }
    }
}
