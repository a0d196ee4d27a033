/*
 * Lazily created singleton that tracks registered InactivityObject components and prompts an idle
 * player by animating one of them. StartInactivityObject stops everything, picks a random active
 * object and hooks its completion to ResetInactivityIngredients. That callback restarts the cycle
 * with a fresh random pick while the manager is active. StopAllInactivityObjects clears the active
 * flag, so a later completion ends the cycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class InactivityManager
{
    private static InactivityManager m_Instance = null;

    //This is for Unit test only... as I canot use Instance since it create dummies...
    public static bool IsInstanceNull { get { return m_Instance == null; } }

    public static InactivityManager Instance { get { if(m_Instance==null) Init(); return m_Instance; } }

    private bool m_IsActive;

    private List<InactivityObject> m_ListOfObjects = new List<InactivityObject>();

    /// <summary>
    /// The constructor stores itself, which is how Init's bare new sets Instance.
    /// </summary>
    private InactivityManager() { m_Instance= this; }

    public static void Init()
    {    
        if(m_Instance == null)
        {
            new InactivityManager();
        }
    }

    public void ClearList()
    {
        if (m_ListOfObjects != null)
        {
            m_ListOfObjects.Clear();
        }
    }

    public void RemoveInactivityObject(GameObject obj)
    {
        InactivityObject inactivityObj = obj.GetComponent<InactivityObject>();
        // GameObjects without the component are ignored.
        if (inactivityObj != null && m_ListOfObjects.Contains(inactivityObj))
        {
            m_ListOfObjects.Remove(inactivityObj);
        } 
    }

    public void AddInactivityObject(GameObject obj)
    {
        InactivityObject inactivityObj = obj.GetComponent<InactivityObject>();
        if (inactivityObj != null)
        {
            // Duplicates are not checked, so adding twice leaves two entries and one remove takes
            // out only one.
            m_ListOfObjects.Add(inactivityObj);
        }
    }

    public void StartInactivityObject()
    {
        // Stopping clears m_IsActive, so it is set again afterward.
        StopAllInactivityObjects();       
        m_IsActive = true;

        // Add objects in a list
        List<InactivityObject> activeObjList = new List<InactivityObject>();        
        // Iterating backward lets RemoveAt drop destroyed entries without skipping any; Unity's
        // overloaded null check catches destroyed components.
        for (int i = m_ListOfObjects.Count - 1; i >= 0; --i)
        {
            InactivityObject inactivityObj = m_ListOfObjects[i];
            if (inactivityObj != null && inactivityObj.gameObject != null)
            {
                if (inactivityObj.gameObject.activeInHierarchy)
                {
                    activeObjList.Add(inactivityObj);
                    // Stopping each candidate resets its timer and stops the named tween.
                    inactivityObj.StopAnimation();
                }
            }
            else
            {
                m_ListOfObjects.RemoveAt(i);
            }
        }

        // Play inactivity of one of the element in the list
        if (activeObjList.Count > 0)
        {
            // The int overload excludes the max, so 3 candidates give index 0, 1 or 2.
            int randomIndex = Random.Range(0, activeObjList.Count);
            if(activeObjList[randomIndex] != null && activeObjList[randomIndex].gameObject.activeInHierarchy)
            {
                // Assignment replaces any earlier callback on that object.
                activeObjList[randomIndex].m_OnAnimationOver = ResetInactivityIngredients;
                activeObjList[randomIndex].StartInactivityAnimation();
            }
        }
    }

    public void StopAllInactivityObjects()
    {
        m_IsActive = false;
        // Stop inactivty animation of all the elements
        for (int i = m_ListOfObjects.Count - 1; i >= 0; --i)
        {
            InactivityObject inactivityObj = m_ListOfObjects[i];
            if (inactivityObj != null)
            {
                inactivityObj.StopAnimation();
            }
            else
            {
                m_ListOfObjects.RemoveAt(i);
            }

        }
    }

    public void ResetInactivityIngredients()
    {
        if (m_IsActive)
        {
            StartInactivityObject();
        }
    }

    /// <summary>
    /// The finalizer empties the list and clears the static reference, so a later Instance access
    /// builds a new manager.
    /// </summary>
    ~InactivityManager()
    {
        if (m_ListOfObjects != null)
        {
            m_ListOfObjects.Clear();
        }
        m_ListOfObjects = null;
        m_Instance = null;
    }
}
