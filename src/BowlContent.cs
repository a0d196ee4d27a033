/*
 * Base for one sub-container of a bowl: it holds the transfer anchor and supplies empty virtual
 * hooks for ingredient, mixing, tint and transfer events, which BowlContentController forwards to
 * whichever sub-container is current.
 */
using UnityEngine;

public class BowlContent : SubjectObserver 
{
    #region Fields

    [SerializeField]
    protected Transform m_TransferAnchor;

    [SerializeField]
    protected float m_RatioMultiplier = 1f;

    #endregion
    #region Methods
    
    public Transform TransferAnchor
    {
        get
        {
            return m_TransferAnchor;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_TransferAnchor = null;
    }

    public virtual void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {

    }

    public virtual void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {

    }

    public virtual void Reset()
    {

    }

    public virtual void EnableTransfer(bool enabled)
    {

    }

    public virtual void OnMixingAction(float ratio)
    {

    }

    public virtual void UpdateContentAverageTint(float liquidRatio, float solidRatio, Color averageTint)
    {

    }

    /// <summary>
    /// The defaults are a zero vector here and zero width below; subclasses with a real shape
    /// override them.
    /// </summary>
    public virtual Vector3 GetBottomPosition()
    {
        return Vector3.zero;
    }

    public virtual float GetBowlMinWidth ()
    {
        return 0f;
    }

    #endregion
}
