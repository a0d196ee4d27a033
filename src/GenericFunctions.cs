using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide helpers: which recipe belongs to which store pack and trial counter, whether a recipe
/// may be started, photos kept on disk, values per appliance and a few platform calls.
/// </summary>
public static class GenericFunctions
{
    /// <summary>
    /// Store product of each recipe's pack (GameConstants.RECIPE_PACKS).
    /// </summary>
    private static readonly Dictionary<string, string> RECIPE_PRODUCT_IDS = new Dictionary<string, string>()
    {
        { GameConstants.SANDWICH_RECIPE_NAME, PackDefinitionData.NorleRiaClubSandwich.ProductId },
        { GameConstants.CUPCAKE_RECIPE_NAME, PackDefinitionData.NorleRiaCupcakes.ProductId },
        { GameConstants.SOUP_RECIPE_NAME, PackDefinitionData.ScrumptiousSoup.ProductId },
        { GameConstants.KEBAB_RECIPE_NAME, PackDefinitionData.YogurtFruitKebabs.ProductId },
    };

    private const string TEXTURE_FILE_EXTENSION = ".png";

    /// <summary>
    /// The store product that unlocks the recipe; empty for a recipe that is in no pack.
    /// </summary>
    public static string MapRecipeNameToProductId(string recipeName)
    {
        string productId;
        if (recipeName != null && RECIPE_PRODUCT_IDS.TryGetValue(recipeName, out productId))
        {
            return productId;
        }
        return string.Empty;
    }

    /// <summary>
    /// The save key counting the trial runs left for the recipe.
    /// </summary>
    public static string MapRecipeNameToTrialKey(string recipeName)
    {
        if (recipeName == GameConstants.SANDWICH_RECIPE_NAME)
        {
            return GameConstants.SANDWICH_TRIAL_KEY;
        }
        if (recipeName == GameConstants.CUPCAKE_RECIPE_NAME)
        {
            return GameConstants.CUPCAKE_TRIAL_KEY;
        }
        if (recipeName == GameConstants.SOUP_RECIPE_NAME)
        {
            return GameConstants.SOUP_TRIAL_KEY;
        }
        if (recipeName == GameConstants.KEBAB_RECIPE_NAME)
        {
            return GameConstants.KEBAB_TRIAL_KEY;
        }
        return GameConstants.RECIPE_TRIAL_KEY + recipeName;
    }

    /// <summary>
    /// True for one of the game's recipe names (a tray slot that stands for a recipe).
    /// </summary>
    public static bool IsRecipe(string itemId)
    {
        return !string.IsNullOrEmpty(itemId) && RECIPE_PRODUCT_IDS.ContainsKey(itemId);
    }

    /// <summary>
    /// A pack is free only when there is no product to buy for it.
    /// </summary>
    public static bool IsPackFree(string productId)
    {
        return string.IsNullOrEmpty(productId);
    }

    /// <summary>
    /// A recipe may be started when its pack is free or bought, or when trial runs are left (the
    /// saved count, or the configured RecipeTrialCount when none is saved). The card that asks starts
    /// the recipe at once, so a trial run that lets it start is used up.
    /// </summary>
    public static bool CheckRecipeUnlockedFreeOrTrialRunsAvailable(string recipeName)
    {
        string productId = MapRecipeNameToProductId(recipeName);
        if (IsPackFree(productId) || NorleRiaLockableItem.IsPackUnlocked(productId))
        {
            return true;
        }

        string trialKey = MapRecipeNameToTrialKey(recipeName);
        int trialRuns = SaveManager.Instance.Load(trialKey, ConfigurationManager.Instance.GetIntValue(GameConstants.RECIPE_TRIAL_KEY, 0));
        if (trialRuns <= 0)
        {
            return false;
        }
        SaveManager.Instance.Save(trialKey, trialRuns - 1);
        return true;
    }

    /// <summary>
    /// Slow devices go through the loading screen between the big scenes.
    /// </summary>
    public static bool ShowLoadingScreen()
    {
        return HardwareManager.Instance.IsLowEndDevice();
    }

    /// <summary>
    /// A platform message box (the native alert).
    /// </summary>
    public static void ShowMessageBox(string message)
    {
        NativeMessageBox.Show(message);
    }

    /// <summary>
    /// Values for an appliance ("Oven"): the configuration's table under that key, or else the
    /// game's defaults (GameConstants.STEP_DEFAULT_VALUES). Null when neither has one.
    /// </summary>
    public static Hashtable LoadValues(string key)
    {
        Hashtable values = ConfigurationManager.Instance.GetObjectValue(key, null) as Hashtable;
        if (values == null)
        {
            values = GameConstants.STEP_DEFAULT_VALUES[key] as Hashtable;
        }
        return values;
    }

    /// <summary>
    /// Writes the texture as PNG to directory/name.png, creating the directory.
    /// </summary>
    public static void SaveTexture(string directory, string name, Texture2D texture)
    {
        if (texture == null)
        {
            Debug.LogWarning("GenericFunctions.SaveTexture: no texture to save as " + name);
            return;
        }
        ImageFileManager.SaveTextureToDisk(directory, name + TEXTURE_FILE_EXTENSION, texture);
    }

    /// <summary>
    /// The texture saved as directory/name.png, or null when there is none.
    /// </summary>
    public static Texture LoadTexture(string directory, string name)
    {
        return ImageFileManager.LoadTextureFromDisk(directory, name + TEXTURE_FILE_EXTENSION);
    }

    /// <summary>
    /// Removes the eating photo of the food once it has been eaten.
    /// </summary>
    public static void DeleteTextures(string name)
    {
        ImageFileManager.DeleteFileFromDisk(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, name + TEXTURE_FILE_EXTENSION);
    }

    public static bool SpriteExistsInAtlasData(BudgeSpriteAtlasData atlasData, string spriteName)
    {
        if (atlasData == null || atlasData.SpriteDataList == null)
        {
            return false;
        }

        foreach (SpriteData spriteData in atlasData.SpriteDataList)
        {
            if (spriteData != null && spriteData.name == spriteName)
            {
                return true;
            }
        }
        return false;
    }
}
