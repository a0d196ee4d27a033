/*
 * Tests the recipe steps that move something from one container to another, played through their
 * screens: appliance choice, spoon transfer, bowl and thermos transfer, and slush pouring. Each
 * test builds a minimal scene by registering code-made prefab assets under their resource paths.
 * It then opens the step, drives it with drags, taps, touches and device tilt while advancing
 * simulated time, and asserts on the recipe state held by RecipeManager and on the last flow
 * action recorded in Actions. The builders run before the step is opened, and bowls are read from
 * the recipe items only after it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The transfer steps and the appliance choice, played through their screens from the recipe flow.
// The scene here is in the game's units (the camera shows 1024 x 768 world units, one per pixel).
public class TransferStepTests : StepTest
{
    public TransferStepTests()
    {
        // With one world unit per screen pixel, the anchor offsets, collider sizes and drag
        // targets below can be read directly as pixels.
        CameraInScreenPoints();
    }

    // ---------- appliance selection ----------

    [Fact]
    public void ApplianceSelectionTakesTheApplianceChosenInTheMenu()
    {
        // The cupcake's selection step hands over to the appliance menu, where the MixingTool
        // button is tapped.
        ChooseInApplianceMenu<ApplianceSelectionRecipeStep>("Cupcake", "ApplianceSelectionStepView", "MixingTool");

        // The choice is stored under the appliance slot ("Mixer"), not under the tool's own name.
        Assert.Equal("MixingTool", RecipeManager.Instance.Recipe.SelectedAppliances["Mixer"]);
        // Actions.Last() is the most recent flow action, so this checks that the flow moved on to
        // adding ingredients.
        Assert.Equal("GO_TO_ADD_INGREDIENTS_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void LunchboxApplianceSelectionTakesTheApplianceChosenInTheMenu()
    {
        // Same path through the lunchbox variant for the soup, whose slot and chosen appliance are
        // both named Boiler.
        ChooseInApplianceMenu<LunchboxApplianceSelectionRecipeStep>("Soup", "LunchboxApplianceSelectionStepView", "Boiler");

        Assert.Equal("Boiler", RecipeManager.Instance.Recipe.SelectedAppliances["Boiler"]);
        Assert.Equal("GO_TO_BOILING_RECIPE_STEP", Actions.Last());
    }

    /// <summary>
    /// With automatic selection configured, the menu is skipped and the store purchase alone
    /// decides between the plain and the improved boiler.
    /// </summary>
    [Theory]
    [InlineData(false, "Boiler")]
    [InlineData(true, "ImprovedBoiler")]
    public void TheUpgradeIsChosenAutomaticallyOnlyWhenUnlocked(bool bought, string chosen)
    {
        Configure("SelectPaidToolAutomatically", "true");
        if (bought)
        {
            InAppStore.Instance.SetPurchasedForTest("UnlockAllKitchenTools");
        }
        // PlayStep is used because, with automatic selection, the step may finish in the same
        // frames it opens.
        PlainViewsExcept("LunchboxApplianceSelectionStepView", "ApplianceMenu");
        PlayStep<LunchboxApplianceSelectionRecipeStep>("Soup");

        // The menu was never requested, so the choice was made without it.
        Assert.DoesNotContain("GO_TO_APPLIANCE_MENU", Actions);
        Assert.Equal(chosen, RecipeManager.Instance.Recipe.SelectedAppliances["Boiler"]);
        Assert.Equal("GO_TO_BOILING_RECIPE_STEP", Actions.Last());
    }

    // Opens the selection step of the recipe, which opens the appliance menu, and taps that appliance's button.
    private void ChooseInApplianceMenu<TStep>(string recipe, string stepView, string appliance) where TStep : RecipeStep
    {
        // The button prefabs must be registered before the step opens; MenuButton later expects
        // the menu to hold ApplianceButton children made from them.
        ApplianceMenu menu = AddApplianceMenu();
        PlainViewsExcept(stepView, "ApplianceMenu");
        OpenStep<TStep>(recipe);
        // Opening the step must leave the menu as the flow's current view, otherwise the tap below
        // would hit nothing.
        Assert.Same(menu, FlowManager.Instance.CurrentView);

        // Single throws unless exactly one button carries that appliance name.
        Tap(MenuButton(menu, appliance).transform.position);
    }

    // ---------- spoon transfer ----------

    [Fact]
    public void SpoonTransferFillsEveryCupSpoonfulBySpoonfulThenFinishes()
    {
        (BowlAndSpoon giver, SpoonBowlReceiver receiver) = OpenSpoonTransfer();
        // The spoon's rest position; after every drag it is expected back at exactly this point.
        Vector3 spoon = giver.m_Spoon.transform.position;

        // A 10-step drag onto the first cup; the 3 seconds cover the three 0.2-second spoon clips
        // many times over.
        Drag(spoon, Cup(receiver, 0), 10);
        EngineHost.Advance(3f);
        // One of the two cups is filled, yet the step is still the current one.
        Assert.Equal(1, receiver.GetNumberOfRecipientsUnfilled());
        Assert.Equal(spoon, giver.m_Spoon.transform.position);
        Assert.Equal("GO_TO_SPOON_TRANSFER_RECIPE_STEP", Actions.Last());
        // On its way to the second cup the spoon passes over the filled one.
        Drag(spoon, Cup(receiver, 1), 10);
        EngineHost.Advance(3f);

        // Both cups filled, so the flow moves on to baking.
        Assert.Equal(0, receiver.GetNumberOfRecipientsUnfilled());
        Assert.Equal("GO_TO_BAKE_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void ASpoonReleasedAwayFromAnEmptyCupGoesBackAndFillsNothing()
    {
        (BowlAndSpoon giver, SpoonBowlReceiver receiver) = OpenSpoonTransfer();
        Vector3 spoon = giver.m_Spoon.transform.position;

        // The spoon rests at (-250, 20) relative to the world origin (bowl anchor plus 120 up);
        // this drop ends 250 units away at (-50, 170), far from both cups on the plate anchored at
        // x 250.
        Drag(spoon, spoon + new Vector3(200f, 150f, 0f), 10);
        EngineHost.Advance(3f);
        Assert.Equal(2, receiver.GetNumberOfRecipientsUnfilled());
        Assert.Equal(spoon, giver.m_Spoon.transform.position);

        // Dragging to the same cup twice fills it only once: unfilled goes from 2 to 1 and stays
        // at 1.
        Drag(spoon, Cup(receiver, 0), 10);
        EngineHost.Advance(3f);
        Drag(spoon, Cup(receiver, 0), 10);
        EngineHost.Advance(3f);
        Assert.Equal(1, receiver.GetNumberOfRecipientsUnfilled());
        Assert.Equal(spoon, giver.m_Spoon.transform.position);
        Assert.Equal("GO_TO_SPOON_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void GoingBackToTheSpoonTransferOffersEveryCupAgain()
    {
        (BowlAndSpoon giver, SpoonBowlReceiver receiver) = OpenSpoonTransfer();
        Vector3 spoon = giver.m_Spoon.transform.position;
        Drag(spoon, Cup(receiver, 0), 10);
        EngineHost.Advance(3f);
        Drag(spoon, Cup(receiver, 1), 10);
        EngineHost.Advance(3f);
        Assert.Equal("GO_TO_BAKE_RECIPE_STEP", Actions.Last());

        // Stepping back from baking reopens the spoon transfer, which must reset both cups to
        // unfilled.
        RecipeManager.Instance.GoToPreviousStep();
        EngineHost.Advance(2f);
        Assert.Equal(2, receiver.GetNumberOfRecipientsUnfilled());
        // The spoon bowl is looked up again from the recipe items before the next drag.
        giver = (BowlAndSpoon)RecipeManager.Instance.GetRecipeItem("SpoonBowl");
        Drag(giver.m_Spoon.transform.position, Cup(receiver, 0), 10);
        EngineHost.Advance(3f);

        Assert.Equal(1, receiver.GetNumberOfRecipientsUnfilled());
        // After one refill the step must not count the earlier pass and so stays current.
        Assert.Equal("GO_TO_SPOON_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    // The spoon transfer step open and its bowl and plate in place.
    private (BowlAndSpoon, SpoonBowlReceiver) OpenSpoonTransfer()
    {
        BuildSpoonTransferScene();
        OpenStep<SpoonTransferRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        // Both items come from the recipe by id after the step has run for 2 seconds.
        return ((BowlAndSpoon)RecipeManager.Instance.GetRecipeItem("SpoonBowl"), (SpoonBowlReceiver)RecipeManager.Instance.GetRecipeItem("MuffinPlate"));
    }

    private static Vector3 Cup(SpoonBowlReceiver receiver, int index)
    {
        // Cups are found by the names given at creation ("Cup0", "Cup1").
        return receiver.transform.Find("Cup" + index).position;
    }

    // The spoon transfer screen: the giving bowl with its spoon (which scoops, tilts into a cup,
    // shakes and comes back, each a clip) and the receiving plate with two cups.
    private void BuildSpoonTransferScene()
    {
        PlainViewsExcept("SpoonTransferStepView");
        // The scene setup places the giver 250 left and the receiver 250 right of centre, both 100
        // below it.
        GameObject setup = Child(Views["SpoonTransferStepView"].gameObject, "SceneSetup", Vector3.zero, typeof(SpoonTransferSceneSetup));
        setup.GetComponent<SpoonTransferSceneSetup>().m_GiverAnchor = Child(setup, "GiverAnchor", new Vector3(-250f, -100f, 0f)).transform;
        setup.GetComponent<SpoonTransferSceneSetup>().m_ReceiverAnchor = Child(setup, "ReceiverAnchor", new Vector3(250f, -100f, 0f)).transform;

        GameObject giver = Asset("Prefabs/GameScene/Bowl/SpoonBowl", typeof(BowlAndSpoon), typeof(MeshRenderer));
        giver.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 200f, 0f));
        WithContent(giver);
        // The spoon sits 120 above the bowl's centre; its 60 x 100 collider is what a drag
        // starting at its position grabs.
        GameObject spoon = Child(giver, "Spoon", new Vector3(0f, 120f, 0f), typeof(BakingTouchableObject), typeof(BoxCollider), typeof(SpoonTransferAnimation), typeof(Animation));
        spoon.GetComponent<BoxCollider>().size = new Vector3(60f, 100f, 1f);
        SpoonTransferAnimation animation = spoon.GetComponent<SpoonTransferAnimation>();
        // Clips are registered under the animation component's own name fields, so the names
        // always match what it plays; each lasts 0.2 seconds.
        foreach (string clip in new[] { animation.m_InAnimationName, animation.m_AddAnimationName, animation.m_BackToIdleAnimationName })
        {
            spoon.GetComponent<Animation>().AddClip(new AnimationClip { length = 0.2f }, clip);
        }
        giver.GetComponent<BowlAndSpoon>().m_Spoon = spoon.GetComponent<BakingTouchableObject>();
        giver.GetComponent<BowlAndSpoon>().m_SpoonTransferAnimation = animation;

        GameObject receiver = Asset("Prefabs/GameScene/Bowl/MuffinPlate", typeof(SpoonBowlReceiver), typeof(MeshRenderer));
        receiver.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(300f, 100f, 0f));
        WithContent(receiver);
        // Two cups at local x -80 and +80, each with a 100 x 100 dragging zone, leaving a 60-unit
        // gap between the zones.
        List<SpoonTransferAnchor> cups = new List<SpoonTransferAnchor>();
        for (int i = 0; i < 2; i++)
        {
            GameObject cup = Child(receiver, "Cup" + i, new Vector3(-80f + 160f * i, 0f, 0f), typeof(SpoonTransferAnchorSprite), typeof(BoxCollider));
            SpoonTransferAnchor anchor = cup.GetComponent<SpoonTransferAnchor>();
            anchor.m_DraggingZone = cup.GetComponent<BoxCollider>();
            anchor.m_DraggingZone.size = new Vector3(100f, 100f, 1f);
            // The transfer anchor, 90 above each cup, is the point the spoon tilts over.
            anchor.m_TransferAnchor = Child(cup, "Transfer", new Vector3(0f, 90f, 0f)).transform;
            anchor.m_BottomAnchor = Child(cup, "Bottom", Vector3.zero).transform;
            cups.Add(anchor);
        }
        // The receiver's anchor list is set through SetField rather than a public field.
        SetField(receiver.GetComponent<SpoonBowlReceiver>(), "m_Anchors", cups);
    }

    // ---------- bowl transfer ----------

    [Fact]
    public void BowlTransferPoursTheTransferPercentageIntoTheReceivingBowl()
    {
        Bowl from = OpenBowlTransfer();
        Bowl to = (Bowl)RecipeManager.Instance.GetRecipeItem("MuffinPlate");
        // FilledBowl put 1 unit of milk in, so milk is 1 here.
        float milk = from.CurrentIngredientsInBowl["Milk"];

        // With half poured, 1 unit of milk leaves 0.5 in each bowl; compared to 3 decimals.
        Pour(from, to.transform.position);
        // The giving bowl is read before its last step's screen closes and destroys it.
        Assert.Equal(milk * 0.5f, from.CurrentIngredientsInBowl["Milk"], 3);
        // The extra second lets the step finish and the receiving bowl take the milk.
        EngineHost.Advance(1f);

        Assert.Equal(milk * 0.5f, to.CurrentIngredientsInBowl["Milk"], 3);
        Assert.Equal("GO_TO_SPOON_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void CustomBowlTransferFinishesHalfASecondAfterTheFinalTransfer()
    {
        // The same step shown through CustomBowlTransferStepView, registered under the normal view
        // key.
        Bowl from = OpenBowlTransfer(typeof(CustomBowlTransferStepView));

        Pour(from, RecipeManager.Instance.GetRecipeItem("MuffinPlate").transform.position);
        // At 0.4 seconds after the transfer completes the step is still current; at 0.6 it has
        // moved on, which brackets a half-second delay.
        EngineHost.Advance(0.4f);
        Assert.Equal("GO_TO_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
        EngineHost.Advance(0.2f);

        Assert.Equal("GO_TO_SPOON_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void ABowlDroppedAwayFromTheReceiverGoesBackAndPoursNothing()
    {
        Bowl from = OpenBowlTransfer();
        Vector3 rest = from.transform.position;

        // The bowl rests at (-250, -100); the drop at (-150, 100) is far from the receiver at
        // (250, -100).
        Drag(rest, rest + new Vector3(100f, 200f, 0f), 5);
        EngineHost.Advance(1f);
        // Tilting after a failed drop must not start pouring.
        EngineHost.Acceleration = new Vector3(-1f, 0f, -0.2f);
        EngineHost.Advance(1f);

        // The controller is back in IDLE, the bowl back at rest, and the receiving bowl has no
        // ingredients at all.
        Assert.Equal(eBowlTransferState.IDLE, from.GetComponent<BowlTransferController>().CurrentState);
        Assert.Equal(rest, from.transform.position);
        Assert.Empty(((Bowl)RecipeManager.Instance.GetRecipeItem("MuffinPlate")).CurrentIngredientsInBowl);
        Assert.Equal("GO_TO_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void ThermosSelectionBowlTransferPoursOnceAThermosIsChosen()
    {
        // A blender pours into a thermos cup; the receiver gets the ThermosBowl type instead of
        // Bowl.
        BuildBowlTransferScene("ThermosSelectionBowlTransferStepView", "Blender", "SideSoupCup", typeof(ThermosBowl));
        // The thermos sprites and the tray are added before the step opens.
        ThermosSprites();
        TrayPrefab();
        OpenStep<ThermosSelectionBowlTransferRecipeStep>("Soup");
        Bowl from = (Bowl)RecipeManager.Instance.GetRecipeItem("Blender");
        // The carrot is added both to the recipe's ingredient list and to the blender itself.
        RecipeManager.Instance.AddIngredientToRecipe("Carrot", 2f, BakingEnums.eIngredientUnit.UNIT);
        from.AddIngredient("Carrot", 2f, true);
        ThermosBowl thermos = (ThermosBowl)RecipeManager.Instance.GetRecipeItem("SideSoupCup");
        EngineHost.Advance(2f);
        Vector3 rest = from.transform.position;
        // Before any thermos is chosen, a drop on the cup sends the blender back to rest.
        Drag(rest, thermos.transform.position, 20);
        EngineHost.Advance(1f);
        Assert.Equal(rest, from.transform.position);

        // Tapping the tray item with id Thermos2 chooses that thermos; Single requires exactly one
        // such item.
        Tap(UnityEngine.Object.FindObjectsOfType<ItemContainer>().Single(c => c.m_ItemId == "Thermos2").transform.position);
        Drag(rest, thermos.transform.position, 20);
        EngineHost.Advance(1f);
        EngineHost.Acceleration = new Vector3(-1f, 0f, -0.2f);
        EngineHost.Advance(1f);

        // The cup records the chosen thermos and receives all 2 carrots.
        Assert.Equal("Thermos2", thermos.ThermosID);
        Assert.Equal(2f, thermos.CurrentIngredientsInBowl["Carrot"], 3);
        Assert.Equal("GO_TO_SLUSH_POURING_RECIPE_STEP", Actions.Last());
    }

    // The cupcake's bowl transfer step open (under that view class when one is given), its giving bowl
    // filled and in place.
    private Bowl OpenBowlTransfer(Type viewType = null)
    {
        // Builds the scene and opens the cupcake's bowl transfer step.
        BuildBowlTransferScene(viewType: viewType);
        OpenStep<BowlTransferRecipeStep>("Cupcake");
        // The bowl is filled only after the step opens, since it is read from the recipe items.
        Bowl from = FilledBowl("MixingBowl");
        EngineHost.Advance(2f);
        return from;
    }

    // Drags the giving bowl onto that place and tilts the device until the transfer is over.
    private static void Pour(Bowl from, Vector3 to)
    {
        // A 20-step drag, then 1 second for the bowl to settle over the target.
        Drag(from.transform.position, to, 20);
        EngineHost.Advance(1f);
        // This acceleration stands for the device tilted into pouring; it stays set for the rest
        // of the test.
        EngineHost.Acceleration = new Vector3(-1f, 0f, -0.2f);
        BowlTransferController controller = from.GetComponent<BowlTransferController>();
        // Runs frames for up to 2 seconds until the controller reports the transfer complete,
        // asserting that it did.
        RunUntil(() => controller.IsTransferCompleted, 2f);
    }

    // The bowl transfer screen: its two anchors, the giving bowl (draggable, with a pouring
    // mixture tilted by the device) and the receiving bowl.
    // The scene may hold another view class under the step's view key (CustomBowlTransferStepView).
    private void BuildBowlTransferScene(string viewKey = "BowlTransferStepView", string from = "MixingBowl", string to = "MuffinPlate", Type toType = null, Type viewType = null)
    {
        PlainViewsExcept(viewKey);
        if (viewType != null)
        {
            // ReplaceView swaps the view class before the scene setup is added under it.
            ReplaceView(viewKey, viewType);
        }
        // Same layout as the spoon scene: giver anchor left, receiver anchor right, both 100 below
        // centre.
        GameObject setup = Child(Views[viewKey].gameObject, "SceneSetup", Vector3.zero, typeof(BowlTransferSceneSetup));
        setup.GetComponent<BowlTransferSceneSetup>().m_BowlFromAnchor = Child(setup, "BowlFromAnchor", new Vector3(-250f, -100f, 0f)).transform;
        setup.GetComponent<BowlTransferSceneSetup>().m_BowlToAnchor = Child(setup, "BowlToAnchor", new Vector3(250f, -100f, 0f)).transform;
        PouringBowl("Prefabs/GameScene/Bowl/" + from);
        // The receiver is a plain Bowl unless a subtype such as ThermosBowl is given.
        ReceivingBowl("Prefabs/GameScene/Bowl/" + to, toType ?? typeof(Bowl));
    }

    // The thermos cup's front and top sprites, which show the chosen thermos.
    private static void ThermosSprites()
    {
        // Loads the cup registered by BuildBowlTransferScene, so this must run after it and before
        // the step opens.
        GameObject cup = (GameObject)Resources.Load("Prefabs/GameScene/Bowl/SideSoupCup");
        SetField(cup.GetComponent<ThermosBowl>(), "m_ThermosFrontSprite", Child(cup, "Front", Vector3.zero, typeof(BudgeSprite)).GetComponent<BudgeSprite>());
        SetField(cup.GetComponent<ThermosBowl>(), "m_ThermosTopSprite", Child(cup, "Top", Vector3.zero, typeof(BudgeSprite)).GetComponent<BudgeSprite>());
    }

    // The tray along the bottom of the screen, its items 120 apart from the centre rightwards.
    private static void TrayPrefab()
    {
        // The tray gets a List child carrying the scroll controller.
        GameObject tray = Asset("Prefabs/GameScene/Tray/DefaultTray", typeof(BakingTrayController));
        Child(tray, "List", Vector3.zero, typeof(DraggableScrollItemController));
        tray.transform.position = new Vector3(0f, -300f, 0f);
    }

    // A giving bowl: dragged by itself; its liquid pours while the device is tilted, for as long as
    // its pour-in clip plays.
    private static GameObject PouringBowl(string path)
    {
        // Only the giving bowl is touchable; its 200 x 200 collider lets a drag from its centre
        // pick it up.
        GameObject bowl = Asset(path, typeof(Bowl), typeof(BowlTransferController), typeof(BakingTouchableObject), typeof(BoxCollider), typeof(MeshRenderer));
        bowl.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
        bowl.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 200f, 0f));
        DynamicLiquidMixture mixture = Liquid<DynamicLiquidMixture>(bowl);
        GameObject content = mixture.gameObject;
        mixture.m_TransferParticleSystem = content.AddComponent<ParticleSystem>();
        mixture.m_PouringTilt = content.AddComponent<PouringTilt>();
        mixture.m_PouringAnimation = content.AddComponent<Animation>();
        // Both pouring clips last 1 second, and the pour lasts as long as the in clip plays.
        mixture.m_PouringInAnimation = "PourIn";
        mixture.m_PouringOutAnimation = "PourOut";
        mixture.m_PouringAnimation.AddClip(new AnimationClip { length = 1f }, "PourIn");
        mixture.m_PouringAnimation.AddClip(new AnimationClip { length = 1f }, "PourOut");
        // The mixture is added to the bowl's content list, as WithContent does for plain contents.
        bowl.GetComponent<BowlContentController>().m_BowlContents.Add(mixture);
        return bowl;
    }

    private static GameObject ReceivingBowl(string path, Type bowlType)
    {
        // Unlike PouringBowl, the receiver gets no touchable component or collider, so it cannot
        // be dragged.
        GameObject bowl = Asset(path, bowlType, typeof(BowlTransferController), typeof(MeshRenderer));
        bowl.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 200f, 0f));
        return WithContent(bowl);
    }

    // A bowl's content (every bowl has one).
    private static GameObject WithContent(GameObject bowl)
    {
        // The content is a child at the bowl's centre, added to the bowl's content controller
        // list.
        BowlContent content = Child(bowl, "Content", Vector3.zero, typeof(BowlContent)).GetComponent<BowlContent>();
        bowl.GetComponent<BowlContentController>().m_BowlContents.Add(content);
        return bowl;
    }

    // The bowl of the recipe, with the milk an earlier step would have put in.
    private static Bowl FilledBowl(string id)
    {
        Bowl bowl = (Bowl)RecipeManager.Instance.GetRecipeItem(id);
        // One unit of milk, so poured fractions can be read directly from the amounts.
        bowl.AddIngredient("Milk", 1f);
        return bowl;
    }

    // ---------- slush pouring ----------

    [Fact]
    public void HoldingTheSlushButtonFillsTheGlassAndFinishesTheStep()
    {
        // Builds the slush screen, then lets the step run 2 seconds before any touch.
        SlushContainer container = BuildSlushScene();
        OpenStep<SlushPouringRecipeStep>("Soup");
        EngineHost.Advance(2f);

        // Touch takes screen coordinates, so the container's world position goes through Screen
        // first.
        EngineHost.Touch(Screen(container.transform.position), TouchPhase.Began);
        EngineHost.Advance(10f);
        // After 10 seconds of holding, the glass is past half but not yet full.
        Assert.InRange(Glass().CurrentMixtureRatio, 0.5f, 0.99f);
        // Up to 4 more seconds are allowed to fill it.
        RunUntil(() => Glass().CurrentMixtureRatio >= 1f, 4f);
        // A full glass does not end the step at once; 3 seconds later the flow moves on.
        Assert.Equal("GO_TO_SLUSH_POURING_RECIPE_STEP", Actions.Last());
        EngineHost.Advance(3f);

        Assert.Equal("GO_TO_EMPTY_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void ReleasingTheSlushButtonEarlyLeavesTheGlassPartFullUntilItIsHeldAgain()
    {
        SlushContainer container = BuildSlushScene();
        OpenStep<SlushPouringRecipeStep>("Soup");
        EngineHost.Advance(2f);

        // Holds for 5 seconds, releases, then waits 5 seconds for slush already in the lines to
        // arrive.
        EngineHost.Touch(Screen(container.transform.position), TouchPhase.Began);
        EngineHost.Advance(5f);
        EngineHost.Touch(Screen(container.transform.position), TouchPhase.Ended);
        EngineHost.Advance(5f);
        // The glass level is sampled, then checked unchanged 5 seconds later, so nothing pours
        // while released.
        float partFull = Glass().CurrentMixtureRatio;
        EngineHost.Advance(5f);
        Assert.InRange(partFull, 0.3f, 0.6f);
        Assert.Equal(partFull, Glass().CurrentMixtureRatio);
        Assert.Equal("GO_TO_SLUSH_POURING_RECIPE_STEP", Actions.Last());

        // Holding again continues from the part-full level until the step finishes.
        EngineHost.Touch(Screen(container.transform.position), TouchPhase.Began);
        EngineHost.Advance(10f);
        Assert.Equal("GO_TO_EMPTY_RECIPE_STEP", Actions.Last());
    }

    private static DynamicMixture Glass()
    {
        // The glass's current content is the slush mixture added in BuildSlushScene.
        return (DynamicMixture)((Bowl)RecipeManager.Instance.GetRecipeItem("SlushGlass")).BowlContentController.CurrentBowlContent;
    }

    // The slush screen: the glass, the placeholder machine bowl that slides in, and the machine of
    // the scene (one slush container with its hold button, its line to the nozzle, and the nozzle's
    // line down into the glass).
    private SlushContainer BuildSlushScene()
    {
        PlainViewsExcept("SlushPouringStepView");
        GameObject view = Views["SlushPouringStepView"].gameObject;
        GameObject setup = Child(view, "SceneSetup", Vector3.zero, typeof(SlushPouringSceneSetup));
        // The glass anchor at (150, -200) lies below the nozzle at (150, 100).
        setup.GetComponent<SlushPouringSceneSetup>().m_GlassAnchor = Child(setup, "GlassAnchor", new Vector3(150f, -200f, 0f)).transform;
        // The machine anchor is set on the view itself, not on the scene setup.
        SetField(Views["SlushPouringStepView"], "m_SlushMachineAnchor", Child(view, "MachineAnchor", new Vector3(-150f, 0f, 0f)).transform);

        GameObject glass = Asset("Prefabs/GameScene/Bowl/SlushGlass", typeof(SlushBowl), typeof(MeshRenderer));
        glass.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(100f, 150f, 0f));
        glass.GetComponent<SlushBowl>().m_MixtureTop = Child(glass, "MixtureTop", new Vector3(0f, 50f, 0f)).transform;
        SlushMixture slush = Liquid<SlushMixture>(glass);
        slush.m_MovingBrushTarget = Child(slush.gameObject, "Brush", Vector3.zero).transform;
        slush.m_SlushCanvas = Child(slush.gameObject, "Canvas", Vector3.zero, typeof(SlushCanvas)).GetComponent<SlushCanvas>();
        // No canvas texture is created for the slush canvas.
        slush.m_SlushCanvas.m_CreateCanvasTexture = false;
        SetField(slush, "m_LiquidTopAsset", Child(slush.gameObject, "Top", Vector3.zero, typeof(BudgeSprite)).GetComponent<BudgeSprite>());
        glass.GetComponent<BowlContentController>().m_BowlContents.Add(slush);

        GameObject machineBowl = Asset("Prefabs/GameScene/Bowl/SlushMachineBowl", typeof(SlushMachineBowl), typeof(MeshRenderer));
        machineBowl.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 200f, 0f));
        WithContent(machineBowl);
        // The machine bowl holds one tank bowl as its list of slush bowls.
        SetField(machineBowl.GetComponent<SlushMachineBowl>(), "m_SlushBowls", new List<Bowl> { WithContent(Child(machineBowl, "Tank", Vector3.zero, typeof(Bowl))).GetComponent<Bowl>() });

        GameObject machine = Child(view, "SlushMachine", Vector3.zero, typeof(SlushMachineController));
        // The machine stays inactive while the fields below are set, so no Awake runs on
        // half-wired components.
        machine.SetActive(false);
        SetField(Views["SlushPouringStepView"], "m_SlushMachineController", machine.GetComponent<SlushMachineController>());
        GameObject nozzle = Child(machine, "Nozzle", new Vector3(150f, 100f, 0f), typeof(SlushOutputController), typeof(ParticleSystem));
        SlushOutputController output = nozzle.GetComponent<SlushOutputController>();
        output.m_ParticleSystem = nozzle.GetComponent<ParticleSystem>();
        // Slush particles leave the nozzle at 500 units per second.
        output.m_ParticleSystem.startSpeed = 500f;
        // The nozzle line runs 250 units straight down, from (150, 100) to (150, -150).
        SlushLine(output, nozzle.transform.position, new Vector3(150f, -150f, 0f));
        SetField(machine.GetComponent<SlushMachineController>(), "m_SlushOutputController", output);

        // The container at (-250, 150) is both the hold button and the start of the line to the
        // nozzle; its 120 x 120 collider is what the touch hits.
        GameObject tank = Child(machine, "Container", new Vector3(-250f, 150f, 0f), typeof(SlushContainer), typeof(UIButton), typeof(BoxCollider), typeof(SlushLineController));
        tank.GetComponent<BoxCollider>().size = new Vector3(120f, 120f, 1f);
        SlushContainer container = tank.GetComponent<SlushContainer>();
        SetField(container, "m_Button", tank.GetComponent<UIButton>());
        SetField(container, "m_Color", Color.red);
        SetField(container, "m_LineController", tank.GetComponent<SlushLineController>());
        SetField(container, "m_Mixture", Liquid<DynamicLiquidMixture>(tank));
        // The container's line runs to the nozzle, so poured slush travels container, nozzle,
        // glass.
        SlushLine(tank.GetComponent<SlushLineController>(), tank.transform.position, nozzle.transform.position);
        return container;
    }

    // A liquid content with its two side paths (160 high, 40 wider at the rim).
    private static T Liquid<T>(GameObject container) where T : DynamicLiquidMixture
    {
        GameObject content = Child(container, "Liquid", Vector3.zero, typeof(T));
        T liquid = content.GetComponent<T>();
        liquid.m_RefPath = Child(content, "RefPath", Vector3.zero, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>();
        liquid.m_RefPath.points = new[] { new Vector2(-60f, 80f), new Vector2(-40f, -80f) };
        liquid.m_FacingPath = Child(content, "FacingPath", Vector3.zero, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>();
        liquid.m_FacingPath.points = new[] { new Vector2(60f, 80f), new Vector2(40f, -80f) };
        // The content object itself is the part that rotates.
        liquid.m_RotationComponent = content.transform;
        return liquid;
    }

    // The moving slush line a line controller sends from one point to the next in half a second.
    private static void SlushLine(SlushLineController controller, Vector3 from, Vector3 to)
    {
        // Asset names include the controller's name, so the nozzle and container lines register
        // distinct paths.
        GameObject segment = Asset("Test/SlushSegment" + controller.name, typeof(SlushLineRenderer));
        GameObject line = Asset("Test/SlushLine" + controller.name, typeof(SlushLineMovementController));
        SetField(line.GetComponent<SlushLineMovementController>(), "m_MovingLinePrefab", segment.GetComponent<SlushLineRenderer>());
        SetField(controller, "m_LinePrefab", line);
        SetField(controller, "m_MovingLineParent", controller.transform);
        SetField(controller, "m_LineTime", 0.5f);
        // Start and end are free-standing objects at fixed world positions, not children of the
        // controller.
        GameObject start = new GameObject("Start");
        start.transform.position = from;
        GameObject end = new GameObject("End");
        end.transform.position = to;
        SetField(controller, "m_LinePoints", new List<Transform> { start.transform, end.transform });
    }

    // ---------- scene helpers ----------

    private static void RunUntil(Func<bool> condition, float seconds)
    {
        // The condition is checked before each frame, so no frame runs if it already holds; frames
        // of the default delta run until it holds or the time limit passes.
        for (float t = 0f; t < seconds && !condition(); t += EngineHost.DefaultDeltaTime)
        {
            EngineHost.Frame();
        }
        // Fails the test if the limit passed without the condition holding.
        Assert.True(condition());
    }

    // Like OpenStep, for a step that may finish as soon as it opens: walks to the step before it,
    // goes on into it and lets it run.
    private static void PlayStep<TStep>(string recipe) where TStep : RecipeStep
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(recipe);
        EngineHost.Frame();
        // Steps forward one frame at a time until the step after the current one is of type TStep.
        while (!(manager.Recipe.GetRecipeStep(manager.GetCurrentRecipeStep().StepIndex + 1) is TStep))
        {
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        // Enters the step and runs 3 frames, enough for a step that finishes as it opens.
        manager.GoToNextStep();
        EngineHost.RunFrames(3);
    }

    // A prefab asset built as the editor would: its components get their fields before any wakes up.
    private static GameObject Asset(string path, params Type[] components)
    {
        // The object is inactive while components are added, and is registered under the full path
        // by its file name.
        GameObject go = InactiveObject(System.IO.Path.GetFileName(path));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        EngineHost.AddResource(path, go);
        return go;
    }

    // The appliance menu popup (a view of the flow table) and its two button prefabs (the standard
    // one and the "Enhanced" one).
    private ApplianceMenu AddApplianceMenu()
    {
        foreach (string name in new[] { "ApplianceButton", "ApplianceButtonEnhanced" })
        {
            // Each button prefab gets a 150 x 150 collider so a tap at its position hits it.
            GameObject button = Asset(RecipeAssetsLoader.PREFAB_ROOT + name, typeof(ApplianceButton), typeof(BoxCollider));
            button.GetComponent<BoxCollider>().size = new Vector3(150f, 150f, 1f);
        }
        return (ApplianceMenu)Views["ApplianceMenu"];
    }

    private static ApplianceButton MenuButton(ApplianceMenu menu, string appliance)
    {
        // Single throws unless exactly one button has that appliance name.
        return menu.GetComponentsInChildren<ApplianceButton>().Single(b => b.m_ApplianceName == appliance);
    }
}
