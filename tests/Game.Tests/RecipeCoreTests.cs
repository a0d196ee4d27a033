/*
 * Recipes are read from their XML resources, either straight into a Recipe or through
 * RecipeManager, which opens steps one at a time. Each manager move is checked by the last flow
 * action and its parameters, where STEP holds the step object opened and STEP_NAVIGATION_KEY the
 * direction. Tests that change a recipe or settings do it before or after LoadRecipe as the case
 * needs, since loading is what applies configured reordering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using UnityEngine;
using Xunit;

// The recipe core: recipes load from their XML and their steps follow one another through the flow.
public class RecipeCoreTests : GameTest
{
    [Theory]
    [InlineData("Sandwich", "Sandwich")]
    [InlineData("Soup", "SoupPot")]
    [InlineData("Cupcake", "Cupcake")]
    [InlineData("Kebabs", "Kebabs")]
    public void EachRecipeFileLoadsWithItsStepsAndComponents(string recipeName, string component)
    {
        // A Recipe is built from its resource path alone, without the manager, so no step is
        // opened and no flow action is sent.
        Recipe recipe = new Recipe(recipeName, "XML/Recipes/" + recipeName);

        Assert.True(recipe.NbRecipeSteps > 10);
        Assert.IsType<IntroRecipeStep>(recipe.GetRecipeStep(0));
        Assert.IsType<LunchBoxPayoffRecipeStep>(recipe.GetRecipeStep(recipe.NbRecipeSteps - 1));
        // Components maps to dictionaries keyed by id; this passes when any of them holds the
        // expected id, such as "SoupPot" for the Soup recipe.
        Assert.Contains(recipe.Components.Values, byId => byId.ContainsKey(component));
        Assert.NotNull(recipe.GetRecipeStep("LunchBoxSticker"));
    }

    [Fact]
    public void LoadingARecipeOpensItsFirstStep()
    {
        RecipeManager.Instance.LoadRecipe("Sandwich");

        Assert.Equal("GO_TO_INTRO_RECIPE_STEP", Actions.Last());
        Assert.IsType<IntroRecipeStep>(LastParameters["STEP"]);
        Assert.Equal("NEXT_STEP", LastParameters["STEP_NAVIGATION_KEY"]);
        Assert.True(RecipeManager.Instance.Ingredients.ContainsKey("Flour"));
    }

    [Fact]
    public void WalkingEveryStepEndsTheRecipeAsFinished()
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe("Kebabs");
        int steps = manager.Recipe.NbRecipeSteps;

        // The loop starts at 1 because LoadRecipe has already opened step 0; each move must hand
        // the flow that very step object.
        for (int i = 1; i < steps; i++)
        {
            manager.GoToNextStep();
            Assert.Same(manager.Recipe.GetRecipeStep(i), LastParameters["STEP"]);
        }
        Assert.True(manager.IsLastStep());
        // Moving past the last step ends the recipe instead of opening another step.
        manager.GoToNextStep();

        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        Assert.Equal(RecipeManager.eEndEvents.FINISHED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
        // A Recipe loaded anew after finishing is expected to no longer be a first-time
        // experience.
        Assert.False(new Recipe("Kebabs", "XML/Recipes/Kebabs").IsFirstTimeUserExperience);
    }

    [Fact]
    public void GoingBackPassesOverStepsThatSkipOnPrevious()
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe("Cupcake");
        int mixing = IndexOf<MixingRecipeStep>(manager.Recipe);
        // Going back from the bowl copy step is expected to land just before the mixing step, so
        // the steps from mixing onward are passed over.
        while (!(manager.GetCurrentRecipeStep() is BowlCopyRecipeStep))
        {
            manager.GoToNextStep();
        }

        manager.GoToPreviousStep();

        Assert.Equal("PREVIOUS_STEP", LastParameters["STEP_NAVIGATION_KEY"]);
        Assert.Same(manager.Recipe.GetRecipeStep(mixing - 1), LastParameters["STEP"]);
    }

    // A step whose requirements are never met, as a recipe may hold.
    private class UnmetStep : EmptyRecipeStep
    {
        /// <summary>
        /// The step is built from an element named Empty with no attributes or children.
        /// </summary>
        public UnmetStep() : base(new SecurityElement("Empty"))
        {
        }

        public override bool AreRequirementsMet()
        {
            return false;
        }
    }

    [Fact]
    public void AStepWhoseRequirementsAreNotMetIsPassedOver()
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe("Sandwich");
        // The private step list is reached by reflection so the unmet step goes right after the
        // intro; the old second step is then at index 2.
        List<RecipeStep> steps = (List<RecipeStep>)typeof(Recipe).GetField("m_RecipeSteps", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.Recipe);
        steps.Insert(1, new UnmetStep());

        manager.GoToNextStep();

        Assert.Same(steps[2], LastParameters["STEP"]);
        Assert.Same(steps[2], manager.GetCurrentRecipeStep());
    }

    [Fact]
    public void AbandoningKeepsTheFirstTimeFlagAndReportsStopped()
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe("Soup");
        Assert.True(manager.Recipe.IsFirstTimeUserExperience);

        // Passing true here is expected to report STOPPED and leave the first-time flag set.
        manager.ExitRecipe(true);

        Assert.Equal(RecipeManager.eEndEvents.STOPPED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
        Assert.True(new Recipe("Soup", "XML/Recipes/Soup").IsFirstTimeUserExperience);
    }

    [Fact]
    public void SavedItemsRoundTripThroughTheSaveFile()
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe("Kebabs");
        // A duplicate add keeps both entries, and the removal drops Banana, so Cutting saves as
        // two Strawberry.
        manager.AddToSaveItemList("Strawberry", "Cutting");
        manager.AddToSaveItemList("Strawberry", "Cutting");
        manager.AddToSaveItemList("Banana", "Cutting");
        manager.RemoveFromSaveItemList("Banana", "Cutting");
        manager.AddToSaveItemList("Skewer1", "SkewerSelection");
        manager.SaveItemsToDisk();
        SaveManager.Instance.Save();

        // Reset clears the in-memory state, so the assertions below only see what Load reads back.
        EngineHost.Reset();
        SaveManager.Instance.Load();

        Assert.Equal(new[] { "Strawberry", "Strawberry" }, RecipeManager.Instance.GetItemsFromStep("KEBABS", "Cutting"));
        Assert.Equal(new[] { "Skewer1" }, RecipeManager.Instance.GetItemsFromStep("KEBABS", "SkewerSelection"));
        // Items are saved under the recipe id in capitals, and the lookup with "Kebabs" returns
        // null, so the key is case-sensitive.
        Assert.Null(RecipeManager.Instance.GetItemsFromStep("Kebabs", "Cutting"));
    }

    [Fact]
    public void TheConfiguredSwapPutsTheBackgroundBeforeTheDrawing()
    {
        Configure("LunchBoxBackgroundPatternBeforeDrawing", "true");
        // A Recipe built directly keeps the file order, drawing then background; only LoadRecipe
        // applies the configured swap.
        Recipe plain = new Recipe("Sandwich", "XML/Recipes/Sandwich");
        int drawing = IndexOf<LunchBoxDrawingRecipeStep>(plain);
        Assert.Equal(drawing + 1, IndexOf<LunchBoxBackgroundRecipeStep>(plain));

        RecipeManager.Instance.LoadRecipe("Sandwich");

        Recipe swapped = RecipeManager.Instance.Recipe;
        Assert.Equal(drawing, IndexOf<LunchBoxBackgroundRecipeStep>(swapped));
        Assert.Equal(drawing + 1, IndexOf<LunchBoxDrawingRecipeStep>(swapped));
    }

    /// <summary>
    /// Uses "is", so a subclass of T also matches; returns the first such index, or -1 when none is
    /// found.
    /// </summary>
    private static int IndexOf<T>(Recipe recipe) where T : RecipeStep
    {
        for (int i = 0; i < recipe.NbRecipeSteps; i++)
        {
            if (recipe.GetRecipeStep(i) is T)
            {
                return i;
            }
        }
        return -1;
    }
}
