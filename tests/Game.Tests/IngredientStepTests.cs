/*
 * Exercises the recipe steps that put ingredients into a bowl by building small scene setups and
 * prefabs, opening a step through the recipe flow, and then driving it with taps, drags, device
 * tilt and simulated time. Most tests register their prefabs, plain screens and scene setup before
 * OpenStep, then check bowl contents, recipe quantities and the last flow action. Fixed positions
 * tie the helpers together: the cupcake ingredients sit in a row at y = -3, the bowl's pour anchor
 * lands at OverBowl, and tray slot n is touched at (2n, -4), where the opened tray puts its items.
 * The Play helpers follow their gestures with EngineHost.Advance, so moves, drops and tray slides
 * get a second or two of simulated time before the next check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The steps that put ingredients into a bowl (choose, add, add from the tray, food colouring), played
// through their screens from the recipe flow. The scene objects and prefabs they use are built here.
public class IngredientStepTests : StepTest
{
    /// <summary>
    /// The scene setups anchor the bowl here, so the 3 by 3 dragging zone from BowlPrefab covers x
    /// from -3.5 to -0.5 and y from -1.5 to 1.5.
    /// </summary>
    private static readonly Vector3 BowlPosition = new Vector3(-2f, 0f, 0f);
    // Where the bowl's pouring anchor puts an ingredient over the bowl.
    private static readonly Vector3 OverBowl = new Vector3(-2f, 1.5f, 0f);
    // Where an ingredient picked from the tray waits.
    private static readonly Vector3 Picked = new Vector3(3f, 0f, 0f);
    /// <summary>
    /// AddNextButton places Next here, and the colouring test taps this point to press it.
    /// </summary>
    private static readonly Vector3 NextButtonPosition = new Vector3(5f, 3f, 0f);

    #region Jobs

    /// <summary>
    /// The scene setup gets two ingredient anchors, at (0, -3) and (3, -3). The tap hits the
    /// second, which the assertions expect to be Potato: it is handed to the cutting step as its
    /// Ingredient parameter and kept in PersistantIngredients.
    /// </summary>
    [Fact]
    public void ChooseIngredient_TappingAChoiceHandsItToTheNextStep()
    {
        IngredientPrefab("Carrot", typeof(IngredientObject));
        IngredientPrefab("Potato", typeof(IngredientObject));
        SceneSetup<ChooseIngredientSceneSetup>(Views["ChooseIngredientStepView"], BowlPosition, new Vector3(0f, -3f, 0f), new Vector3(3f, -3f, 0f));
        PlainViews("IngredientCuttingStepView");

        OpenStep<ChooseIngredientRecipeStep>("Soup");
        Tap(new Vector3(3f, -3f, 0f));

        Assert.Equal("GO_TO_INGREDIENT_CUTTING_RECIPE_STEP", Actions.Last());
        RecipeStep next = (RecipeStep)LastParameters["STEP"];
        Assert.Equal("Potato", ((RecipeIngredient)next.StepParameters["Ingredient"]).IngredientType);
        Assert.True(RecipeManager.Instance.PersistantIngredients.ContainsKey("Potato"));
    }

    [Fact]
    public void AddIngredients_DragThenTapOrTiltPoursEachIngredientAndFinishesTheStep()
    {
        CupcakeIngredientsScreen(Views["AddIngredientsStepView"]);

        AddIngredientsRecipeStep step = OpenStep<AddIngredientsRecipeStep>("Cupcake");
        Bowl bowl = CurrentView<AddIngredientsStepView>().BowlInView;
        DragOntoBowl(Flour);
        // Flour was built to need two taps, so the first tap over the bowl leaves it out and the
        // second pours it; Egg needs only one.
        Tap(OverBowl);
        Assert.False(bowl.ContainsIngredient("Flour"));
        Tap(OverBowl);
        Assert.True(bowl.ContainsIngredient("Flour"));
        DragOntoBowl(Egg);
        Tap(OverBowl);
        DragOntoBowl(Milk);
        Assert.False(bowl.ContainsIngredient("Milk"));
        // Milk is a tiltable, so only Tilt pours it; after that all three are added and the flow
        // moves on to food colouring.
        Tilt();

        Assert.Equal(50f, bowl.CurrentIngredientsInBowl["Milk"]);
        Assert.True(bowl.ContainsIngredient("Egg"));
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { "Flour", "Egg", "Milk" }.Select(i => step.AddedIngredientsForInstruction[i].Quantity));
        Assert.Equal("GO_TO_ADD_FOOD_COLORING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AddMultipleIngredients_PouredIngredientsWaitWhileOthersDropIn()
    {
        // The scene holds the sequential screen for the add-ingredients action.
        GameObject go = InactiveObject("AddIngredientsStepView");
        // The sequential screen is registered under the add-ingredients key before the scene setup
        // is attached to it.
        AddMultipleIngredientsStepView view = go.AddComponent<AddMultipleIngredientsStepView>();
        FlowManager.Instance.RegisterView("AddIngredientsStepView", view);
        CupcakeIngredientsScreen(view, dropping: true);

        OpenStep<AddIngredientsRecipeStep>("Cupcake");
        Bowl bowl = view.BowlInView;
        // Drag is used without DragOntoBowl's one-second wait so that the state can be checked
        // while flour is still dropping. After 8 frames Egg can already be touched, but Milk stays
        // inactive until Flour has landed.
        Drag(Flour, BowlPosition);
        EngineHost.RunFrames(8);
        Assert.True(TouchableAt(Egg).IsActive);
        Assert.False(TouchableAt(Milk).IsActive);
        EngineHost.Advance(1f);
        Assert.True(bowl.ContainsIngredient("Flour"));
        Assert.True(TouchableAt(Milk).IsActive);
        DragOntoBowl(Egg);
        DragOntoBowl(Milk);
        Tilt();

        Assert.True(bowl.ContainsIngredient("Egg"));
        Assert.True(bowl.ContainsIngredient("Milk"));
        Assert.Equal("GO_TO_ADD_FOOD_COLORING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AddDynamicIngredients_TrayPicksPouredInFinishTheStepAtTheCount()
    {
        SoupScreensBefore();
        PlainViews("CustomAddDynamicIngredientsStepView");
        BowlPrefab("SoupPot");
        TrayPrefab();
        DropPrefab("Peas");
        DropPrefab("Carrot");
        // Only the bowl anchor and the Picked anchor are given, so a tray pick waits at (3, 0)
        // before it is dragged to the pot.
        SceneSetup<AddIngredientsSceneSetup>(Views["AddDynamicIngredientsStepView"], BowlPosition, Picked);

        AddDynamicIngredientsRecipeStep step = OpenStep<AddDynamicIngredientsRecipeStep>("Soup");
        Bowl pot = CurrentView<AddDynamicIngredientsStepView>().BowlInView;
        // Slot 1 is expected to hold Peas and slot 0 Carrot. After the first pour the flow action
        // still repeats this step, and the second pick moves it on to the custom step.
        TapInTray(1);
        PourPicked();
        Assert.True(pot.ContainsIngredient("Peas"));
        Assert.Equal(1f, RecipeManager.Instance.CurrentRecipeIngredients["Peas"].Quantity);
        Assert.Equal("GO_TO_ADD_DYNAMIC_INGREDIENTS_RECIPE_STEP", Actions.Last());
        TapInTray(0);
        PourPicked();

        Assert.True(pot.ContainsIngredient("Carrot"));
        Assert.Equal(1f, RecipeManager.Instance.CurrentRecipeIngredients["Carrot"].Quantity);
        Assert.Equal(2, step.AddedIngredientsForInstruction.Count);
        Assert.Equal("GO_TO_CUSTOM_ADD_DYNAMIC_INGREDIENTS_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AddDynamicIngredients_WithAnExactCountNextIsNotOfferedBeforeAnyPick()
    {
        SoupScreensBefore();
        PlainViews("CustomAddDynamicIngredientsStepView");
        BowlPrefab("SoupPot");
        TrayPrefab();
        DropPrefab("Peas");
        DropPrefab("Carrot");
        SceneSetup<AddIngredientsSceneSetup>(Views["AddDynamicIngredientsStepView"], BowlPosition, Picked);
        // With an exact count, the Next button stays hidden both after the tray opens and after
        // the first of the required picks.
        UIButton next = AddNextButton(Views["AddDynamicIngredientsStepView"], NextButtonPosition, Vector3.one);

        OpenStep<AddDynamicIngredientsRecipeStep>("Soup");
        EngineHost.Advance(1f);
        Assert.False(next.gameObject.activeSelf);
        TapInTray(1);
        PourPicked();

        Assert.False(next.gameObject.activeSelf);
        Assert.Equal("GO_TO_ADD_DYNAMIC_INGREDIENTS_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void CustomAddDynamicIngredients_NextShowsFromTheMinimumAndTheMaximumFinishes()
    {
        // The button is added before OpenCustomAddDynamic builds the scene on this same view and
        // opens the step.
        UIButton next = AddNextButton(Views["CustomAddDynamicIngredientsStepView"], NextButtonPosition, Vector3.one);
        CustomAddDynamicIngredientsRecipeStep step = OpenCustomAddDynamic();
        EngineHost.Advance(1f);
        Assert.False(next.gameObject.activeSelf);

        // The first pick reaches the minimum and shows Next. The second is dragged out of the tray
        // instead of tapped and keeps the step open. The third reaches the maximum and ends the
        // step.
        TapInTray(0);
        PourPicked();
        Assert.True(next.gameObject.activeSelf);
        DropFromTray(1);
        PourPicked();
        Assert.Equal("GO_TO_CUSTOM_ADD_DYNAMIC_INGREDIENTS_RECIPE_STEP", Actions.Last());
        TapInTray(2);
        PourPicked();

        // The keys are sorted so the check does not depend on dictionary order.
        Assert.Equal(new[] { "Carrot", "Peas", "Potato" }, step.AddedIngredientsForInstruction.Keys.OrderBy(k => k));
        Assert.Equal("GO_TO_LUNCHBOX_APPLIANCE_SELECTION_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AddFoodColoring_PickedColourDropsIntoTheBowl()
    {
        FoodColoringScreens();
        PlainViews("CustomFoodColoringStepView");
        // The dropper's three taps are more than the two drops tapped below, so it is not emptied
        // here.
        DropperPrefab("FoodColoringRed", typeof(FoodColoringIngredientObject), 3);
        AddNextButton(Views["AddFoodColoringStepView"], NextButtonPosition, Vector3.one);

        AddFoodColoringRecipeStep step = OpenStep<AddFoodColoringRecipeStep>("Cupcake");
        Bowl bowl = (Bowl)RecipeManager.Instance.BowlsInRecipe["MixingBowl"];
        // Slot 1 holds the picked colour. Its two drops are expected alike in the step's record,
        // the recipe's quantities and the bowl's colouring.
        TapInTray(1);
        TapDropper(2);

        Assert.Equal(2f, step.AddedItems["FoodColoringRed"]);
        Assert.Equal(2f, RecipeManager.Instance.CurrentRecipeIngredients["FoodColoringRed"].Quantity);
        Assert.Equal(2f, bowl.FoodColoringIngredients["FoodColoringRed"]);
        // Next is pressed at its position, and two frames run before the flow action is checked.
        Tap(NextButtonPosition);
        EngineHost.RunFrames(2);
        Assert.Equal("GO_TO_CUSTOM_FOOD_COLORING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void CustomFoodColoring_ThreeDropsOfThePickedColourFinishTheStep()
    {
        FoodColoringScreens();
        PlainViews("AddFoodColoringStepView", "MixingStepView");
        BowlPrefab("TransferCupcakePot");
        // The dropper holds more than the step takes: the third drop ends the step, not the dropper.
        GameObject dropper = DropperPrefab("FoodColoring", typeof(CustomFoodColoringIngredientObject), 5);
        GameObject splash = Child(dropper, "Splash");
        // The custom dropper gets a particle system on its own Splash child as its splash.
        dropper.GetComponent<CustomFoodColoringIngredientObject>().m_SplashParticle = splash.AddComponent<ParticleSystem>();
        AddNextButton(Views["CustomFoodColoringStepView"], NextButtonPosition, Vector3.one);

        CustomFoodColoringRecipeStep step = OpenStep<CustomFoodColoringRecipeStep>("Cupcake");
        Bowl pot = (Bowl)RecipeManager.Instance.BowlsInRecipe["TransferCupcakePot"];
        // The pot comes in from far off to the side.
        EngineHost.Advance(2f);
        // After two drops the step is still open; the third drop ends it and moves the flow to
        // mixing.
        TapInTray(1);
        TapDropper(2);
        Assert.Equal("GO_TO_CUSTOM_FOOD_COLORING_RECIPE_STEP", Actions.Last());
        TapDropper(1);

        Assert.Equal(3f, step.AddedItems["FoodColoringRed"]);
        Assert.Equal(3f, pot.FoodColoringIngredients["FoodColoringRed"]);
        Assert.Equal("GO_TO_MIXING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BowlCopy_TheCopiedColouringReplacesTheBowlsOwn()
    {
        // Every screen except the bowl copy screen is plain.
        PlainViewsExcept("BowlCopyStepView");
        BowlPrefab("MixingBowl");
        BowlPrefab("TransferCupcakePot");
        OpenStep<MixingRecipeStep>("Cupcake");
        Bowl bowl = (Bowl)RecipeManager.Instance.GetRecipeItem("MixingBowl");
        Bowl pot = (Bowl)RecipeManager.Instance.GetRecipeItem("TransferCupcakePot");
        // Each colouring is added to the recipe's ingredients before it goes into a bowl: red, 2
        // drops, into the mixing bowl and blue, 3 drops, into the pot.
        RecipeManager.Instance.AddIngredientToRecipe("FoodColoringRed", 2f, BakingEnums.eIngredientUnit.DROP);
        bowl.AddFoodColoring("FoodColoringRed", 2f);
        RecipeManager.Instance.AddIngredientToRecipe("FoodColoringBlue", 3f, BakingEnums.eIngredientUnit.DROP);
        pot.AddFoodColoring("FoodColoringBlue", 3f);

        // After the next step and three frames, the bowl holds only the pot's blue; its own red is
        // gone instead of being added to.
        RecipeManager.Instance.GoToNextStep();
        EngineHost.RunFrames(3);

        Assert.Equal(new Dictionary<string, float> { { "FoodColoringBlue", 3f } }, bowl.FoodColoringIngredients);
    }

    #endregion

    #region Rules

    [Fact]
    public void AddIngredients_AnIngredientDroppedBesideTheBowlGoesBackAndPoursNothing()
    {
        CupcakeIngredientsScreen(Views["AddIngredientsStepView"]);
        OpenStep<AddIngredientsRecipeStep>("Cupcake");
        IngredientObject flour = TouchableAt(Flour).GetComponentInParent<IngredientObject>();

        // (4, 2) lies outside the bowl's dragging zone. After a second the flour is back at its
        // anchor and idle, and the two taps over the bowl pour nothing.
        Drag(Flour, new Vector3(4f, 2f, 0f));
        EngineHost.Advance(1f);
        Tap(OverBowl);
        Tap(OverBowl);

        Assert.Equal(Flour, flour.TouchableObject.transform.position);
        Assert.Equal(IngredientObject.eIngredientObjectState.IDLE, flour.CurrentState);
        Assert.False(CurrentView<AddIngredientsStepView>().BowlInView.ContainsIngredient("Flour"));
        Assert.Equal("GO_TO_ADD_INGREDIENTS_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AddIngredients_AnIngredientSentToTheBowlOnStartStopsItsOffsetOnceFromTheAnchor()
    {
        CupcakeIngredientsScreen(Views["AddIngredientsStepView"]);
        // This loads the Egg prefab that CupcakeIngredientsScreen registered at this path and
        // changes it before OpenStep.
        IngredientObject eggPrefab = Resources.Load<GameObject>("Prefabs/GameScene/Egg").GetComponent<IngredientObject>();
        eggPrefab.m_MoveToAnchorOnStart = true;
        eggPrefab.m_AnchorPositionOffset = new Vector3(0.5f, 0f, 0f);

        OpenStep<AddIngredientsRecipeStep>("Cupcake");
        EngineHost.Advance(1f);

        IngredientObject egg = UnityEngine.Object.FindObjectsOfType<IngredientObject>().Single(i => i.ItemID == "Egg");
        // OverBowl.x + 0.5 is -1.5, and the egg is expected to rest there to three decimal places.
        Assert.Equal(OverBowl.x + 0.5f, egg.TouchableObject.transform.position.x, 3);
    }

    [Fact]
    public void AddIngredients_AMeltingTiltableWithoutAFallingClipStillPoursIntoTheBowl()
    {
        CupcakeIngredientsScreen(Views["AddIngredientsStepView"]);
        // Milk is built again at the same path as a melting tiltable with a PouringTilt, but
        // without the Stream child and looping clip that TiltablePrefab adds.
        GameObject milk = IngredientPrefab("Milk", typeof(MeltingTiltableIngredientObject));
        milk.GetComponent<MeltingTiltableIngredientObject>().m_Tilt = milk.AddComponent<PouringTilt>();

        OpenStep<AddIngredientsRecipeStep>("Cupcake");
        DragOntoBowl(Milk);
        Tilt();

        Assert.True(CurrentView<AddIngredientsStepView>().BowlInView.ContainsIngredient("Milk"));
    }

    /// <summary>
    /// Each row gives the attributes, then whether the count is exact, the exact number (-1 when
    /// not exact) and the range bounds (0 when exact). A lone min of 2 gives a range of 2 to 2, and
    /// numberToAdd wins when both kinds are present.
    /// </summary>
    [Theory]
    [InlineData("numberToAdd=\"2\"", true, 2, 0, 0)]
    [InlineData("minNumberOfIngredientToAdd=\"1\" maxNumberOfIngredientToAdd=\"3\"", false, -1, 1, 3)]
    [InlineData("minNumberOfIngredientToAdd=\"2\"", false, -1, 2, 2)]
    [InlineData("maxNumberOfIngredientToAdd=\"4\"", false, -1, 4, 4)]
    [InlineData("numberToAdd=\"2\" minNumberOfIngredientToAdd=\"1\"", true, 2, 0, 0)]
    public void AddDynamicIngredients_TheCountIsExactOrARangeWhoseMissingBoundIsTheOther(string attributes, bool exact, int number, int min, int max)
    {
        // The attributes are parsed into an element that goes straight to the step's constructor,
        // so no recipe file, scene or screen is involved.
        Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
        parser.LoadXml("<AddDynamicIngredients " + attributes + "/>");

        AddDynamicIngredientsRecipeStep step = new AddDynamicIngredientsRecipeStep(parser.ToXml());

        Assert.Equal(exact, step.UseExactNumberOfIngredients);
        Assert.Equal(number, step.NumberToAdd);
        Assert.Equal(min, step.MinNumberOfIngredients);
        Assert.Equal(max, step.MaxNumberOfIngredients);
    }

    [Fact]
    public void AddFoodColoring_WithASingleColourNextWaitsForTheRequiredDrops()
    {
        // The Cupcake recipe is read from disk and registered again without its blue scroll item,
        // which leaves red as the only colour. This happens before any screen or step is built.
        string cupcake = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "XML/Recipes/Cupcake.xml"));
        EngineHost.AddResource("XML/Recipes/Cupcake", new TextAsset(cupcake.Replace("<ScrollItem name=\"FoodColoringBlue\"/>", "")));
        FoodColoringScreens();
        DropperPrefab("FoodColoringRed", typeof(FoodColoringIngredientObject), 5);
        UIButton next = AddNextButton(Views["AddFoodColoringStepView"], NextButtonPosition, Vector3.one);

        OpenStep<AddFoodColoringRecipeStep>("Cupcake");
        EngineHost.Advance(1f);
        // No tray item is tapped. Two drops keep Next hidden, the third shows it, and by then the
        // tray is expected to be closed.
        TapDropper(2);
        Assert.False(next.gameObject.activeSelf);
        TapDropper(1);

        Assert.True(next.gameObject.activeSelf);
        Assert.Equal(BakingTrayController.eTrayState.CLOSED, CurrentView<AddFoodColoringStepView>().GetComponentInChildren<BakingTrayController>().TrayState);
    }

    #endregion

    #region Scenes and prefabs

    /// <summary>
    /// These are the cupcake screen's ingredient anchors, in order; TouchableAt finds each
    /// ingredient by these positions.
    /// </summary>
    private static readonly Vector3 Flour = new Vector3(1f, -3f, 0f);
    private static readonly Vector3 Egg = new Vector3(3f, -3f, 0f);
    private static readonly Vector3 Milk = new Vector3(5f, -3f, 0f);

    // The cupcake's add-ingredients screen: the mixing bowl on the left and flour, egg and milk in a row.
    // Flour and egg are tapped (or, dropping, fall in on their own) and milk is tilted.
    private static void CupcakeIngredientsScreen(View view, bool dropping = false)
    {
        BowlPrefab("MixingBowl");
        foreach (string name in new[] { "Flour", "Egg" })
        {
            if (dropping)
            {
                // In dropping mode, Flour and Egg become drop prefabs whose touchable is marked as
                // a unique selectable object.
                SetField(DropPrefab(name).GetComponent<IngredientObject>().m_TouchableObject, "m_IsUniqueSelectableObject", true);
            }
            else
            {
                // Otherwise they are tappables: Flour needs two taps and Egg one.
                IngredientPrefab(name, typeof(TappableIngredientObject)).GetComponent<TappableIngredientObject>().m_NumberOfTap = name == "Flour" ? 2 : 1;
            }
        }
        TiltablePrefab("Milk");
        SceneSetup<AddIngredientsSceneSetup>(view, BowlPosition, Flour, Egg, Milk);
        // The colouring screen is the one the add step leads to when it finishes.
        PlainViews("AddFoodColoringStepView");
    }

    // The soup's screens before its tray steps belong to other parts.
    private static void SoupScreensBefore()
    {
        PlainViews("ChooseIngredientStepView", "IngredientCuttingStepView", "DynamicIngredientCuttingStepView");
    }

    /// <summary>
    /// Builds the soup pot with a transfer controller, the tray and three drop prefabs, sets up the
    /// scene on the custom screen and opens the custom step. Callers that want a Next button add it
    /// before calling.
    /// </summary>
    private CustomAddDynamicIngredientsRecipeStep OpenCustomAddDynamic()
    {
        SoupScreensBefore();
        PlainViews("AddDynamicIngredientsStepView", "LunchboxApplianceSelectionStepView");
        // The pot's transfer controller carries the hint shown while an ingredient waits.
        GameObject pot = BowlPrefab("SoupPot");
        HintAnimation hint = new GameObject("Hint").AddComponent<HintAnimation>();
        hint.transform.parent = pot.transform;
        pot.AddComponent<BowlTransferController>().m_HintAnimation = hint;
        TrayPrefab();
        DropPrefab("Peas");
        DropPrefab("Carrot");
        DropPrefab("Potato");
        SceneSetup<AddIngredientsSceneSetup>(Views["CustomAddDynamicIngredientsStepView"], BowlPosition, Picked);
        return OpenStep<CustomAddDynamicIngredientsRecipeStep>("Soup");
    }

    // The cupcake's colouring screens: the bowl anchor the screen places the bowl at, and the tray.
    private void FoodColoringScreens()
    {
        PlainViews("AddIngredientsStepView");
        BowlPrefab("MixingBowl");
        TrayPrefab();
        foreach (string key in new[] { "AddFoodColoringStepView", "CustomFoodColoringStepView" })
        {
            View view = Views[key];
            // Each colouring screen gets its bowl anchor at BowlPosition, which puts the bowl's
            // pour anchor at OverBowl, where TapDropper taps.
            SetField(view, "m_BowlAnchor", Child(view.transform, "Anchor", BowlPosition).transform);
        }
    }

    // The scene setup of a screen: its bowl anchor and ingredient anchors.
    private static void SceneSetup<TSetup>(View view, Vector3 bowl, params Vector3[] ingredients) where TSetup : SceneSetup
    {
        GameObject setupObject = Child(view.gameObject, "Setup");
        TSetup setup = setupObject.AddComponent<TSetup>();
        SetField(setup, "m_BowlAnchor", Child(setupObject, "Anchor", bowl).transform);
        // Every anchor is a child named Anchor, so the ingredient anchors are told apart only by
        // their place in the list, which follows the params order.
        SetField(setup, "m_IngredientAnchors", ingredients.Select(p => Child(setupObject, "Anchor", p).transform).ToList());
    }

    // A bowl of the recipe's components: one content, the anchor above it where ingredients pour and the
    // dragging zone around it.
    private static GameObject BowlPrefab(string name)
    {
        GameObject prefab = Prefab("Prefabs/GameScene/Bowl/" + name, typeof(Bowl));
        GameObject content = Child(prefab, "Content");
        prefab.GetComponent<BowlContentController>().m_BowlContents.Add(content.AddComponent<BowlContent>());
        SetField(prefab.GetComponent<BowlContentController>(), "m_LayerPath", "BowlLayers");
        Bowl bowl = prefab.GetComponent<Bowl>();
        // The offset OverBowl - BowlPosition is (0, 1.5, 0), so with the bowl at BowlPosition the
        // anchor lands at OverBowl.
        bowl.m_AddIngredientAnchor = Child(prefab, "Anchor", OverBowl - BowlPosition).transform;
        prefab.AddComponent<MeshRenderer>();
        // The tests drag ingredients into this 3 by 3 box, or beside it.
        bowl.m_DraggingZone = prefab.AddComponent<BoxCollider>();
        bowl.m_DraggingZone.size = new Vector3(3f, 3f, 1f);
        return prefab;
    }

    // An ingredient: its touchable part (a unit box) under the ingredient object, which observes it.
    private static GameObject IngredientPrefab(string name, Type ingredientType)
    {
        // The path matches the one the tests load with Resources.Load. ItemID is set to the same
        // name, which the tests then look up in bowls and recipe quantities.
        GameObject prefab = Prefab("Prefabs/GameScene/" + name, ingredientType);
        GameObject touch = Child(prefab, "Touch");
        touch.AddComponent<MeshRenderer>();
        touch.AddComponent<BoxCollider>();
        BakingTouchableObject touchable = touch.AddComponent<BakingTouchableObject>();
        IngredientObject ingredient = (IngredientObject)prefab.GetComponent(ingredientType);
        ingredient.m_TouchableObject = touchable;
        ingredient.ItemID = name;
        SetField(ingredient, "m_SubjectsList", new List<Subject> { touchable });
        return prefab;
    }

    // An ingredient that, once over the bowl, drops into it.
    private static GameObject DropPrefab(string name)
    {
        GameObject prefab = IngredientPrefab(name, typeof(IngredientObject));
        GameObject drop = Child(prefab, "Drop");
        drop.AddComponent<Animation>();
        drop.AddComponent<IngredientDropAnimation>().m_DropSpeed = 5f;
        return prefab;
    }

    // An ingredient poured by tilting the device: its stream is a looping add clip.
    private static void TiltablePrefab(string name)
    {
        GameObject prefab = IngredientPrefab(name, typeof(TiltableIngredientObject));
        GameObject stream = Child(prefab, "Stream");
        // The one-second loop clip is registered under the name IngredientTool_Shake.
        stream.AddComponent<Animation>().AddClip(new AnimationClip { wrapMode = WrapMode.Loop, length = 1f }, "IngredientTool_Shake");
        stream.AddComponent<LiquidAnimation>();
        prefab.GetComponent<TiltableIngredientObject>().m_Tilt = prefab.AddComponent<PouringTilt>();
    }

    // A food colouring dropper: each tap lets a drop fall; it is empty after that many taps.
    private static GameObject DropperPrefab(string name, Type dropperType, int taps)
    {
        GameObject prefab = IngredientPrefab(name, dropperType);
        // The explicit cast throws if dropperType is not FoodColoringIngredientObject or a
        // subclass such as CustomFoodColoringIngredientObject.
        FoodColoringIngredientObject dropper = (FoodColoringIngredientObject)prefab.GetComponent(dropperType);
        dropper.m_NumberOfTap = taps;
        GameObject drop = Child(prefab, "Drop");
        dropper.m_Drop = drop.AddComponent<BudgeSprite>();
        return prefab;
    }

    // The steps' tray: it slides up from below the screen; its list, drawn at 1/60 scale, puts its items
    // 2 apart (120 list units) from x = 0, and a finger moved half a unit across it drags an item out.
    private static void TrayPrefab()
    {
        GameObject prefab = Prefab("Prefabs/GameScene/Tray/DefaultTray", typeof(BakingTrayController));
        GameObject list = Child(prefab, "List");
        list.transform.localScale = Vector3.one / 60f;
        list.AddComponent<DraggableScrollItemController>().m_ItemDragDeltaTolerance = 0.5f;
        BakingTrayController tray = prefab.GetComponent<BakingTrayController>();
        // The tray slides from y = -10 to y = -4, and TapInTray and DropFromTray touch at y = -4,
        // where the opened tray puts its items.
        tray.m_ClosedLocalPosition = new Vector3(0f, -10f, 0f);
        tray.m_OpenedLocalPosition = new Vector3(0f, -4f, 0f);
    }

    #endregion

    #region Play

    private static BakingTouchableObject TouchableAt(Vector3 position)
    {
        // Single throws unless exactly one touchable lies within 0.01 of the position, so each
        // position must hold exactly one ingredient.
        return UnityEngine.Object.FindObjectsOfType<BakingTouchableObject>().Single(t => Vector3.Distance(t.transform.position, position) < 0.01f);
    }

    // Drags the ingredient onto the bowl and waits until it is over the bowl.
    private static void DragOntoBowl(Vector3 from)
    {
        // BowlPosition is the centre of the bowl's dragging zone.
        Drag(from, BowlPosition);
        EngineHost.Advance(1f);
    }

    // Tilts the device until the ingredient over the bowl is poured, then holds it level again.
    private static void Tilt()
    {
        // An acceleration of (-1, 0, 0) is held for one simulated second, then three frames run at
        // zero.
        EngineHost.Acceleration = new Vector3(-1f, 0f, 0f);
        EngineHost.Advance(1f);
        EngineHost.Acceleration = Vector3.zero;
        EngineHost.RunFrames(3);
    }

    // Taps the tray item in that slot once the tray is open.
    private static void TapInTray(int slot)
    {
        EngineHost.Advance(1f);
        // The first second lets the tray slide open. Slot n sits at x = 2n, so slot 2 is tapped at
        // (4, -4).
        Tap(new Vector3(2f * slot, -4f, 0f));
        EngineHost.Advance(1f);
    }

    // Drags the tray item in that slot up out of the tray and lets it go.
    private static void DropFromTray(int slot)
    {
        EngineHost.Advance(1f);
        // The drag goes 3 units straight up, far past the list's 0.5 tolerance, so the item leaves
        // the list as a drag and not as a tap.
        Drag(new Vector3(2f * slot, -4f, 0f), new Vector3(2f * slot, -1f, 0f));
        EngineHost.Advance(1f);
    }

    // Drags the ingredient picked from the tray onto the pot, where it drops in.
    private static void PourPicked()
    {
        // The ingredient starts from Picked, (3, 0), the scene setup's second anchor, and two
        // seconds pass before the next check.
        Drag(Picked, BowlPosition);
        EngineHost.Advance(2f);
    }

    // Taps the dropper over the bowl and lets the drops fall.
    private static void TapDropper(int taps)
    {
        for (int i = 0; i < taps; i++)
        {
            // Each tap lands on OverBowl; the drops get one second in all, after the last tap.
            Tap(OverBowl);
        }
        EngineHost.Advance(1f);
    }

    #endregion
}
