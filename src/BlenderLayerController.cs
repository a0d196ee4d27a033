/*
 * Stacks blender layers vertically between a bottom anchor and a top limit. Each added layer is
 * parented here, and the latest layer with a BoxCollider is placed on top of the previous collider
 * layer, sinking into it by an overlap fraction and stepping back in z by its index. Once a
 * collider layer's top passes the limit, m_IsTopReached latches, that layer's content is removed
 * and later layers are not placed. Layer tops are the world y plus the collider's local half
 * height and center.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlenderLayerController : MonoBehaviour
{
    #region Fields
    
    /// <summary>
    /// Bottom anchor: base position for the first layer and the fallback of GetLastLayerPosition
    /// when the list is empty.
    /// </summary>
    public Transform m_MinLayer;

    /// <summary>
    /// Only its world y is read, as the height a layer top may not exceed.
    /// </summary>
    public Transform m_MaxLayer;

    [SerializeField]
    protected List<BlenderLayer> m_Layers = new List<BlenderLayer>();

    /// <summary>
    /// Nothing in this class clears it; once set, IsExceedingOnAdd returns true and
    /// PositionLastLayer only removes content.
    /// </summary>
    protected bool m_IsTopReached = false;

    protected const float LAYER_OVERLAP_FACTOR = 0.2f;

    protected const float Z_DISTANCE_BTW_LAYERS = 0.5f;

    /// <summary>
    /// Fraction of the previous layer's height that the new layer sinks into, applied only when
    /// that overlap is smaller than the new layer's height.
    /// </summary>
    public float m_LayerOverlapFactor = LAYER_OVERLAP_FACTOR;

    /// <summary>
    /// Z step per layer index: with 0.5, the third layer sits 1.0 behind the bottom anchor in z.
    /// </summary>
    public float m_DepthBTWLayers = Z_DISTANCE_BTW_LAYERS;

    #endregion
    #region Methods

    public List<BlenderLayer> Layers
    {
        get
        {
            return m_Layers;
        }
    }

    protected virtual void OnDestroy()
    {
        m_MinLayer = null;
        m_MaxLayer = null;

        if(null != m_Layers)
        {
            m_Layers.Clear();
            m_Layers = null;
        }
    }

    #region Methods - Shared

    public virtual void ShowLayers()
    {
        foreach (BlenderLayer layer in m_Layers)
        {
            layer.Show();
        }
    }

    /// <summary>
    /// Only layers with m_DissapearOnBlending react; others keep their state.
    /// </summary>
    public virtual void HideLayers(float ratio)
    {
        foreach (BlenderLayer layer in m_Layers)
        {
            if (layer.m_DissapearOnBlending)
            {
                layer.Hide(ratio);
            }
        }
    }

    /// <summary>
    /// Ingredients that are not BlenderLayer are ignored.
    /// </summary>
    public virtual void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {
        if (specialIngredient != null && specialIngredient is BlenderLayer)
        {
            AddLayer(specialIngredient as BlenderLayer);
        }
    }

    public virtual void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {
        if (specialIngredient != null && specialIngredient is BlenderLayer)
        {
            RemoveLayer(specialIngredient as BlenderLayer);
        }
    }

    /// <summary>
    /// Returns the last list entry, with or without a collider; an empty list falls back to
    /// m_MinLayer.
    /// </summary>
    public virtual Vector3 GetLastLayerPosition()
    {
        if (m_Layers.Count > 0)
        {
            return m_Layers[m_Layers.Count - 1].transform.position;
        }

        return m_MinLayer.position;
    }

    /// <summary>
    /// Example: the last collider layer at y 1 with size y 0.4 and center y 0.1 has its top at 1.3;
    /// adding a 0.5 layer reaches 1.8, which exceeds a limit at 1.7. With no collider layer it
    /// returns false.
    /// </summary>
    public virtual bool IsExceedingOnAdd(float layerHeight)
    {
        if(m_IsTopReached)
        {
            return true;
        }

        BlenderLayer lastLayerWithCollider = GetLastLayerContainingCollider();

        if (lastLayerWithCollider != null)
        {
            float previousLayerTopHeight = lastLayerWithCollider.transform.position.y + lastLayerWithCollider.GetComponent<BoxCollider>().size.y/2f + lastLayerWithCollider.GetComponent<BoxCollider>().center.y;

            return previousLayerTopHeight + layerHeight > m_MaxLayer.transform.position.y;
        }

        return false;
    }

    #endregion
    #region Methods - Protected

    /// <summary>
    /// Parenting happens before positioning so the layer moves with the controller; OnDropped is
    /// called only once it is placed.
    /// </summary>
    protected virtual void AddLayer(SpecialIngredient specialIngredient)
    {
        if(specialIngredient != null)
        {
            m_Layers.Add(specialIngredient as BlenderLayer);

            specialIngredient.transform.parent = transform;

            PositionLastLayer();

            specialIngredient.OnDropped();
        }
    }

    /// <summary>
    /// OnLayerRemoved runs even when the layer was not in the list; remaining layers are not
    /// repositioned.
    /// </summary>
    protected virtual void RemoveLayer(BlenderLayer removedLayer)
    {
        if (m_Layers.Contains(removedLayer))
        {
            m_Layers.Remove(removedLayer);
        }

        OnLayerRemoved();
    }

    /// <summary>
    /// The layer moved is the latest one with a collider, so a new layer without a BoxCollider
    /// stays put while the previous collider layer is placed again with the larger z offset. Worked
    /// case: previous top 1.3 and height 0.4 with factor 0.2 give overlap 0.08; a new layer of
    /// height 0.5 and center 0 gets offset 0.25 − 0.08, so its y is 1.47.
    /// </summary>
    protected virtual void PositionLastLayer()
    {
        Vector3 position = m_MinLayer.transform.position;

        BlenderLayer lastLayerWithCollider = GetLastLayerContainingCollider();
        
        if(!m_IsTopReached && lastLayerWithCollider != null)
        {
            float newPosition = lastLayerWithCollider.GetComponent<BoxCollider>().size.y/2f - lastLayerWithCollider.GetComponent<BoxCollider>().center.y;

            #region Position Y

            int lastColliderIndex = m_Layers.IndexOf(lastLayerWithCollider);
            BlenderLayer previousLayerWithCollider = lastColliderIndex > 0 ? GetLastLayerContainingCollider(lastColliderIndex - 1) : null;

            if (previousLayerWithCollider != null)
            {
                float previousLayerTopHeight = previousLayerWithCollider.transform.position.y + previousLayerWithCollider.GetComponent<BoxCollider>().size.y/2f + previousLayerWithCollider.GetComponent<BoxCollider>().center.y;

                position = new Vector3(position.x, previousLayerTopHeight, position.z);
                
                float previousLayerOverlapHeight = previousLayerWithCollider.GetComponent<BoxCollider>().size.y * m_LayerOverlapFactor;
                float newLayerHeight = lastLayerWithCollider.GetComponent<BoxCollider>().size.y;

                // If the entire previous layer is covered, simply place right on top
                if(previousLayerOverlapHeight < newLayerHeight)
                {
                    // Otherwise, adapt position so we only place the overlap leftover from the previous layer
                    newPosition -= previousLayerOverlapHeight;
                }
            }

            #endregion

            lastLayerWithCollider.transform.position = new Vector3(position.x, position.y + newPosition, position.z - m_DepthBTWLayers * (m_Layers.Count - 1));
            
            CheckReachedTop();
        }
        else if (lastLayerWithCollider != null)
        {
            lastLayerWithCollider.RemoveContent();
        }
    }

    /// <summary>
    /// -1 means start from the last entry; on an empty list the loop does not run and null is
    /// returned.
    /// </summary>
    protected BlenderLayer GetLastLayerContainingCollider(int startingFromIndex = -1)
    {
        if(startingFromIndex == -1)
        {
            startingFromIndex = m_Layers.Count-1;
        }

        for(var i = startingFromIndex; i >= 0; i--)
        {
            if((m_Layers[i]).gameObject.GetComponent<BoxCollider>() != null)
            {
                return m_Layers[i];
            }
        }

        return null;
    }

    protected virtual void Reset()
    {
    }

    protected virtual void OnLayerRemoved()
    {

    }

    /// <summary>
    /// Runs after each placement; a top exactly at the limit does not count as reached.
    /// </summary>
    protected virtual void CheckReachedTop()
    {
        BlenderLayer lastLayerContainingCollider = GetLastLayerContainingCollider();

        if (lastLayerContainingCollider != null)
        {
            float lastLayerContainingColliderTopHeight = lastLayerContainingCollider.transform.position.y + lastLayerContainingCollider.GetComponent<BoxCollider>().size.y/2f + lastLayerContainingCollider.GetComponent<BoxCollider>().center.y;

            if (lastLayerContainingColliderTopHeight > m_MaxLayer.transform.position.y)
            {
                m_IsTopReached = true;

                lastLayerContainingCollider.RemoveContent();
            }
        }
    }

    #endregion
    #endregion
}
