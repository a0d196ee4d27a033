using UnityEngine;

/// <summary>
/// Feedback shared by the steps: the success checkmark shown when an appliance or a mix is done.
/// </summary>
public class BakingCommonFunctions
{
    /// <summary>
    /// Resources path of the checkmark prefab; a prefab suffix picks a variant.
    /// </summary>
    public const string CHECKMARK_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "Checkmark";

    private static BakingCommonFunctions m_Instance = null;

    public static BakingCommonFunctions Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new BakingCommonFunctions();
            }
            return m_Instance;
        }
    }

    protected Checkmark m_Checkmark = null;

    /// <summary>
    /// Shows a checkmark at the world position, replacing one still shown. onCheckMarkDisappeared
    /// is called once it has gone, or at once when there is no checkmark prefab, so a caller
    /// waiting for it always goes on.
    /// </summary>
    public void ShowCheckmark(Vector3 position, OnCheckMarkDisappeared onCheckMarkDisappeared = null, string prefabSuffix = "")
    {
        if (m_Checkmark != null)
        {
            Object.Destroy(m_Checkmark.gameObject);
            m_Checkmark = null;
        }

        GameObject prefab = Resources.Load(CHECKMARK_PREFAB_PATH + (prefabSuffix ?? string.Empty)) as GameObject;
        GameObject checkmarkObject = prefab != null ? Object.Instantiate(prefab) as GameObject : null;
        Checkmark checkmark = checkmarkObject != null ? checkmarkObject.GetComponent<Checkmark>() : null;

        if (checkmark == null)
        {
            if (checkmarkObject != null)
            {
                Object.Destroy(checkmarkObject);
            }
            Debug.LogWarning("BakingCommonFunctions: no checkmark at Resources/" + CHECKMARK_PREFAB_PATH + prefabSuffix);
            if (onCheckMarkDisappeared != null)
            {
                onCheckMarkDisappeared();
            }
            return;
        }

        m_Checkmark = checkmark;
        checkmark.transform.position = position;
        checkmark.Show(delegate
        {
            if (m_Checkmark == checkmark)
            {
                m_Checkmark = null;
            }
            if (checkmark != null)
            {
                Object.Destroy(checkmark.gameObject);
            }
            if (onCheckMarkDisappeared != null)
            {
                onCheckMarkDisappeared();
            }
        });
    }
}
