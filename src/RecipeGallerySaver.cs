using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// A lazily created singleton that is not thread-safe. It photographs the finished dessert and
/// builds the gallery entry from the current recipe.
/// </summary>
public class RecipeGallerySaver
{
    public delegate void OnRecipeSavedDelegate();

    static RecipeGallerySaver m_Instance = null;
    public static RecipeGallerySaver Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new RecipeGallerySaver();

            return m_Instance;
        }
    }

    const string LOCALIZED_KEY_INGREDIENTS_TITLE = "INGREDIENTS_TITLE";
    const string LOCALIZED_KEY_INSTRUCTIONS_TITLE = "INSTRUCTIONS_TITLE";
    CompletedRecipeData m_CompletedRecipeData;

    /// <summary>
    /// The callback is kept across calls. A call with a null callback reuses the previous one.
    /// </summary>
    OnRecipeSavedDelegate m_OnRecipeSaved;

    public CompletedRecipeData CompletedRecipeData
    {
        get { return m_CompletedRecipeData; }
    }

    public void SaveToGallery(MonoBehaviour currentRecipeStepView, OnRecipeSavedDelegate onRecipeSavedCallback)
    {
        // When preconditions fail, the callback still fires at once, so callers always get their
        // continuation.
        if (!CanStartGallerySavingProcess())
        {
            if (onRecipeSavedCallback != null)
                onRecipeSavedCallback();
            return;
        }
        if (onRecipeSavedCallback == null)
            Debug.LogError("SaveCompletedRecipeData cannot be called without a callback assigned. Data may be corrupted if saving occurs in between two scenes.");
        else
            m_OnRecipeSaved = onRecipeSavedCallback;
        // The coroutine runs on the given view, so if that view is disabled or destroyed first,
        // the photo and the save never happen.
        currentRecipeStepView.StartCoroutine(TakePictureAndSaveRecipe());
    }

    private IEnumerator TakePictureAndSaveRecipe()
    {
        // Waits for end of frame so the photo captures the fully rendered frame.
        yield return new WaitForEndOfFrame();

        BakingPhotoManager.Instance.TakeRecipePhoto();

        // Save recipe in Gallery
        SaveRecipeToGallery();

        // Call requested callback if valid
        if (m_OnRecipeSaved != null)
        {
            // This is called even when no photo existed and nothing was saved.
            m_OnRecipeSaved();
        }
    }

    /// <summary>
    /// Actually saves a completed recipe (name, ingredients, instructions) and photo into the gallery.
    /// Also saves related special order savedata.
    /// </summary>
    private void SaveRecipeToGallery()
    {
        // No photo means no gallery entry, and also no save of the special order data.
        if (BakingPhotoManager.Instance.RecipePhoto != null)
        {
            string recipeTitle = LocalizationManager.Instance.GetLocalizedString(BakingEnums.AssetNameToEnum(RecipeManager.Instance.Recipe.RecipeName));
            string ingredientHeader = LocalizationManager.Instance.GetLocalizedString(LOCALIZED_KEY_INGREDIENTS_TITLE);
            string instructionHeader = LocalizationManager.Instance.GetLocalizedString(LOCALIZED_KEY_INSTRUCTIONS_TITLE);
            m_CompletedRecipeData = new CompletedRecipeData(recipeTitle, ingredientHeader, GetIngredients(), instructionHeader, GetInstructions(), RecipeManager.Instance.NewlyCompletedSpecialOrder, RecipeManager.Instance.Recipe.RecipeName);
            SaveToGalleryManager(m_CompletedRecipeData);
            SaveManager.Instance.Save();
        }
    }

    /// <summary>
    /// We grab the ingredients' list from an external system.
    /// Some adjustments are made here to make the list more readable.
    /// </summary>
    /// <returns>Returns a key translated by the external system and readjusted for UI display.</returns>
    private string GetIngredients()
    {
        string ingredientsList = string.Empty;
        if (!string.IsNullOrEmpty(RecipeManager.Instance.Recipe.IngredientKey))
        {
            // Get the localized ingredient string
            ingredientsList = LocalizationManager.Instance.GetLocalizedString(RecipeManager.Instance.Recipe.IngredientKey);

            if (!string.IsNullOrEmpty(ingredientsList))
            {
                // Set the final content in the ingredient variable
                for (int i = 0; i < RecipeManager.Instance.Recipe.NbRecipeSteps; i++)
                {
                    // Steps are read in their current list order, after any swaps or removals.
                    RecipeStep step = RecipeManager.Instance.Recipe.GetRecipeStep(i);

                    // Format the ingredient content
                    if (step.IngredientSectionIndex >= 0)
                    {
                        // Each step fills the placeholder "{n}" that matches its section index.
                        // Example: a step with index 2 replaces "{2}" with its ingredient text.
                        // Placeholders with no matching step stay in the text.
                        ingredientsList = ingredientsList.Replace("{" + step.IngredientSectionIndex + "}", step.GetIngredientText());
                    }
                }

                // Clean the text
                ingredientsList = ingredientsList.Replace("\r\n", "\n");
                // Line endings are normalised before splitting, so CRLF, CR and LF text all split
                // the same way.
                ingredientsList = ingredientsList.Replace("\r", "\n");
                // Blank lines are dropped, and each kept line ends with "\n/\n". The slash line
                // appears to act as a separator in the gallery text.
                string[] ingredientsArray = ingredientsList.Split(new char[] { '\n' });

                // Format the string to split the ingredient lines
                ingredientsList = string.Empty;
                foreach (string line in ingredientsArray)
                {
                    // Make sure we don't take empty lines
                    if (!string.IsNullOrEmpty(line.Trim()))
                        ingredientsList += line + "\n/\n";
                }
            }
        }

        return ingredientsList;
    }

    /// <summary>
    /// We grab the instruction steps from an external system.
    /// Some adjustments are made here to make the list more readable to the user inside the gallery.
    /// </summary>
    /// <returns>Returns readjusted instructions.</returns>
    private string GetInstructions()
    {
        string instructions = string.Empty;
        if (!string.IsNullOrEmpty(RecipeManager.Instance.Recipe.InstructionKey))
        {
            // Get the localized instruction string
            instructions = LocalizationManager.Instance.GetLocalizedString(RecipeManager.Instance.Recipe.InstructionKey);

            if (!string.IsNullOrEmpty(instructions))
            {
                // Set the final content in the instruction variable
                for (int i = 0; i < RecipeManager.Instance.Recipe.NbRecipeSteps; i++)
                {
                    RecipeStep step = RecipeManager.Instance.Recipe.GetRecipeStep(i);

                    // Format the instruction content
                    if (step.InstructionSectionIndex >= 0)
                    {
                        // This uses the same placeholder scheme as the ingredients, keyed by each
                        // step's instruction section index.
                        instructions = instructions.Replace("{" + step.InstructionSectionIndex + "}", step.GetInstruction());
                    }
                }

                // Clean the text
                instructions = instructions.Replace("\r\n", "\n");
                instructions = instructions.Replace("\r", "\n");
                string[] instructionArray = instructions.Split(new char[] { '\n' });

                // Index the steps and format the string to split the instruction lines
                int nbStep = 1;
                instructions = string.Empty;
                foreach (string line in instructionArray)
                {
                    // Make sure we don't take empty lines
                    if (!string.IsNullOrEmpty(line.Trim()))
                        instructions += string.Format("{0}. {1}\n/\n", nbStep++, line);
                }
            }
        }

        return instructions;
    }

    private bool CanStartGallerySavingProcess()
    {
        if (RecipeManager.IsInstanceNull)
        {
            Debug.LogWarning("Trying to Save completed recipe data, but RecipeManager is not instantiated yet. Skipping.");
            return false;
        }
        // A current step is required, which implies an active recipe that GetIngredients and
        // GetInstructions can read.
        if (RecipeManager.Instance.GetCurrentRecipeStep() == null)
        {
            Debug.LogWarning("Trying to Save completed recipe data, but there is curently no step instantiated. Skipping.");
            return false;
        }
        return true;
    }

    private void SaveToGalleryManager(CompletedRecipeData recipeData)
    {
    }
}
