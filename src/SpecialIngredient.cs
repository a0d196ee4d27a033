using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A visible piece of an ingredient inside a container (a strawberry in the bowl, a layer in the
/// blender). The content controllers load one per piece, reset it when a mix is undone, tell it
/// how far it is mixed and remove it again.
/// </summary>
public class SpecialIngredient : MixtureLayer
{
    /// <summary>
    /// Whether the piece goes along when the content is copied or transferred to another
    /// container.
    /// </summary>
    [SerializeField]
    protected bool m_CanTransferBowls = true;

    protected float m_MixedRatio = 0f;

    protected List<GameObject> m_IngredientVisuals = new List<GameObject>();

    public bool CanTransferBowls
    {
        get { return m_CanTransferBowls; }
    }

    /// <summary>
    /// How far the piece is mixed into the content, from 0 (untouched) to 1.
    /// </summary>
    public float MixedRatio
    {
        get { return m_MixedRatio; }
    }

    /// <summary>
    /// Takes a visual (an egg's content) as part of this piece; it keeps its world placement.
    /// </summary>
    public virtual void AddIngredientVisual(GameObject visual)
    {
        if (visual != null)
        {
            visual.transform.parent = transform;
            if (!m_IngredientVisuals.Contains(visual))
            {
                m_IngredientVisuals.Add(visual);
            }
        }
    }

    /// <summary>
    /// Called once the piece has landed in its container.
    /// </summary>
    public virtual void OnDropped()
    {
    }

    public virtual void OnMixed(float ratio)
    {
        m_MixedRatio = Mathf.Clamp01(ratio);
    }

    /// <summary>
    /// Back to the unmixed state, when the mixing of this ingredient is undone.
    /// </summary>
    public virtual void Reset()
    {
        m_MixedRatio = 0f;
    }

    /// <summary>
    /// Called before the piece is destroyed when it is taken out of its container.
    /// </summary>
    public virtual void OnRemove()
    {
        m_IngredientVisuals.Clear();
    }
}
