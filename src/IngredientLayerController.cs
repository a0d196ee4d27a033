using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the ingredient layers added to a container (a sandwich, a cupcake): each new layer is
/// put under this transform, in front of the previous ones, and starts appearing.
/// </summary>
public class IngredientLayerController : MonoBehaviour
{
    /// <summary>
    /// Each layer is this much further along -z than the previous one, so later layers draw in
    /// front.
    /// </summary>
    protected const float Z_DISTANCE_BTW_LAYERS = 0.5f;

    [SerializeField]
    protected List<IngredientLayer> m_Layers = new List<IngredientLayer>();

    public float m_DepthBTWLayers = Z_DISTANCE_BTW_LAYERS;

    public List<IngredientLayer> Layers
    {
        get { return m_Layers; }
    }

    protected virtual void OnDestroy()
    {
        if (m_Layers != null)
        {
            m_Layers.Clear();
            m_Layers = null;
        }
    }

    public virtual void ShowLayers()
    {
        foreach (IngredientLayer layer in m_Layers)
        {
            if (layer != null)
            {
                layer.Show();
            }
        }
    }

    public virtual void HideLayers(float ratio)
    {
        foreach (IngredientLayer layer in m_Layers)
        {
            if (layer != null)
            {
                layer.Hide(ratio);
            }
        }
    }

    /// <summary>
    /// Only ingredient layers are kept; other special ingredients are left to their container.
    /// </summary>
    public virtual void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {
        IngredientLayer layer = specialIngredient as IngredientLayer;

        if (layer == null || m_Layers.Contains(layer))
        {
            return;
        }

        m_Layers.Add(layer);

        layer.transform.parent = transform;
        layer.transform.localPosition = new Vector3(0f, 0f, -m_DepthBTWLayers * (m_Layers.Count - 1));
        layer.transform.localEulerAngles = Vector3.zero;
        layer.transform.localScale = Vector3.one;

        layer.OnDropped();
    }

    public virtual void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {
        IngredientLayer layer = specialIngredient as IngredientLayer;

        if (layer != null)
        {
            m_Layers.Remove(layer);
        }
    }
}
