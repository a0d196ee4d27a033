/*
 * Tracks the special ingredient objects shown in a bowl, keyed by ingredient type with the newest
 * last in each list, and forwards events to the current BowlContent sub-container. Adding a solid
 * or other ingredient loads an object, positions it, stores it and notifies the sub-container;
 * removing takes the newest of that type, notifies, calls OnRemove and destroys its GameObject.
 * Mixing passes a ratio to every stored object and the current sub-container, then stops the
 * "Simmering" loop that liquid additions start. The Bowl is cached in Start, so tint updates
 * before then are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Bowl))]
public class BowlContentController : MonoBehaviour
{
    #region Fields
    
    public AudioClip m_SimmeringSFXLoop;

    /// <summary>
    /// Sub-containers; m_CurrentSubContainerIndex selects the one that receives events.
    /// </summary>
    public List<BowlContent> m_BowlContents = new List<BowlContent>();

    [SerializeField]
    protected string m_LayerPath = string.Empty;

    protected int m_CurrentSubContainerIndex;

    /// <summary>
    /// Kept by add and remove: a key is present only while its list is non-empty.
    /// </summary>
    protected Dictionary<string, List<SpecialIngredient>> m_SpecialIngredients = new Dictionary<string, List<SpecialIngredient>>();

    protected Bowl m_Bowl;

    [SerializeField]
    private float m_NewIngredientZDifference = -0.1f;

    /// <summary>
    /// Only the next add's z position depends on this; a destroyed object compares equal to null in
    /// Unity, so the next add starts again at zero.
    /// </summary>
    private SpecialIngredient m_PreviouslyAddedSpecialIngredient;

    #endregion
    #region Methods

    public Dictionary<string, List<SpecialIngredient>> SpecialIngredients
    {
        get
        {
            return m_SpecialIngredients;
        }
    }

    public Transform TransferAnchor
    {
        get
        {
            // An index past the end is clamped to the last sub-container; an empty list still
            // fails with an out-of-range index.
            return m_BowlContents[(m_CurrentSubContainerIndex > m_BowlContents.Count - 1 ? m_BowlContents.Count - 1 : m_CurrentSubContainerIndex)].TransferAnchor;
        }
    }

    public int SubContainerIndex
    {
        get
        {
            return m_CurrentSubContainerIndex;
        }

        set
        {
            // Out-of-range values fall back to 0: with three sub-containers, 2 is kept while 5 or
            // -1 becomes 0.
            m_CurrentSubContainerIndex = (value >= 0 && value < m_BowlContents.Count ? value : 0);
        }
    }

    public BowlContent CurrentBowlContent
    {
        get
        {
            return m_BowlContents[(m_CurrentSubContainerIndex > m_BowlContents.Count - 1 ? m_BowlContents.Count - 1 : m_CurrentSubContainerIndex)];
        }
    }

    protected virtual void Start()
    {
        m_Bowl = GetComponent<Bowl>();
    }

    protected virtual void OnDestroy()
    {
        if(null != m_SpecialIngredients)
        {
            foreach(List<SpecialIngredient> list in m_SpecialIngredients.Values)
            {
                foreach(SpecialIngredient specialIngredient in list)
                {
                    Destroy(specialIngredient);
                }

                list.Clear();
            }

            m_SpecialIngredients.Clear();

            m_SpecialIngredients = null;
        }

        if (null != m_BowlContents)
        {
            m_BowlContents.Clear();

            m_BowlContents = null;
        }
		
        if (null != m_SimmeringSFXLoop && !AudioManager.IsInstanceNull)
        {
            AudioManager.Instance.RemoveLoopingSFX("Simmering");
        }
		
		m_Bowl = null;
    }
    
    /// <summary>
    /// Pairs are copied first because removing the last object of a type deletes its key, and
    /// changing a dictionary while enumerating it throws. Each type is then removed once per object
    /// it held, newest first.
    /// </summary>
    public virtual void ClearSpecialIngredients()
    {
        List<System.Collections.Generic.KeyValuePair<string, List<SpecialIngredient>>> kvp = new List<System.Collections.Generic.KeyValuePair<string, List<SpecialIngredient>>>();
        
        foreach (System.Collections.Generic.KeyValuePair<string, List<SpecialIngredient>> kvpair in m_SpecialIngredients)
        {
            kvp.Add(kvpair);
        }
        
        foreach (System.Collections.Generic.KeyValuePair<string, List<SpecialIngredient>> kvpair in kvp)
        {
            List<SpecialIngredient> val = kvpair.Value;
            
            for (int i = val.Count - 1; i >= 0; i--)
            {
                RemoveSpecialIngredient(kvpair.Key);
            }
        }

        kvp.Clear();

        m_SpecialIngredients.Clear();
    }

    public virtual void Reset()
    {
        foreach (BowlContent bowlContent in m_BowlContents)
        {
            bowlContent.Reset();
        }
    }

    public virtual void OnTransfer(bool isTransferEnabled)
    {
        CurrentBowlContent.EnableTransfer(isTransferEnabled);
    }

    /// <summary>
    /// Ingredients get OnMixed before the tint is recomputed, so the tint reflects the mixed state;
    /// then the current sub-container is told and simmering stops.
    /// </summary>
    public virtual void OnMixingAction(float ratio)
    {
        foreach (SpecialIngredient specialIngredient in GetSpecialIngredients())
        {
            if(specialIngredient != null)
            {
                specialIngredient.OnMixed(ratio);
            }
        }

        if(m_Bowl != null)
        {
            m_Bowl.UpdateAverageTint();
        }

        CurrentBowlContent.OnMixingAction(ratio);

        StopSimmeringSFXLoop();
    }

    public virtual void ResetSpecialIngredient(string ingredientType)
    {
        if (m_SpecialIngredients.ContainsKey(ingredientType))
        {
            foreach (SpecialIngredient specialIngredient in m_SpecialIngredients[ingredientType])
            {
                specialIngredient.Reset();
            }
        }
    }

    /// <summary>
    /// Quantity is truncated toward zero: 2.7 adds two objects, -1.5 removes one, 0.5 does nothing.
    /// Transfers skip object changes, but a liquid starts the simmering loop either way.
    /// </summary>
    public virtual void OnIngredientAdded(Ingredient ingredient, float quantity, bool isTransfer = false)
    {
        if (!isTransfer)
        {
            if (ingredient.IngredientCategory == BakingEnums.eIngredientCategory.OTHER || ingredient.IngredientCategory == BakingEnums.eIngredientCategory.SOLID)
            {
                for(int i = 0; i < (int)Mathf.Abs(quantity); i++)
                {
                    if (quantity > 0)
                    {
                        AddSpecialIngredient(ingredient);
                    }
                    else
                    {
                        RemoveSpecialIngredient(ingredient.IngredientType);
                    }
                }
            }
        }

        if(ingredient.IngredientCategory == BakingEnums.eIngredientCategory.LIQUID)
        {
            PlaySimmeringSFXLoop();
        }
    }

    public virtual SpecialIngredient GetLastAddedSpecialIngredient(string type)
    {
        if(null != m_SpecialIngredients && m_SpecialIngredients.ContainsKey(type))
        {
            // By the invariant on m_SpecialIngredients, a present key has at least one entry here.
            return m_SpecialIngredients[type][m_SpecialIngredients[type].Count - 1];
        }

        return null;
    }

    public virtual void ResetSpecialIngredientsFromPreviousStep()
    {
        RecipeStep previousRecipeStep = RecipeManager.Instance.GetPreviousRecipeStep();

        if(previousRecipeStep != null)
        {
            foreach (string addedItemType in previousRecipeStep.AddedItems.Keys)
            {
                foreach (SpecialIngredient specialIngredient in GetSpecialIngredients())
                {
                    if(specialIngredient.m_ID == addedItemType)
                    {
                        ResetSpecialIngredient(specialIngredient.m_ID);
                    }
                }
            }
        }
        else
        {
            // Without a previous step nothing is reset; only this error is logged.
            Debug.LogError("*** BowlContentController: Previous step is null. If testing it's normal.");
        }
    }

    /// <summary>
    /// True if any melting ingredient has not yet melted; other kinds are ignored.
    /// </summary>
    public virtual bool ContainsMeltingIngredientUnmelt()
    {
        foreach (SpecialIngredient specialIngredient in GetSpecialIngredients())
        {
            if (specialIngredient is MeltingSpecialIngredient && !(specialIngredient as MeltingSpecialIngredient).HasMelt)
            {
                return true;
            }
        }

        return false;
    }

    public virtual void UpdateContentAverageTint(float liquidRatio, float solidRatio, Color averageTint)
    {
        if(m_BowlContents.Count > 0)
        {
            // Remaps the overall liquid ratio into the current sub-container's share: with two
            // sub-containers and index 1, 0.75 becomes (0.75 − 0.5) × 2 = 0.5. The result is not
            // clamped, so 0.25 becomes −0.5.
            liquidRatio = (liquidRatio - (float)m_CurrentSubContainerIndex / (float)m_BowlContents.Count) * m_BowlContents.Count;

            CurrentBowlContent.UpdateContentAverageTint(liquidRatio, solidRatio, averageTint);
        }
    }

    public virtual Vector3 GetBottomPosition()
    {
        return CurrentBowlContent.GetBottomPosition();
    }
    
    public virtual float GetBowlMinWidth()
    {
        return CurrentBowlContent.GetBowlMinWidth();
    }

    public void PlaySimmeringSFXLoop()
    {
        // Keyed by the "Simmering" name, so the loop plays once however many liquids are added;
        // nothing happens without an assigned clip.
        if (null != m_SimmeringSFXLoop && !AudioManager.Instance.IsLoopingSFXPlaying("Simmering"))
        {
            AudioManager.Instance.PlayLoopingSFX("Simmering", m_SimmeringSFXLoop);
        }
    }

    public void StopSimmeringSFXLoop()
    {
        if (null != m_SimmeringSFXLoop && AudioManager.Instance.IsLoopingSFXPlaying("Simmering"))
        {
            AudioManager.Instance.StopLoopingSFX("Simmering");
        }
    }

    protected virtual void AddSpecialIngredientObject(string key, SpecialIngredient specialIngredient)
    {
        if (m_SpecialIngredients.ContainsKey(key))
        {
            // A duplicate object is not stored twice, but OnSpecialIngredientAdded still fires for
            // it.
            if (!m_SpecialIngredients[key].Contains(specialIngredient))
            {
                m_SpecialIngredients[key].Add(specialIngredient);
            }
        }
        else
        {
            m_SpecialIngredients.Add(key, new List<SpecialIngredient>()
            {
                specialIngredient
            });
        }

        OnSpecialIngredientAdded(specialIngredient);
    }

    /// <summary>
    /// Returns a new flat list, so callers can remove ingredients while iterating it.
    /// </summary>
    protected virtual List<SpecialIngredient> GetSpecialIngredients()
    {
        List<SpecialIngredient> ingredients = new List<SpecialIngredient>();

        foreach (List<SpecialIngredient> val in m_SpecialIngredients.Values)
        {
            foreach (SpecialIngredient si in val)
            {
                ingredients.Add(si);
            }
        }

        return ingredients;
    }

    protected virtual void AddSpecialIngredient(Ingredient ingredient)
    {
        // A type with no loadable asset yields null and nothing is stored.
        SpecialIngredient specialIngredient = LoadSpecialIngredient(ingredient.IngredientType);
        
        if (specialIngredient != null)
        {
            PositionSpecialIngredient(specialIngredient);
            AddSpecialIngredientObject(ingredient.IngredientType, specialIngredient);
        }
    }

    protected virtual void PositionSpecialIngredient(SpecialIngredient specialIngredient)
    {
        specialIngredient.transform.parent = transform;

        if(null != m_PreviouslyAddedSpecialIngredient)
        {
            // Each new object sits one m_NewIngredientZDifference step from the previous one in
            // local z: with -0.1, the first at 0, the next at -0.1, then -0.2.
            specialIngredient.transform.localPosition = new Vector3(0f, 0f, m_PreviouslyAddedSpecialIngredient.transform.localPosition.z + m_NewIngredientZDifference);
        }
        else
        {
            specialIngredient.transform.localPosition = Vector3.zero;
        }

        m_PreviouslyAddedSpecialIngredient = specialIngredient;
        specialIngredient.transform.localEulerAngles = Vector3.zero;
        specialIngredient.transform.localScale = Vector3.one;
    }

    protected virtual SpecialIngredient LoadSpecialIngredient(string ingredientType)
    {
		return RecipeAssetsLoader.LoadAssetItem<SpecialIngredient>(ingredientType, m_LayerPath);
    }

    protected virtual void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
    {
        CurrentBowlContent.OnSpecialIngredientAdded(specialIngredient);
    }
    
    protected virtual void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
    {
        CurrentBowlContent.OnSpecialIngredientRemoved(specialIngredient);
    }

    /// <summary>
    /// The sub-container is notified and OnRemove runs while the object still exists; the
    /// GameObject is destroyed last. A type with nothing stored does nothing.
    /// </summary>
    protected virtual void RemoveSpecialIngredient(string ingredientType)
    {
        SpecialIngredient specialIngredient = RemoveSpecialIngredientObject(ingredientType);

        if(specialIngredient != null)
        {
            OnSpecialIngredientRemoved(specialIngredient);
            specialIngredient.OnRemove();

            Destroy(specialIngredient.gameObject);
        }
    }

    protected virtual SpecialIngredient RemoveSpecialIngredientObject(string ingredientType)
    {
        SpecialIngredient specialIngredient = null;

        if (m_SpecialIngredients.ContainsKey(ingredientType))
        {
            List<SpecialIngredient> NonIngredient = m_SpecialIngredients[ingredientType];

            if (NonIngredient.Count > 0)
            {
                // Takes the newest entry, so removal per type is last in, first out.
                specialIngredient = NonIngredient[NonIngredient.Count - 1];

                NonIngredient.Remove(specialIngredient);
            }

            if (NonIngredient.Count <= 0)
            {
                m_SpecialIngredients.Remove(ingredientType);
            }
        }

        return specialIngredient;
    }
    #endregion
}
