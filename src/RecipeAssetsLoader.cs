using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Creates the game's objects from their prefabs: Resources "Prefabs/GameScene/" + sub-folder +
/// item name, instantiated under the name Unity gives it (the prefab's name + "(Clone)"), which the
/// game's look-ups read. A prefab that is not there (prefabs are editor assets) is replaced by a
/// plain GameObject of that name that carries only the requested component, with a warning; a
/// caller asking for a GameObject gets the plain object.
/// </summary>
public static class RecipeAssetsLoader
{
    public const string PREFAB_ROOT = "Prefabs/GameScene/";

    /// <summary>
    /// The component T of a new instance of the item's prefab.
    /// </summary>
    public static T LoadAssetItem<T>(string itemName, string subFolder = "") where T : class
    {
        return LoadAssetItem(typeof(T), itemName, subFolder) as T;
    }

    /// <summary>
    /// A new instance of the item's prefab: the GameObject itself when itemType is GameObject or
    /// null (an unknown type name in the recipe), its Transform, or its component of itemType.
    /// Null when the prefab has no such component.
    /// </summary>
    public static object LoadAssetItem(Type itemType, string itemName, string subFolder)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return null;
        }

        string path = GetPrefabPath(itemName, subFolder);
        GameObject prefab = Resources.Load(path) as GameObject;

        GameObject instance;
        if (prefab != null)
        {
            instance = Object.Instantiate(prefab) as GameObject;
        }
        else
        {
            Debug.LogWarning("RecipeAssetsLoader: no prefab at Resources/" + path + "; a plain object named " + itemName + "(Clone) stands in.");
            instance = new GameObject(itemName + "(Clone)");
        }

        if (itemType == null || itemType == typeof(GameObject))
        {
            return instance;
        }
        if (itemType == typeof(Transform))
        {
            return instance.transform;
        }

        Component component = instance.GetComponent(itemType);
        if (component == null && prefab == null && typeof(Component).IsAssignableFrom(itemType) && !itemType.IsAbstract)
        {
            component = instance.AddComponent(itemType);
        }

        if (component == null)
        {
            Debug.LogError("RecipeAssetsLoader: " + path + " has no " + itemType.Name + " component.");
            Object.Destroy(instance);
            return null;
        }
        return component;
    }

    private static string GetPrefabPath(string itemName, string subFolder)
    {
        if (string.IsNullOrEmpty(subFolder))
        {
            return PREFAB_ROOT + itemName;
        }
        return PREFAB_ROOT + subFolder.Trim('/') + "/" + itemName;
    }
}
