using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Two step screens in a row that show the same recipe item: the screen that goes hands the item over to
// the screen that comes, which slides it to its own place.
public class StepHandoffTests : StepTest
{
    private const string RECIPE = "StepHandoff";
    private const string RECIPE_XML = @"<?xml version=""1.0"" encoding=""utf-8""?>
<recipe ingredientKey=""SANDWICH_INGREDIENTS"" instructionKey=""SANDWICH_INSTRUCTIONS"">
  <Components>
    <Component name=""Box"" prefabName=""Box"" type=""RECIPE_ITEM""/>
  </Components>
  <steps>
    <SaveDessert><components><component name=""Box"" tag=""SceneItem""/></components></SaveDessert>
    <LunchBoxPayoff><components><component name=""Box"" tag=""SceneItem""/></components></LunchBoxPayoff>
  </steps>
</recipe>";
    // The same item on the way back: a payoff screen, then the save screen left backwards.
    private const string BACK_RECIPE = "StepHandoffBack";
    private const string BACK_RECIPE_XML = @"<?xml version=""1.0"" encoding=""utf-8""?>
<recipe ingredientKey=""SANDWICH_INGREDIENTS"" instructionKey=""SANDWICH_INSTRUCTIONS"">
  <Components>
    <Component name=""Box"" prefabName=""Box"" type=""RECIPE_ITEM""/>
  </Components>
  <steps>
    <Payoff><components><component name=""Box"" tag=""SceneItem""/></components></Payoff>
    <SaveDessert><components><component name=""Box"" tag=""SceneItem""/></components></SaveDessert>
  </steps>
</recipe>";

    public StepHandoffTests()
    {
        EngineHost.AddResource("XML/Recipes/" + RECIPE, new TextAsset(RECIPE_XML));
        EngineHost.AddResource("XML/Recipes/" + BACK_RECIPE, new TextAsset(BACK_RECIPE_XML));
        // The game's 1024x768 units: an item takes about a second to slide on or off screen.
        CameraInScreenPoints();
        GameObject box = Prefab("Prefabs/GameScene/RecipeItem/Box", typeof(RecipeItem), typeof(MeshRenderer));
        box.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(100f, 100f, 1f));
        SetAnchor(Views["SaveDessertStepView"], Vector3.zero);
        SetAnchor(Views["LunchBoxPayoffStepView"], new Vector3(0f, -50f, 0f));
        SetAnchor(Views["PayoffStepView"], new Vector3(0f, -50f, 0f));
    }

    [Fact]
    public void TheNextScreenTakesOverTheSharedItemAndOpens()
    {
        OpenStep<SaveDessertRecipeStep>(RECIPE);
        // The save screen slides the box in, puts it away, and moves on.
        EngineHost.Advance(3f);

        // The payoff opened: it slid the box in, finished and ended the recipe.
        Assert.Equal(new[] { "GO_TO_SAVE_DESSERT_RECIPE_STEP", "GO_TO_LUNCH_BOX_PAYOFF_RECIPE_STEP", "GO_TO_MAIN_MENU" },
            Actions.SkipWhile(action => action != "GO_TO_SAVE_DESSERT_RECIPE_STEP"));
        Assert.Equal(RecipeManager.eEndEvents.FINISHED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
    }

    [Fact]
    public void ThePreviousScreenTakesOverTheSharedItemAndOpens()
    {
        OpenStep<SaveDessertRecipeStep>(BACK_RECIPE);
        Views["SaveDessertStepView"].GainFocus(new Dictionary<string, object> { { "STEP_NAVIGATION_KEY", "PREVIOUS_STEP" } });
        EngineHost.Advance(3f);

        PayoffStepView payoff = CurrentView<PayoffStepView>();
        Assert.Equal(eStateId.OPENED, payoff.State);
        Assert.Equal(new Vector3(0f, -50f, 0f), RecipeManager.Instance.GetRecipeItem("Box").transform.position);
    }

    // The view's main anchor, which the scene wires in the editor.
    private static void SetAnchor(View view, Vector3 position)
    {
        SetField(view, "m_MainAnchor", Child(view.gameObject, "MainAnchor", position).transform);
    }
}
