/*
 * Plays the lunchbox part of a recipe through its screens with touches seen by the main camera. A
 * test opens a recipe step, taps tray items and the Next button, then checks the lunchbox layers,
 * the textures handed to RecipeManager, the gallery and the actions FlowManager recorded. The
 * constructor gives every lunchbox screen a Next button, makes all other screens plain and
 * registers the prefabs the steps load by resource path. Timed parts run on EngineHost.Advance;
 * the last test walks two recipes from the cafeteria through the payoff, the school yard and back,
 * reusing the cafeteria and yard builders.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The lunchbox steps: shape, drawing, background and stickers, packing the food, saving the photos
// and the payoffs, played through their screens from the recipe flow. The camera shows the game's
// 1024x768 units. The screens of the recipe's other steps belong to other parts: bare screens answer
// their actions here, so the walk to a lunchbox step passes them by.
public class LunchboxStepTests : StepTest
{
    /// <summary>
    /// Each of these screens gets a Next button and is left out of PlainViewsExcept; the shape,
    /// drawing, background and sticker screens are the ones whose trays the tests tap.
    /// </summary>
    private static readonly string[] LUNCHBOX_SCREENS = { "LunchBoxShapeStepView", "LunchBoxDrawingStepView", "LunchBoxBackgroundStepView",
        "LunchBoxStickerStepView", "LunchBoxFoodTransferStepView", "SaveDessertStepView", "LunchBoxPayoffStepView", "PayoffStepView", "RevealPayoffStepView" };

    public LunchboxStepTests()
    {
        // Set before any position is turned into a touch, so every world position below is in the
        // game's screen units.
        CameraInScreenPoints();
        foreach (string key in LUNCHBOX_SCREENS)
        {
            // Bottom right.
            AddNextButton(Views[key], new Vector3(420f, -320f, -20f), new Vector3(100f, 100f, 1f));
        }
        // The remaining views answer their actions plainly, so ContinueTo can walk through the
        // recipe's other steps.
        PlainViewsExcept(LUNCHBOX_SCREENS);
        // Prefabs and screen objects are all registered here, before any step opens and loads
        // them.
        BuildLunchboxPrefabs();
        BuildTrayPrefabs();
        BuildStickerScene((LunchBoxStickerStepView)Views["LunchBoxStickerStepView"]);
        Prefab("Prefabs/Cameras/InGamePhotoCamera", typeof(Camera));
        BuildFoodTransferScene(Views["LunchBoxFoodTransferStepView"]);
        BuildSaveDessertScene(Views["SaveDessertStepView"]);
        BuildPayoffScene(Views["LunchBoxPayoffStepView"]);
        BuildRevealScene(Views["RevealPayoffStepView"]);
        BuildSpecialOrderCard();
    }

    [Fact]
    public void TappingAShapeAppliesItAndNextGoesOn()
    {
        OpenStep<LunchBoxShapeRecipeStep>("Sandwich");
        LunchBoxShapeStepView view = CurrentView<LunchBoxShapeStepView>();
        // No shape is chosen yet, so Next stays hidden until a tap applies one.
        Assert.False(NextButton(view).activeSelf);

        // TrayItem gives the world position of the tray container, which Tap turns into a screen
        // touch through the main camera.
        Tap(TrayItem(view, "Lunchbox2"));

        LunchboxManager lunchbox = view.CurrentLunchboxManager;
        Assert.Equal("Lunchbox2", lunchbox.ShapeLayer.LunchboxName);
        Assert.Equal("Lunchbox2", lunchbox.ShapeLayer.LunchboxShape.name);
        Assert.True(NextButton(view).activeSelf);

        // Next moves the recipe to the drawing step and records its GO_TO action last.
        Tap(NextButton(view).transform.position);

        Assert.IsType<LunchBoxDrawingRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());
        Assert.Equal("GO_TO_LUNCH_BOX_DRAWING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void TheShapeCanBeChangedAgainAndTheLayersMoveOntoTheNewOne()
    {
        OpenStep<LunchBoxShapeRecipeStep>("Soup");
        LunchBoxShapeStepView view = CurrentView<LunchBoxShapeStepView>();
        LunchboxManager lunchbox = view.CurrentLunchboxManager;

        // Three changes back and forth; the shape layer must end with a single shape and the other
        // layers moved onto it.
        Tap(TrayItem(view, "Lunchbox2"));
        Tap(TrayItem(view, "Lunchbox1"));
        Tap(TrayItem(view, "Lunchbox2"));

        // The NullMask child of the lid, as Shape builds it, is where the drawing, sticker and
        // background layers are parented.
        Transform mask = lunchbox.ShapeLayer.LunchboxShape.transform.Find("Lid/NullMask");
        // GetComponentsInChildren with true includes inactive objects, so an old shape left
        // inactive would show here too.
        Assert.Equal(new[] { "Lunchbox2" }, lunchbox.ShapeLayer.GetComponentsInChildren<LunchboxShape>(true).Select(shape => shape.name));
        Assert.Same(mask, lunchbox.DrawingLayer.transform.parent);
        Assert.Same(mask, lunchbox.StickerLayer.transform.parent);
        Assert.Same(mask, lunchbox.BackgroundLayer.transform.parent);
        Tap(NextButton(view).transform.position);
        // The drawing step after the changes still finds its canvas.
        Assert.NotNull(ContinueTo<LunchBoxDrawingRecipeStep, LunchBoxDrawingStepView>().CurrentLunchboxManager.DrawingLayer.DrawingCanvas);
    }

    [Fact]
    public void ALockedShapeShakesAndTheTrayGoesBackUntilItIsEarned()
    {
        // Lunchbox3 becomes a locked achievement, and its tray item is covered by a gift box.
        Rewards("SHAPES", "Lunchbox3");
        OpenStep<LunchBoxShapeRecipeStep>("Sandwich");
        LunchBoxShapeStepView view = CurrentView<LunchBoxShapeStepView>();
        Assert.NotNull(view.GetComponentsInChildren<ItemContainer>().First(c => c.m_ItemId == "Lunchbox3").GetComponentInChildren<HKGiftBox>());

        // A tap on the locked shape applies nothing and leaves Next hidden; the tray shows it
        // selected for a while.
        Tap(TrayItem(view, "Lunchbox3"));

        Assert.Equal(string.Empty, view.CurrentLunchboxManager.ShapeLayer.LunchboxName);
        Assert.False(NextButton(view).activeSelf);
        Assert.Equal("Lunchbox3", SelectedTrayItem(view));
        // Within two seconds the tray goes back to Lunchbox2.
        EngineHost.Advance(2f);
        Assert.Equal("Lunchbox2", SelectedTrayItem(view));

        // Once unlocked through DynamicOrderManager, the same tap applies the shape and shows
        // Next.
        DynamicOrderManager.Instance.GetRewardInfo("Lunchbox3").Unlock();
        Tap(TrayItem(view, "Lunchbox3"));

        Assert.Equal("Lunchbox3", view.CurrentLunchboxManager.ShapeLayer.LunchboxName);
        Assert.True(NextButton(view).activeSelf);
    }

    [Fact]
    public void DrawingPaintsTheLunchboxOnceAColourIsPicked()
    {
        ChooseShape("Lunchbox1");
        LunchBoxDrawingStepView view = ContinueTo<LunchBoxDrawingRecipeStep, LunchBoxDrawingStepView>();
        LunchboxCanvas canvas = view.CurrentLunchboxManager.DrawingLayer.DrawingCanvas;
        // Strokes run 100 units either side of the centre of the canvas renderer's bounds.
        Vector3 centre = canvas.m_Renderer.bounds.center;
        // Next is shown on this step before anything is drawn.
        Assert.True(NextButton(view).activeSelf);

        // Before a colour is picked a stroke paints nothing; (64, 64) is the middle of the
        // 128-pixel canvas built by Canvas, on the stroke's line.
        Stroke(centre + new Vector3(-100f, 0f, 0f), centre + new Vector3(100f, 0f, 0f));
        Assert.Equal(0f, canvas.CanvasTexture.GetPixel(64, 64).a);

        // After Red is picked the same stroke paints; the checks only bound the channels, and the
        // canvas records the colour's id.
        Tap(TrayItem(view, "Red"));
        Stroke(centre + new Vector3(-100f, 0f, 0f), centre + new Vector3(100f, 0f, 0f));

        Color painted = canvas.CanvasTexture.GetPixel(64, 64);
        Assert.True(painted.a > 0.9f);
        Assert.True(painted.r > 0.8f && painted.b < 0.3f);
        Assert.Equal("Red", canvas.m_ColorID);
    }

    [Fact]
    public void APatternAppliesToTheBackground()
    {
        // Registered under Background2's path so the texture the renderer shows can be compared by
        // reference.
        Texture2D pattern = new Texture2D(4, 4);
        EngineHost.AddResource("Textures/LunchboxBackgrounds/Background2", pattern);
        ChooseShape("Lunchbox1");
        LunchBoxBackgroundStepView view = ContinueTo<LunchBoxBackgroundRecipeStep, LunchBoxBackgroundStepView>();
        BackgroundLayer background = view.CurrentLunchboxManager.BackgroundLayer;
        // The background renderer starts disabled; applying a pattern enables it.
        MeshRenderer renderer = background.GetComponentInChildren<MeshRenderer>(true);
        Assert.False(renderer.enabled);

        Tap(TrayItem(view, "Background2"));

        Assert.Equal("Background2", background.BackgroundName);
        Assert.True(renderer.enabled);
        Assert.Same(pattern, renderer.material.GetTexture("_MainTex"));
        Tap(NextButton(view).transform.position);
        Assert.IsType<LunchBoxStickerRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());
    }

    [Fact]
    public void StickersTappedOrDraggedGoOnTheLunchboxAndTheHintPlaysOnce()
    {
        ChooseShape("Lunchbox1");
        LunchBoxStickerStepView view = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        StickerLayer layer = view.CurrentLunchboxManager.StickerLayer;
        // The centre of the shape's sticker collider, where dragged stickers are dropped.
        Vector3 lunchbox = view.CurrentLunchboxManager.ShapeLayer.StickerCollider.bounds.center;

        // A tapped sticker lands near the shape's StickerOnTapPosition, carries an iTween and
        // marks the sticker hint as played.
        Tap(TrayItem(view, "Sticker1"));

        GameObject tapped = Assert.Single(layer.Stickers);
        Assert.Equal("Sticker1", tapped.name);
        // Within 30 units of the tap position.
        Assert.True(Vector3.Distance(tapped.transform.position, view.CurrentLunchboxManager.ShapeLayer.LunchboxShape.StickerOnTapPosition.position) < 30f);
        Assert.True(RecipeManager.m_StickerHintHasPlayed);
        Assert.NotNull(tapped.GetComponent<iTween>());

        // A sticker dragged from its tray item onto the lunchbox is added second and lands inside
        // the sticker collider, with no tween.
        Stroke(TrayItem(view, "Sticker2"), lunchbox);

        Assert.Equal(2, layer.Stickers.Count);
        GameObject dropped = layer.Stickers[1];
        Assert.Equal("Sticker2", dropped.name);
        Assert.True(view.CurrentLunchboxManager.ShapeLayer.StickerCollider.OverlapPoint(dropped.transform.position));
        Assert.Null(dropped.GetComponent<iTween>());
    }

    [Fact]
    public void FinishingTheStickersRendersTheLunchboxIntoTheRecipe()
    {
        ChooseShape("Lunchbox1");
        LunchBoxStickerStepView view = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        LunchboxManager lunchbox = view.CurrentLunchboxManager;
        Tap(TrayItem(view, "Sticker1"));
        // The mask before Next, compared by reference afterwards, shows that rendering leaves it
        // in place.
        Texture2D mask = lunchbox.CurrentMask;

        Tap(NextButton(view).transform.position);

        RecipeManager recipe = RecipeManager.Instance;
        Assert.Equal("Lunchbox1", recipe.m_LunchBoxID);
        // Surface renders are 1024 × 768 and thumbnails 341 × 256, a third of each side rounded
        // down (1024 / 3 = 341.3, 768 / 3 = 256).
        Assert.Equal(new[] { 1024, 768 }, new[] { recipe.m_LunchBoxSurface.width, recipe.m_LunchBoxSurface.height });
        Assert.Equal(new[] { 341, 256 }, new[] { recipe.m_LunchBoxSurfaceThumbnail.width, recipe.m_LunchBoxSurfaceThumbnail.height });
        Assert.Equal(1024, recipe.m_LunchBoxSurfaceStickers.width);
        Assert.Equal(341, recipe.m_LunchBoxSurfaceThumbnailStickers.width);
        // The glitter handed to the recipe is a copy the width of the glitter mask canvas, not the
        // canvas texture itself.
        Assert.NotSame(lunchbox.DrawingLayer.GlitterMaskCanvas.CanvasTexture, recipe.m_LunchBoxSurfaceGlitter);
        Assert.Equal(lunchbox.DrawingLayer.GlitterMaskCanvas.CanvasTexture.width, recipe.m_LunchBoxSurfaceGlitter.width);
        Assert.Same(mask, lunchbox.CurrentMask);
        // The drawing layer and the stickers are active again after the render.
        Assert.True(lunchbox.DrawingLayer.gameObject.activeSelf && lunchbox.StickerLayer.Stickers[0].activeSelf);
        Assert.IsType<LunchBoxDragToAnchorsRecipeStep>(recipe.GetCurrentRecipeStep());
    }

    [Fact]
    public void ALockedStickerIsRefusedAndAnEarnedOneIsPlaced()
    {
        // Sticker2 is saved as earned; Sticker1 stays locked.
        SaveManager.Instance.Save("REWARD_Sticker2", true);
        Rewards("STICKERS", "Sticker1", "Sticker2");
        ChooseShape("Lunchbox1");
        LunchBoxStickerStepView view = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        StickerLayer layer = view.CurrentLunchboxManager.StickerLayer;
        Vector3 lunchbox = view.CurrentLunchboxManager.ShapeLayer.StickerCollider.bounds.center;

        // Neither a tap nor a drag places the locked Sticker1.
        Tap(TrayItem(view, "Sticker1"));
        Stroke(TrayItem(view, "Sticker1"), lunchbox);
        Assert.Empty(layer.Stickers);

        // A tap on the earned Sticker2 places it.
        Tap(TrayItem(view, "Sticker2"));
        Assert.Equal("Sticker2", Assert.Single(layer.Stickers).name);
    }

    [Fact]
    public void ALockedStickerDraggedToTheLunchboxHidesTheDeletionAreaAgain()
    {
        Rewards("STICKERS", "Sticker1", "Sticker2");
        ChooseShape("Lunchbox1");
        LunchBoxStickerStepView view = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        // A highlight object given to the sticker game as its deletion area highlight, to check
        // that the refused drag leaves it inactive.
        GameObject highlight = Child(view.gameObject, "DeletionHighlight");
        SetField(StickerGameManager.Instance, "m_DeletionAreaHighlight", highlight);
        Vector3 lunchbox = view.CurrentLunchboxManager.ShapeLayer.StickerCollider.bounds.center;

        Stroke(TrayItem(view, "Sticker1"), lunchbox);

        Assert.Empty(view.CurrentLunchboxManager.StickerLayer.Stickers);
        Assert.False(highlight.activeSelf);
    }

    [Fact]
    public void TheFoodGoesIntoTheLunchboxWhichClosesOnTheLatch()
    {
        ChooseShape("Lunchbox1");
        LunchBoxFoodTransferStepView view = ContinueTo<LunchBoxFoodTransferRecipeStep, LunchBoxFoodTransferStepView>();
        // The lunchbox is the recipe item registered as LunchBoxManager and the food is the
        // recipe's Sandwich item.
        LunchboxManager lunchbox = (LunchboxManager)RecipeManager.Instance.GetRecipeItem("LunchBoxManager");
        RecipeItem food = RecipeManager.Instance.GetRecipeItem("Sandwich");
        // One second in, the drawing layer is hidden while the food moves in.
        EngineHost.Advance(1f);
        Assert.False(lunchbox.DrawingLayer.gameObject.activeSelf);

        // After five seconds the food sits at the transfer's Inside point (0, 50, -5), the
        // lunchbox at (0, 50, 0), and the step is still waiting for the latch.
        EngineHost.Advance(4f);

        Assert.True(Vector3.Distance(new Vector3(0f, 50f, -5f), food.transform.position) < 1f);
        Assert.Equal(new Vector3(0f, 50f, 0f), lunchbox.transform.position);
        Assert.IsType<LunchBoxFoodTransferRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());

        // The latch is found by name on the shape Shape built, 250 units below its centre.
        Tap(lunchbox.ShapeLayer.LunchboxShape.transform.Find("Latch").position);
        EngineHost.Advance(1f);

        // One second after the latch, the food is hidden, the drawing layer shows again and the
        // recipe is at the save step.
        Assert.False(food.gameObject.activeSelf);
        Assert.True(lunchbox.DrawingLayer.gameObject.activeSelf);
        Assert.IsType<SaveDessertRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());
    }

    [Fact]
    public void SavingPutsTheLunchboxPhotosInTheGalleryAndTheFoodPhotoOnDisk()
    {
        // Lunchbox2 is chosen so the gallery item's shape id can be told from the default.
        ChooseShape("Lunchbox2");
        LunchBoxStickerStepView stickers = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        // Next on the stickers renders the lunchbox into the recipe; PackTheFood then closes it,
        // which opens the save screen.
        Tap(NextButton(stickers).transform.position);
        PackTheFood();

        SaveDessertStepView view = CurrentView<SaveDessertStepView>();
        Assert.NotNull(view);
        // Three seconds let the save step write the gallery item and the food photo, and move on.
        EngineHost.Advance(3f);

        GalleryItemData photo = Assert.Single(GalleryItemManager.Instance.GalleryItems);
        Assert.Equal("Lunchbox2", photo.ShapeID);
        Assert.True(File.Exists(Path.Combine(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, "Sandwich.png")));
        // The action right after GO_TO_SAVE_DESSERT_RECIPE_STEP is the payoff's: SkipWhile stops
        // at the save action, so ElementAt(1) is the next one.
        Assert.Equal("GO_TO_LUNCH_BOX_PAYOFF_RECIPE_STEP", Actions.SkipWhile(action => action != "GO_TO_SAVE_DESSERT_RECIPE_STEP").ElementAt(1));
    }

    [Fact]
    public void TheLunchboxPayoffThrowsConfettiCompletesTheOrderAndEndsTheRecipe()
    {
        // The orders file gives the sandwich an open order, Sandwich_1, for this payoff to
        // complete.
        FileOrders();
        ChooseShape("Lunchbox1");
        LunchBoxStickerStepView stickers = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        Tap(NextButton(stickers).transform.position);
        PackTheFood();
        EngineHost.Advance(3f);

        // Three seconds after packing, the payoff screen is up with its confetti playing and
        // Sandwich_1 completed.
        LunchBoxPayoffStepView view = CurrentView<LunchBoxPayoffStepView>();
        Assert.True(view.GetComponentInChildren<ConfettiMaker>().IsPlaying);
        SpecialOrder order = RecipeManager.Instance.NewlyCompletedSpecialOrder;
        Assert.Equal("Sandwich_1", order.OrderName);
        Assert.True(order.IsCompleted);

        // Nine seconds more: the order card moves onto the special order anchor with its star
        // shown, and the recipe ends.
        EngineHost.Advance(9f);

        SpecialOrderItem card = view.GetComponentInChildren<SpecialOrderItem>(true);
        // (350, 250, -20) is where BuildPayoffScene put the special order anchor.
        Assert.Equal(new Vector3(350f, 250f, -20f), card.transform.position);
        Assert.True(card.m_Star.activeSelf);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        Assert.Equal(RecipeManager.eEndEvents.FINISHED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
        Assert.Equal(true, LastParameters[RecipeManager.SPECIAL_ORDER_STATUS]);
    }

    [Fact]
    public void TheLunchboxPayoffShowsTheLunchbox()
    {
        ChooseShape("Lunchbox1");
        // ContinueTo walks on past the steps between the shape step and the payoff.
        ContinueTo<LunchBoxPayoffRecipeStep>();
        EngineHost.Advance(1f);

        LunchboxManager lunchbox = (LunchboxManager)RecipeManager.Instance.GetRecipeItem("LunchBoxManager");
        Assert.True(lunchbox.gameObject.activeInHierarchy);
        // The lunchbox stands at the payoff's MainAnchor, (0, -50, 0).
        Assert.Equal(new Vector3(0f, -50f, 0f), lunchbox.transform.position);
    }

    [Fact]
    public void TheRevealPayoffShowsTheKebabsThenGoesOn()
    {
        // The kebab recipe opens straight on its reveal step.
        OpenStep<RevealPayoffRecipeStep>("Kebabs");
        RecipeItem kebabs = RecipeManager.Instance.GetRecipeItem("Kebabs");
        // The kebabs start hidden at the reveal's MainAnchor.
        Assert.False(kebabs.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, -50f, 0f), kebabs.transform.position);

        // After 1.2 seconds, past the reveal's two 0.5-second delays, they show while the step is
        // still running.
        EngineHost.Advance(1.2f);
        Assert.True(kebabs.gameObject.activeSelf);
        Assert.IsType<RevealPayoffRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());

        // Three more seconds end the reveal, and the recipe moves on to the lunchbox shape step.
        EngineHost.Advance(3f);
        Assert.IsType<LunchBoxShapeRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());
    }

    [Fact]
    public void TheGalleryKeepsTheEightNewestLunchboxesAndNoIncompleteOne()
    {
        GalleryItemManager gallery = GalleryItemManager.Instance;
        Texture2D photo = new Texture2D(8, 6);

        // A save with a null glitter texture adds no item.
        gallery.SaveLunchboxPhotosToGallery("Lunchbox1", photo, photo, photo, photo, null);
        Assert.Empty(gallery.GalleryItems);

        // Nine complete saves follow, as Lunchbox1 to Lunchbox9.
        for (int i = 1; i <= 9; i++)
        {
            gallery.SaveLunchboxPhotosToGallery("Lunchbox" + i, photo, photo, photo, photo, photo);
        }

        // Only the eight newest stay, Lunchbox2 to Lunchbox9, renumbered 0 to 7.
        Assert.Equal(8, gallery.GalleryItems.Count);
        Assert.Equal(Enumerable.Range(2, 8).Select(i => "Lunchbox" + i), gallery.GalleryItems.Select(item => item.ShapeID));
        Assert.Equal(Enumerable.Range(0, 8), gallery.GalleryItems.Select(item => item.ItemIndex));
    }

    // ---------- the whole loop ----------

    [Fact]
    public void AWholeLoopOfTwoRecipesCarriesThePickedLunchboxToLunchWithItsPropsAndShowsTheRewardEarned()
    {
        // The start makes the challenges; the sandwich pack is bought (a gift box shows only on a bought
        // recipe's card). Two lunchboxes were made before.
        DynamicOrderManager.Instance.Initialize();
        // The sandwich pack counts as bought, which is what lets its card show a gift box.
        InAppStore.Instance.SetPurchasedForTest(PackDefinitionData.NorleRiaClubSandwich.ProductId);
        CafeteriaScene c = CafeteriaScene.Build();
        SchoolYardScene y = SchoolYardScene.Build();
        SchoolYardTests.Eating e = SchoolYardTests.BuildEating();
        BuildPlacingScreens();
        LunchboxGalleryController gallery = BuildPayoffStates((LunchBoxPayoffStepView)Views["LunchBoxPayoffStepView"]);
        BuildLoopPrefabs();
        // One 2 × 2 texture for all five; the saves give item 0 to Lunchbox1 and item 1 to
        // Lunchbox3, and item 1 is the one picked at the payoff.
        Texture2D photo = new Texture2D(2, 2);
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery("Lunchbox1", photo, photo, photo, photo, photo);
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery("Lunchbox3", photo, photo, photo, photo, photo);

        // Two frames after the start action, the sandwich card's gift anchor holds one gift box.
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", new System.Collections.Generic.Dictionary<string, object> { { "LAUNCH_ACTIVATED", true } });
        EngineHost.RunFrames(2);
        Assert.Equal(1, CafeteriaTests.GiftAnchor(c.Cards[GameConstants.SANDWICH_RECIPE_NAME].transform, GameConstants.SANDWICH_RECIPE_NAME).transform.childCount);

        // The sandwich: a plate, the bread the challenge asks for and a pick, then the lunchbox.
        string bread = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder(GameConstants.SANDWICH_RECIPE_NAME).Requests[1].RequestValue;
        // The bread is read from the second request of the first incomplete sandwich order before
        // the recipe starts, and is the bread tapped.
        StartRecipeFromItsCard(c, GameConstants.SANDWICH_RECIPE_NAME);
        TapInTray<AddToAnchorsRecipeStep>("Plate2");
        // Each placing step is walked to and its tray item tapped; the plate and pick are checked
        // again at lunch.
        TapInTray<BreadAddToAnchorRecipeStep>(bread);
        TapInTray<AddToAnchorsAndAssembleRecipeStep>("CocktailPick1");
        LunchBoxShapeStepView shapes = ContinueTo<LunchBoxShapeRecipeStep, LunchBoxShapeStepView>();
        Tap(TrayItem(shapes, "Lunchbox2"));
        Tap(NextButton(shapes).transform.position);
        LunchBoxStickerStepView stickers = ContinueTo<LunchBoxStickerRecipeStep, LunchBoxStickerStepView>();
        Tap(NextButton(stickers).transform.position);
        // Only the shape and sticker screens are played; the other lunchbox steps pass with their
        // defaults.
        PackTheFood();

        // The payoff: the challenge completed, then the child picks the lunchbox made second.
        EngineHost.Advance(12f);
        // Twelve seconds of payoff complete the Lunchbox3 achievement and record Reward1 as the
        // last reward earned, and the payoff screen is waiting on the gallery.
        Assert.True(RewardManager.IsAchievementComplete("Lunchbox3"));
        Assert.Equal("Reward1", RecipeManager.m_LastRewardEarned);
        Assert.Equal("LunchBoxPayoffStepView", FlowManager.Instance.CurrentViewKey);
        // The slot is picked by item index 1 rather than by its place, since the slots' order is
        // not asserted here.
        GameObject slot = gallery.Slots.Single(s => s.GetComponent<GalleryDataSlotItem>().GalleryItem.ItemIndex == 1);
        Tap(slot.GetComponentInChildren<UIButton>().transform.position);
        EngineHost.Frame();
        // In the payoff, the slot tap stores index 1 as the gallery index and goes to the main
        // menu; no polaroid opens.
        Assert.Equal(1, RecipeManager.m_GalleryItemIndex);
        Assert.DoesNotContain("GO_TO_GALLERY_POLAROID", Actions);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        // The cafeteria's camera shows 5 units, so later touches are converted with it.
        SceneCamera(5f);

        // The cafeteria hands that lunchbox over, the yard opens it, and the sandwich is eaten with its props.
        EngineHost.Advance(4f);
        // Four seconds bring the school yard, five more open the lunchbox and go to eating.
        Assert.Equal("SCHOOL_YARD", FlowManager.Instance.CurrentViewKey);
        EngineHost.Advance(5f);
        Assert.Equal("GO_TO_EATING", Actions.Last());
        // The yard's lunchbox is the picked item's shape, Lunchbox3, not the Lunchbox2 made in
        // this recipe; StartsWith allows for a suffix on the instance's name.
        Assert.StartsWith("Lunchbox3", y.Context.m_LunchBoxShape.name);
        // The plate and the pick placed in the sandwich recipe are carried to lunch, one of each.
        Assert.Equal(new[] { "Plate2(Clone)" }, SchoolYardTests.Names(e.SandwichAnchor.Find("PlateSelection")));
        Assert.Equal(new[] { "CocktailPick1(Clone)" }, SchoolYardTests.Names(e.SandwichAnchor.Find("CocktailPicksSelection")));
        // After the food is rubbed and five seconds pass, the game is back in the cafeteria.
        SchoolYardTests.Rub(e.Food, -4f, 4f);
        EngineHost.Advance(5f);

        // Back in the cafeteria after the whole loop: the interstitial is asked for, the reward is no
        // longer a gift.
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewKey);
        // Finishing the whole loop asks for the MainMenu interstitial, and the sandwich card's
        // gift box is gone.
        Assert.Contains("MainMenu", CBWrapper.RequestedInterstitials);
        Assert.Equal(0, CafeteriaTests.GiftAnchor(c.Cards[GameConstants.SANDWICH_RECIPE_NAME].transform, GameConstants.SANDWICH_RECIPE_NAME).transform.childCount);

        // The kebabs: the lunchbox earned pulses in the shape tray.
        StartRecipeFromItsCard(c, GameConstants.KEBAB_RECIPE_NAME);
        // Two seconds after the kebabs' shape step opens, the Lunchbox3 tray item's pulse hint is
        // running.
        shapes = ContinueTo<LunchBoxShapeRecipeStep, LunchBoxShapeStepView>();
        EngineHost.Advance(2f);
        ScrollDataItem reward = shapes.GetComponentsInChildren<ScrollDataItem>(true).Single(item => item.m_ItemId == "Lunchbox3");
        // The pulse is the BakingPulseHint BuildLoopPrefabs put under each default tray item's
        // icon.
        Assert.True(reward.m_ToBeDisplayed.GetComponentInChildren<BakingPulseHint>(true).IsPulsing);
    }

    // ---------- playing ----------

    // Plays the food transfer: the food goes in, then the latch closes the lunchbox.
    private static void PackTheFood()
    {
        // Five seconds carry the food along the curve into the lunchbox before the latch is
        // tapped.
        ContinueTo<LunchBoxFoodTransferRecipeStep, LunchBoxFoodTransferStepView>();
        LunchboxManager lunchbox = (LunchboxManager)RecipeManager.Instance.GetRecipeItem("LunchBoxManager");
        // The latch tap and one second close the lunchbox and move on to the save step.
        EngineHost.Advance(5f);
        Tap(lunchbox.ShapeLayer.LunchboxShape.transform.Find("Latch").position);
        EngineHost.Advance(1f);
    }

    // A finger drawn from one point to the other, and lifted (every queued touch played).
    private static void Stroke(Vector3 from, Vector3 to)
    {
        // Drag with 10 moves runs 12 frames; ten more follow before the result is read.
        Drag(from, to, 10);
        EngineHost.RunFrames(10);
    }

    // Plays the shape step: this shape, then Next.
    private LunchBoxShapeStepView ChooseShape(string shape)
    {
        // The recipe is always the sandwich; the view returned is the shape screen, which Next has
        // already left.
        OpenStep<LunchBoxShapeRecipeStep>("Sandwich");
        LunchBoxShapeStepView view = CurrentView<LunchBoxShapeStepView>();
        Tap(TrayItem(view, shape));
        Tap(NextButton(view).transform.position);
        return view;
    }

    // Walks on from the current step to the next step of type TStep, and gives its screen.
    private static TView ContinueTo<TStep, TView>() where TStep : RecipeStep where TView : View
    {
        // The cast throws if the screen open after the walk is not a TView.
        ContinueTo<TStep>();
        return (TView)FlowManager.Instance.CurrentView;
    }

    // The dynamic orders' rewards: these items of this category are achievements, locked until earned.
    private static void Rewards(string category, params string[] items)
    {
        // One Reward element per item inside a single category; the file holds these items and no
        // other rewards, which replaces the dynamic orders loaded by path.
        string rewards = string.Concat(items.Select(item => "<Reward name=\"" + item + "\"/>"));
        EngineHost.AddResource("XML/Recipes/DynamicOrders", new TextAsset("<DynamicOrders recipeIconPath=\"RecipeIcons\"><Rewards><Category name=\""
            + category + "\" iconPath=\"Icons\">" + rewards + "</Category></Rewards></DynamicOrders>"));
    }

    private static string SelectedTrayItem(View view)
    {
        // The first scroll controller under the view, and the id of the item it has selected.
        ScrollItemController list = view.GetComponentInChildren<ScrollItemController>();
        return list.GetSelectedComponent().m_ItemId;
    }

    // Where the tray shows the item with this id.
    private static Vector3 TrayItem(View view, string itemId)
    {
        // The first container with this id in hierarchy order; First throws if the tray does not
        // show it.
        ItemContainer container = view.GetComponentsInChildren<ItemContainer>().First(c => c.m_ItemId == itemId);
        return container.transform.position;
    }

    private static GameObject NextButton(View view)
    {
        // Looked up by name as a direct child of the view.
        return view.transform.Find("NextButton").gameObject;
    }

    // ---------- the whole loop's scenes ----------

    // The screens of the sandwich's placing steps (plate, bread, picks), and the sandwich's anchors.
    private void BuildPlacingScreens()
    {
        // The sandwich dessert prefab, a 300 × 200 picture with three anchors, one for each
        // placing step, each with a 100-unit collider and its type as m_AnchorType.
        GameObject sandwich = InactiveObject("Sandwich");
        sandwich.AddComponent<Dessert>();
        Quad(sandwich, "Picture", 300f, 200f);
        foreach (string anchorType in new[] { "PlateAnchor", "BottomBreadAnchor", "CocktailPickAnchor" })
        {
            GameObject anchor = Child(sandwich, anchorType);
            anchor.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
            SetField(anchor.AddComponent<RecipeItemAnchor>(), "m_AnchorType", anchorType);
        }
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Sandwich", sandwich);
        // Each placing step's view is replaced by one of its own type, whose scene setup puts the
        // sandwich 120 units up.
        foreach (Type viewType in new[] { typeof(AddToAnchorsStepView), typeof(BreadAddToAnchorStepView), typeof(AddToAnchorsAndAssembleStepView) })
        {
            GameObject setup = Child(ReplaceView(viewType.Name, viewType).gameObject, "SceneSetup");
            setup.AddComponent<AddToAnchorsSceneSetup>().m_AnchorContainerAnchor = Child(setup, "SandwichAnchor", new Vector3(0f, 120f, 0f)).transform;
        }
    }

    // The payoff's states under its screen: the reward earned, the order's result, then the lunchbox
    // chosen in the gallery of the lunchboxes made (three slots at the bottom) or with the new
    // lunchbox button.
    private static LunchboxGalleryController BuildPayoffStates(View view)
    {
        // Reward validation comes first; both requirement results go on to WANTLUNCHBOX_STATE,
        // where the gallery of lunchboxes is shown.
        GameObject states = Child(view.gameObject, "PayoffStates");
        states.AddComponent<PayoffContext>();
        SchoolYardTests.PayoffStateOf<PayoffRewardValidationState>(states, ePayoffStateId.REWARDVALIDATION_STATE);
        foreach (ePayoffStateId result in new[] { ePayoffStateId.REQUIREMENTSSUCCESS_STATE, ePayoffStateId.REQUIREMENTSFAIL_STATE })
        {
            SetField(SchoolYardTests.PayoffStateOf<PayoffRequirementsState>(states, result), "m_NextStateId", ePayoffStateId.WANTLUNCHBOX_STATE.ToString());
        }
        PayoffWantLunchboxState want = SchoolYardTests.PayoffStateOf<PayoffWantLunchboxState>(states, ePayoffStateId.WANTLUNCHBOX_STATE);

        // This slot prefab is activated before being registered under Prefabs/Test/GallerySlot,
        // with a 100-unit button in the game's units.
        GameObject slot = InactiveObject("GallerySlot");
        GalleryDataSlotItem slotItem = slot.AddComponent<GalleryDataSlotItem>();
        SetField(slotItem, "m_ItemAnchor", Child(slot, "Anchor").transform);
        GameObject button = Child(slot, "Button");
        button.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        SetField(slotItem, "m_Button", button.AddComponent<UIButton>());
        slot.SetActive(true);
        EngineHost.AddResource("Prefabs/Test/GallerySlot", slot);
        GameObject galleryObject = Child(view.gameObject, "Gallery");
        LunchboxGalleryController gallery = galleryObject.AddComponent<LunchboxGalleryController>();
        SetField(gallery, "m_SlotItemPrefab", slot);
        // Three anchors at x -300, -150 and 0, all at y -200 and z -20.
        SetField(gallery, "m_SlotAnchors", new[] { -300f, -150f, 0f }.Select(x => Child(galleryObject, "Slot", new Vector3(x, -200f, -20f)).transform).ToArray());
        // The gallery and the want-lunchbox state are given each other, so a slot choice goes to
        // that state.
        SetField(gallery, "m_LunchBoxChoosingState", want);
        SetField(want, "m_GalleryController", gallery);
        // The new lunchbox button at x 150, to the right of the three slots.
        GameObject newLunchbox = Child(view.gameObject, "NewLunchbox", new Vector3(150f, -200f, -20f));
        newLunchbox.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        SetField(want, "m_NewLunchBoxButton", newLunchbox.AddComponent<UIButton>());
        return gallery;
    }

    // The small lunchboxes the gallery and the cafeteria show, the cards' gift box, and the trays'
    // items with the pulse that shows a new one.
    private static void BuildLoopPrefabs()
    {
        // Small shapes with only a 60 × 45 surface, active when registered under Prefabs/Cafeteria
        // for the gallery slots and the cafeteria.
        foreach (string shape in new[] { "Lunchbox1", "Lunchbox2", "Lunchbox3" })
        {
            GameObject small = InactiveObject(shape);
            SelneRen textures = small.AddComponent<SelneRen>();
            textures.m_ScalingParent = small.transform;
            SetField(textures, "m_SurfaceTexture", Quad(small, "Surface", 60f, 45f));
            small.SetActive(true);
            EngineHost.AddResource("Prefabs/Cafeteria/" + shape, small);
        }

        CafeteriaTests.GiftBoxPrefab();

        // The default tray item's Icon child holds a BakingPulseHint, which the kebab check finds
        // inactive objects included.
        GameObject item = InactiveObject("DefaultScrollDataItem");
        DraggableScrollDataItem data = item.AddComponent<DraggableScrollDataItem>();
        data.m_ToBeDisplayed = Child(item, "Icon");
        Child(data.m_ToBeDisplayed, "Pulse").AddComponent<BakingPulseHint>();
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollDataItem/DefaultScrollDataItem", item);
    }

    // A tap on the recipe's card starts the recipe, whose scene's camera shows the game's 1024 x 768 units.
    private static void StartRecipeFromItsCard(CafeteriaScene c, string recipe)
    {
        // 3.3 seconds after the card tap the recipe is loaded; the camera is then set to 384, half
        // of 768, so the whole screen height shows.
        Tap(c.Cards[recipe].transform.position);
        EngineHost.Advance(3.3f);
        Assert.Equal(recipe, RecipeManager.Instance.Recipe.RecipeName);
        SceneCamera(384f);
    }

    // The camera of the scene that opens (the cafeteria's and the yard's show fewer units).
    private static void SceneCamera(float size)
    {
        // Keeps the camera's z and centres it on x and y.
        Camera.main.orthographicSize = size;
        Camera.main.transform.position = new Vector3(0f, 0f, Camera.main.transform.position.z);
    }

    // Walks on to the step's screen and taps the item in its tray, moved to the bottom left.
    private static void TapInTray<TStep>(string itemId) where TStep : RecipeStep
    {
        // Two seconds let the step's tray come in before its item is tapped.
        ContinueTo<TStep>();
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), itemId));
    }

    // ---------- scene ----------

    // The lunchbox prefab (component LunchBoxManager) with its four layers, and the shape prefabs.
    private static void BuildLunchboxPrefabs()
    {
        // The manager prefab with a shape layer at its origin and three layers at their own
        // depths; the shape itself is added when one is chosen.
        GameObject root = InactiveObject("LunchBoxManager");
        LunchboxManager manager = root.AddComponent<LunchboxManager>();

        ShapeLayer shapeLayer = Child(root, "ShapeLayer").AddComponent<ShapeLayer>();

        // The drawing layer at z -1 holds two canvases, the drawing and the glitter mask.
        GameObject drawing = Child(root, "DrawingLayer", new Vector3(0f, 0f, -1f));
        DrawingLayer drawingLayer = drawing.AddComponent<DrawingLayer>();
        SetField(drawingLayer, "m_Canvas", Canvas(drawing, "DrawingCanvas"));
        SetField(drawingLayer, "m_GlitterMaskCanvas", Canvas(drawing, "GlitterMaskCanvas"));

        // The background layer at z -0.5 has a 600 × 450 pattern renderer.
        GameObject background = Child(root, "BackgroundLayer", new Vector3(0f, 0f, -0.5f));
        BackgroundLayer backgroundLayer = background.AddComponent<BackgroundLayer>();
        SetField(backgroundLayer, "m_BackgroundMeshRenderer", Quad(background, "Pattern", 600f, 450f));

        // The sticker layer at z -2, with its mask anchor.
        GameObject stickers = Child(root, "StickerLayer", new Vector3(0f, 0f, -2f));
        StickerLayer stickerLayer = stickers.AddComponent<StickerLayer>();
        SetField(stickerLayer, "m_WorldSpaceMaskAnchor", Child(stickers, "MaskAnchor").transform);

        SetField(manager, "m_ShapeLayer", shapeLayer);
        SetField(manager, "m_DrawingLayer", drawingLayer);
        SetField(manager, "m_BackgroundLayer", backgroundLayer);
        SetField(manager, "m_StickerLayer", stickerLayer);
        EngineHost.AddResource("Prefabs/GameScene/RecipeItem/LunchBoxManager", root);

        foreach (string shape in new[] { "Lunchbox1", "Lunchbox2", "Lunchbox3" })
        {
            EngineHost.AddResource("Prefabs/LunchboxCustomization/LunchboxShapes/" + shape, Shape(shape));
        }
    }

    // The lunchbox trays: a centred tray at the bottom of the screen whose items, 120 apart, are the
    // lunchbox's draggable containers; locked items are covered by a gift box.
    private static void BuildTrayPrefabs()
    {
        // The tray, placed at (-300, -320, -10), holds the lunchbox draggable scroll controller.
        GameObject tray = InactiveObject("LunchboxTray");
        tray.AddComponent<LunchboxTrayController>();
        tray.transform.localPosition = new Vector3(-300f, -320f, -10f);
        Child(tray, "ScrollItemController").AddComponent<LunchboxDraggableScrollItemController>();
        EngineHost.AddResource("Prefabs/GameScene/Tray/LunchboxTray", tray);

        GameObject list = InactiveObject("LunchboxCustomizationScrollData");
        list.AddComponent<LunchboxCustomizationScrollData>();
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollData/LunchboxCustomizationScrollData", list);

        GameObject colour = InactiveObject("ColorScrollDataItem");
        // An empty tint list gives the colour item nothing to tint.
        colour.AddComponent<ColorScrollDataItem>().m_SpritesToTint = new BudgeSprite[0];
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollDataItem/ColorScrollDataItem", colour);

        GameObject gift = InactiveObject("GiftBoxContainer");
        gift.AddComponent<HKGiftBox>();
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollDataItem/GiftBoxContainer", gift);
    }

    // The sticker screen's stage and tray listener, the tray as the stickers' deletion area, the
    // sticker tray items (with the outline a drop is measured by) and the sticker prefabs.
    private static void BuildStickerScene(LunchBoxStickerStepView view)
    {
        CustomStickerOnStageManager stage = Child(view.gameObject, "StickerStage").AddComponent<CustomStickerOnStageManager>();
        // A drop may be off by up to 20 units in x and in y.
        stage.m_DropItemMaxOffset = new Vector2(20f, 20f);
        SetField(view, "m_StickerOnStageManager", stage);
        SetField(view, "m_StickerItemManager", Child(view.gameObject, "StickerItems").AddComponent<CustomStickerItemManager>());
        StickerGameManager game = Child(view.gameObject, "StickerGame").AddComponent<StickerGameManager>();
        // The tray area, 1024 × 128 units at y -320, is added to the deletion area colliders.
        BoxCollider trayArea = Child(view.gameObject, "TrayArea", new Vector3(0f, -320f, 0f)).AddComponent<BoxCollider>();
        trayArea.size = new Vector3(1024f, 128f, 1f);
        game.m_DeletionAreaColliders.Add(trayArea);

        GameObject item = InactiveObject("StickerScrollDataItem");
        DraggableScrollDataItem data = item.AddComponent<DraggableScrollDataItem>();
        GameObject icon = Child(item, "Icon");
        // An 80-unit square outline centred on the icon.
        icon.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-40f, -40f), new Vector2(40f, -40f), new Vector2(40f, 40f), new Vector2(-40f, 40f) };
        data.m_ToBeDisplayed = icon;
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollDataItem/StickerScrollDataItem", item);

        foreach (string sticker in new[] { "Sticker1", "Sticker2" })
        {
            GameObject prefab = InactiveObject(sticker);
            // Sticker prefabs are 80 × 80 quads.
            Quad(prefab, "Visual", 80f, 80f);
            EngineHost.AddResource("Prefabs/GameScene/Stickers/" + sticker, prefab);
        }
    }

    // The food transfer's anchors: the food comes from the left along a curve into the lunchbox.
    private static void BuildFoodTransferScene(View view)
    {
        GameObject setupObject = Child(view.gameObject, "SceneSetup");
        LunchBoxFoodTransferSceneSetup setup = setupObject.AddComponent<LunchBoxFoodTransferSceneSetup>();
        // The food starts at (-350, 0, -5), curves through (-175, 200, -5) and ends at Inside (0,
        // 50, -5), the point the food transfer test checks.
        Transform from = Child(setupObject, "From", new Vector3(-350f, 0f, -5f)).transform;
        Transform to = Child(setupObject, "To", new Vector3(0f, 0f, 0f)).transform;
        Transform middle = Child(setupObject, "Middle", new Vector3(-175f, 200f, -5f)).transform;
        SetField(setup, "m_FromAnchor", from);
        SetField(setup, "m_ToAnchor", to);
        SetField(setup, "m_CatmullRomToAnchors", new[] { from, middle, Child(setupObject, "Inside", new Vector3(0f, 50f, -5f)).transform });
    }

    // Where the save screen shows the lunchbox and photographs the food.
    private static void BuildSaveDessertScene(View view)
    {
        // The lunchbox is shown at the origin and the food photographed at z -5.
        SetField(view, "m_MainAnchor", Child(view.gameObject, "MainAnchor", new Vector3(0f, 0f, 0f)).transform);
        GameObject setupObject = Child(view.gameObject, "SceneSetup");
        SetField(setupObject.AddComponent<SaveDessertSceneSetup>(), "m_SavedSceneItemAnchor", Child(setupObject, "FoodAnchor", new Vector3(0f, 0f, -5f)).transform);
    }

    // The payoff screen: where the dish stands, the confetti and where the special order lands.
    private static void BuildPayoffScene(View view)
    {
        // The dish stands at (0, -50, 0) and the order card lands at (350, 250, -20).
        SetField(view, "m_MainAnchor", Child(view.gameObject, "MainAnchor", new Vector3(0f, -50f, 0f)).transform);
        SetField(view, "m_ConfettiMaker", Child(view.gameObject, "Confetti").AddComponent<ConfettiMaker>());
        SetField(view, "m_SpecialOrderAnchor", Child(view.gameObject, "SpecialOrderAnchor", new Vector3(350f, 250f, -20f)).transform);
    }

    // The special order's card, with the star it shows once completed.
    private static void BuildSpecialOrderCard()
    {
        GameObject card = InactiveObject("SpecialOrderItem");
        SpecialOrderItem item = card.AddComponent<SpecialOrderItem>();
        item.m_Star = Child(card, "Star");
        item.m_Star.SetActive(false);
        EngineHost.AddResource("Prefabs/GameScene/SpecialOrderItem", card);
    }

    // The reveal screen: where the dish appears, and the reveal effect's delays.
    private static void BuildRevealScene(View view)
    {
        SetField(view, "m_MainAnchor", Child(view.gameObject, "MainAnchor", new Vector3(0f, -50f, 0f)).transform);
        RevealAnimation reveal = Child(view.gameObject, "Reveal").AddComponent<RevealAnimation>();
        // Two half-second delays; the reveal test waits 1.2 seconds, past both.
        reveal.m_AnimationDelay = 0.5f;
        reveal.m_RevealDelay = 0.5f;
        SetField(view, "m_RevealAnimation", reveal);
    }

    private static MeshRenderer Quad(GameObject parent, string name, float width, float height)
    {
        MeshRenderer renderer = Child(parent, name).AddComponent<MeshRenderer>();
        // The bounds are given directly, so bounds-based positions and sizes come from these
        // numbers.
        renderer.localBounds = new Bounds(Vector3.zero, new Vector3(width, height, 1f));
        return renderer;
    }

    private static LunchboxCanvas Canvas(GameObject parent, string name)
    {
        // A 600 × 450 canvas at 128 pixels per side, the resolution the drawing test reads.
        MeshRenderer renderer = Quad(parent, name, 600f, 450f);
        LunchboxCanvas canvas = renderer.gameObject.AddComponent<LunchboxCanvas>();
        canvas.m_Renderer = renderer;
        canvas.m_CanvasSize = 128;
        return canvas;
    }

    private static GameObject Shape(string name)
    {
        GameObject root = InactiveObject(name);
        LunchboxShape shape = root.AddComponent<LunchboxShape>();

        GameObject lid = Child(root, "Lid");
        Animation animation = lid.AddComponent<Animation>();
        // Off so the lid moves only when opened or closed.
        animation.playAutomatically = false;
        AddClip(animation, "Open", 0.5f);
        AddClip(animation, "Close", 0.5f);
        SetField(shape, "m_LunchboxAnimation", animation);

        // The mask the other layers are moved under when this shape is applied.
        Child(lid, "NullMask");
        SetField(shape, "m_StickerOnTapPosition", Child(root, "StickerOnTap", new Vector3(0f, 0f, -3f)).transform);
        PolygonCollider2D stickerArea = Child(root, "StickerArea").AddComponent<PolygonCollider2D>();
        // A 600 × 450 rectangle centred on the shape, the size of the canvases and of the surface.
        stickerArea.points = new[] { new Vector2(-300f, -225f), new Vector2(300f, -225f), new Vector2(300f, 225f), new Vector2(-300f, 225f) };
        SetField(shape, "m_StickerCollider", stickerArea);

        // The latch, 250 units below the centre at z -5, with an 80 × 60 collider.
        GameObject latch = Child(root, "Latch", new Vector3(0f, -250f, -5f));
        latch.AddComponent<BoxCollider>().size = new Vector3(80f, 60f, 1f);
        SetField(shape, "m_LatchButton", latch.AddComponent<UIButton>());

        GameObject hint = Child(root, "LatchHint");
        LunchboxLineHintArrow arrow = hint.AddComponent<LunchboxLineHintArrow>();
        SetField(arrow, "m_Arrow", Child(hint, "Arrow").transform);
        SetField(arrow, "m_ArrowTail", Child(hint, "Tail").transform);
        // The hint's end, 60 units below the hint.
        SetField(arrow, "m_EndPosition", Child(hint, "End", new Vector3(0f, -60f, 0f)).transform);
        SetField(shape, "m_LatchHint", arrow);

        SetField(shape, "m_MaskScalingTransform", Child(root, "MaskScaling").transform);

        GameObject textures = Child(root, "SelneRen");
        SelneRen selneRen = textures.AddComponent<SelneRen>();
        selneRen.m_ScalingParent = root.transform;
        // The surface carries a world space mask; the glitter quad is the same size.
        MeshRenderer surface = Quad(textures, "Surface", 600f, 450f);
        surface.gameObject.AddComponent<WorldSpaceMask>();
        SetField(selneRen, "m_SurfaceTexture", surface);
        SetField(selneRen, "m_GlitterTexture", Quad(textures, "Glitter", 600f, 450f));
        SetField(shape, "m_SelneRenTextures", selneRen);
        SetField(shape, "m_GradientTexture", Child(root, "Gradient"));
        return root;
    }
}
