/*
 * Lays out a recipe item's ingredient GameObjects as stacked slots inside a box collider.
 * AddIngredient fills the shared ingredient list, and ForceUpdatePosition clears the slot grid,
 * rebuilds it from the collider and that list, then places the ingredients tallest-first into the
 * slots. DestroyAllItems destroys the listed objects and empties the list; OnDestroy drops all
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class IngredientPositioner : RecipeItem
{
    /// <summary>
    /// Z step between slots: slot i sits at z = -4 * i.
    /// </summary>
    protected const int INGREDIENTS_DEPTH = 4;

    public BoxCollider m_BoxCollider;
    public Transform m_IngredientPositionerTop;
    public Transform m_IngredientOpenAnchor;

    protected Dictionary<int, Vector3> m_Grid = new Dictionary<int, Vector3>();
    protected List<GameObject> m_Ingredients = new List<GameObject>();


    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_BoxCollider = null;
        m_IngredientPositionerTop = null;

        if (m_Grid != null)
        {
            m_Grid.Clear();
            m_Grid = null;
        }

        if (m_Ingredients != null)
        {
            m_Ingredients.Clear();
            m_Ingredients = null;
        }
    }

    public virtual void AddIngredient(GameObject ingredient)
    {
        m_Ingredients.Add(ingredient);
    }

    public virtual void ForceUpdatePosition()
    {
        if (m_Grid != null) {
            m_Grid.Clear();
        }
        GridCreation();
        PositioningItemsBySize();
    }

    public virtual void DestroyAllItems()
    {
        if (m_Ingredients != null)
        {
            foreach (GameObject o in m_Ingredients)
            {
                Object.Destroy(o);
            }
            m_Ingredients.Clear();
        }
    }

    protected virtual void GridCreation()
    {
        if (m_BoxCollider != null)
        {
            // Stretches the collider's height so its bottom stays where it was and its top reaches
            // m_IngredientPositionerTop; the anchor and this transform are then moved to half that
            // height below the top.
            m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, m_IngredientPositionerTop.position.y - m_BoxCollider.bounds.min.y, m_BoxCollider.size.z);

            m_IngredientOpenAnchor.position = new Vector3(m_IngredientOpenAnchor.position.x, m_IngredientPositionerTop.position.y - m_BoxCollider.size.y / 2, m_IngredientOpenAnchor.position.z);
            transform.position = new Vector3(transform.position.x, m_IngredientPositionerTop.position.y - m_BoxCollider.size.y / 2, transform.position.z);
            
            float colliderMinY = m_BoxCollider.bounds.extents.y;
            float colliderMinX = -m_BoxCollider.bounds.extents.x;
            float colliderMaxX = m_BoxCollider.bounds.extents.x;
            int ingredientsCount = m_Ingredients.Count;
            // Each ingredient gets an equal share of the height, e.g. height 10 with 4 ingredients
            // gives slots 2.5 high.
            float gridHeight = m_BoxCollider.size.y / ingredientsCount;
            float gridWidth = colliderMaxX - colliderMinX;

            for (int i = 0; i < ingredientsCount; i++)
            {
                // Min plus half the width is always the middle, 0.
                float x = colliderMinX + gridWidth / 2;
                // Y is the bottom of slot i, counted down from the top: with extents.y 5 and slot
                // height 2.5, slot 0 gets 2.5 and slot 3 gets -5. A lone ingredient is moved up
                // half a slot, to its middle.
                float y = colliderMinY - gridHeight * (i + 1);
                if (ingredientsCount == 1)
                {
                    y += gridHeight / 2;
                }
                    

                m_Grid.Add(i, new Vector3(x, y, -(INGREDIENTS_DEPTH * i)));
            }
        }
    }

    protected virtual void PositioningItemsBySize()
    {
        float minX = -m_BoxCollider.bounds.extents.x;
        float maxX = m_BoxCollider.bounds.extents.x;
        bool top = true;

        // Tallest first, so slot 0, the top one, gets the tallest ingredient.
        List<GameObject> ingredientsBySize = m_Ingredients.OrderByDescending(i => i.collider.bounds.size.y).ToList();

        // A single ingredient is not repositioned here.
        if(ingredientsBySize.Count > 1)
        {
            for (int i = 0; i < ingredientsBySize.Count; i++)
            {
                if(m_Grid.ContainsKey(i))
                {
                    GameObject go = ingredientsBySize[i];

                    bool biggerThanBoxWidth = go.collider.bounds.size.x >= m_BoxCollider.bounds.size.x;
                    float newX = 0;
                    // Distance from the item's pivot to its collider's left edge, so the ranges
                    // below keep the whole collider inside the box.
                    float offsetX = go.collider.bounds.extents.x - (go.collider as BoxCollider).center.x;

                    // Items at least as wide as the box are pinned to its left edge.
                    if (biggerThanBoxWidth)
                        newX = minX + offsetX;
                    else
                    {
                        // Items at least half the box width may land anywhere across the box.
                        bool biggerThanBoxExtents = go.collider.bounds.size.x >= m_BoxCollider.bounds.extents.x;
                        if (biggerThanBoxExtents)
                            newX = Random.Range(minX + offsetX, maxX - offsetX);
                        else
                        {
                            if (top)
                                newX = Random.Range(minX + offsetX, -offsetX);
                            else
                                newX = Random.Range(offsetX, maxX - offsetX);
                        }
                        // Narrower items alternate sides: landing right of centre sends the next
                        // one left, and landing left sends it right.
                        top = newX > 0;
                    }
                    // Lifts the item so its collider's bottom rests on the slot's y, correcting
                    // for the collider's centre offset.
                    go.transform.localPosition = new Vector3(newX, m_Grid[i].y + go.collider.bounds.extents.y - (go.collider as BoxCollider).center.y, m_Grid[i].z);
                }  
            }
        }
    }
}
