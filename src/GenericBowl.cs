/*
 * Base for bowl-like recipe items: Awake caches the BowlContentController, which the attribute
 * guarantees, and any BowlTransferController, which stays null if absent. Sub-container count and
 * index go through the content controller, so they need Awake to have run. IsTransfering is a flag
 * this class only stores.
 */
using UnityEngine;

[RequireComponent(typeof(BowlContentController))]
public class GenericBowl : RecipeItem
{
    #region Fields
    
    protected bool m_IsTransfering;

    protected BowlContentController m_BowlContentController;

    protected BowlTransferController m_BowlTransferController;

    #endregion
    #region Methods

    public virtual bool IsTransfering
    {
        get
        {
            return m_IsTransfering;
        }

        set
        {
            m_IsTransfering = value;
        }
    }

    public BowlContentController BowlContentController
    {
        get
        {
            return m_BowlContentController;
        }
    }

    public BowlTransferController BowlTransferController
    {
        get
        {
            return m_BowlTransferController;
        }
    }

    public int SubContainerCount
    {
        get
        {
            return m_BowlContentController.m_BowlContents.Count;
        }
    }

    public int SubContainerIndex
    {
        get
        {
            return m_BowlContentController.SubContainerIndex;
        }

        // The controller's setter turns out-of-range values into 0.
        set
        {
            m_BowlContentController.SubContainerIndex = value;
        }
    }

    protected virtual void Awake()
    {
        m_BowlContentController = GetComponent<BowlContentController>();
        m_BowlTransferController = GetComponent<BowlTransferController>();
    }

    /// <summary>
    /// References are dropped after the base cleanup; members that go through the content
    /// controller fail after this.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_BowlContentController = null;
        m_BowlTransferController = null;
    }

    #endregion
}
