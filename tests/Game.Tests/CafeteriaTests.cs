/*
 * Exercises the cafeteria main menu by building its scene with CafeteriaScene.Build, entering it
 * through the flow manager, and advancing engine time to check its state id, camera, panel and
 * cards. The helpers at the top are shared by the facts below: OpenMenu enters the menu, Launch
 * supplies the launch flag, and PlayAndLeaveRecipe brings the menu back at a recipe's end. The
 * purchase and trial tests change the configuration, the saved trial counts and the store's
 * purchase flags before the scene is built, because the cards read them when the menu opens.
 * GiftBoxPrefab and GiftAnchor register resources and are internal so other tests can reuse them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The cafeteria (main menu, view key MAIN_MENU): its state machine, the recipe cards and their purchase and
// trial gate, the launch prompts, the menu panels, the gift box, the sale tag and the parents' menu tabs.
public class CafeteriaTests : StepTest
{
    // Opens the cafeteria through the flow and runs the frames its states need to start.
    private static void OpenMenu(Dictionary<string, object> parameters = null)
    {
        // Parameters stay null for a plain entry; the school-yard test gets its walk-in state from
        // the GO_TO_SCHOOL_YARD action triggered just before, not from a parameter.
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", parameters);
        EngineHost.RunFrames(2);
    }

    /// <summary>
    /// With LAUNCH_ACTIVATED the tests expect card selection at once and, once the game loop is
    /// complete, a "Launch" interstitial request.
    /// </summary>
    private static Dictionary<string, object> Launch()
    {
        return new Dictionary<string, object> { { "LAUNCH_ACTIVATED", true } };
    }

    // Plays a recipe's start and its end (finished, or left through the home button): the recipe flow
    // then goes back to the main menu.
    private static void PlayAndLeaveRecipe(string recipe, bool abandoned)
    {
        // The frames between loading and exiting let the recipe flow start before ExitRecipe runs;
        // abandoned true is the home-button exit, which the tests see return to card selection,
        // while false leads to the lunchbox hand-over.
        RecipeManager.Instance.LoadRecipe(recipe);
        EngineHost.RunFrames(2);
        RecipeManager.Instance.ExitRecipe(abandoned);
        EngineHost.RunFrames(2);
    }

    /// <summary>
    /// A card that plays "PlateHover" on its child Animation is one that will start its recipe;
    /// locked cards stay still, so this is checked before any tap.
    /// </summary>
    private static bool Bounces(RecipeCardButton card)
    {
        return card.GetComponentInChildren<Animation>().IsPlaying("PlateHover");
    }

    /// <summary>
    /// Cards are clickable through their BoxCollider, which the tests see turned off during a zoom
    /// and while the sale popup is open.
    /// </summary>
    private static bool Clickable(RecipeCardButton card)
    {
        return card.GetComponent<BoxCollider>().enabled;
    }

    // The shipped settings with the recipe's table (gift box rewards) replaced.
    private static void ConfigureRecipeTable(string recipe, string jsonTable)
    {
        // The pattern matches the recipe's quoted key and a brace-delimited object up to the first
        // closing brace, so only a flat table with no nested object is fully replaced; registering
        // the result as the "Configuration" resource puts it in place of the shipped file for code
        // that loads that resource.
        string json = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Configuration.json"));
        json = System.Text.RegularExpressions.Regex.Replace(json, "\"" + recipe + "\": {[^}]*}", "\"" + recipe + "\": " + jsonTable);
        EngineHost.AddResource("Configuration", new TextAsset(json));
    }

    // ---------- the cafeteria's states ----------

    [Fact]
    public void ChoosingACardWithTrialRunsLeftWalksToTheRecipe()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu(Launch());
        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.True(c.Panel.gameObject.activeSelf);
        Assert.True(MoreAppsManager.Instance.IsButtonShown);
        Assert.True(c.Character.IsPlaying("idle_zoom"));

        // The tap starts the zoom and also hides the panel and the More Apps button and disables
        // the other cards, so no second card can be chosen during the zoom.
        Tap(c.Cards[GameConstants.SANDWICH_RECIPE_NAME].transform.position);
        Assert.Equal("ZOOM_STATE", c.StateId);
        Assert.Contains("RecipeTapped(Sandwich)", Telemetry.Events);
        Assert.False(c.Panel.gameObject.activeSelf);
        Assert.False(MoreAppsManager.Instance.IsButtonShown);
        Assert.False(Clickable(c.Cards[GameConstants.SOUP_RECIPE_NAME]));

        // After 1.1 seconds the camera has reached the card's target (size 3, y at -20) and the
        // empty state shows the bubble, but no recipe is loaded yet.
        EngineHost.Advance(1.1f);
        Assert.Equal("EMPTY_STATE", c.StateId);
        Assert.True(c.Bubble.activeSelf);
        Assert.Equal(3f, Camera.main.orthographicSize, 3);
        Assert.Equal(-20f, Camera.main.transform.position.y, 3);
        Assert.Null(RecipeManager.Instance.Recipe);

        // Only after a further 2.1 seconds in the empty state is the recipe loaded and its intro
        // step triggered.
        EngineHost.Advance(2.1f);
        Assert.Equal(GameConstants.SANDWICH_RECIPE_NAME, RecipeManager.Instance.Recipe.RecipeName);
        Assert.Contains("GO_TO_INTRO_RECIPE_STEP", Actions);
    }

    [Fact]
    public void ComingFromTheSchoolYardWalksInThenZoomsOntoTheCards()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        // The camera starts away from the menu's target (size 10, x at 8) so the zoom can be seen
        // between its ends: half a second in the size is strictly between 5 and 10, and 0.6
        // seconds later it is exactly 5 with x at 0.
        Camera.main.orthographicSize = 10f;
        Camera.main.transform.position = new Vector3(8f, 6f, -500f);
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        OpenMenu();
        Assert.Equal("ENTERFROMCLASSROOM_STATE", c.StateId);
        Assert.True(c.Character.IsPlaying("WalkIn"));

        EngineHost.Advance(1.1f);
        Assert.Equal("ZOOM_STATE", c.StateId);
        EngineHost.Advance(0.5f);
        Assert.InRange(Camera.main.orthographicSize, 5.1f, 9.9f);

        EngineHost.Advance(0.6f);
        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
        Assert.Equal(0f, Camera.main.transform.position.x, 3);
        Assert.True(Clickable(c.Cards[GameConstants.KEBAB_RECIPE_NAME]));
    }

    [Fact]
    public void AZoomOntoTheSizeTheCameraAlreadyHasKeepsThatSize()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        // With the size already at the target of 5, the size stays exactly 5 while the position is
        // still moving between 8 and 0.
        Camera.main.orthographicSize = 5f;
        Camera.main.transform.position = new Vector3(8f, 6f, -500f);
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        OpenMenu();
        EngineHost.Advance(1.1f);
        Assert.Equal("ZOOM_STATE", c.StateId);

        EngineHost.Advance(0.5f);
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
        Assert.InRange(Camera.main.transform.position.x, 0.1f, 7.9f);
    }

    [Fact]
    public void AFinishedRecipeHandsOverItsLunchboxAndGoesToTheSchoolYard()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        // The lunchbox shape is registered under Prefabs/Cafeteria/Shape1 and saved to the gallery
        // with gallery index 0, so a finished recipe has a lunchbox to put on the counter anchor.
        GameObject shape = InactiveObject("Shape1");
        SelneRen textures = shape.AddComponent<SelneRen>();
        textures.m_ScalingParent = shape.transform;
        SetField(textures, "m_SurfaceTexture", Child(shape, "Surface", Vector3.zero).AddComponent<MeshRenderer>());
        shape.SetActive(true);
        EngineHost.AddResource("Prefabs/Cafeteria/Shape1", shape);
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery("Shape1", new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2));
        RecipeManager.m_GalleryItemIndex = 0;
        DynamicOrderManager.Instance.Initialize();

        PlayAndLeaveRecipe(GameConstants.SANDWICH_RECIPE_NAME, false);
        Assert.Equal("GRABLUNCHBOX_STATE", c.StateId);
        Assert.False(c.Food.activeSelf);
        Assert.False(c.Window.activeSelf);
        Transform lunchbox = c.CounterAnchor.transform.Find("Shape1");
        Assert.NotNull(lunchbox);

        // Hand-over timeline: after 1 second the lunchbox is under the lunchbox anchor, 0.3
        // seconds later it is hidden, and a second after that the flow goes to the school yard.
        EngineHost.Advance(1f);
        Assert.Same(c.LunchboxAnchor.transform, lunchbox.parent);
        EngineHost.Advance(0.3f);
        Assert.False(lunchbox.gameObject.activeSelf);

        EngineHost.Advance(1f);
        Assert.Equal("GO_TO_SCHOOL_YARD", Actions[Actions.Count - 1]);
        Assert.Equal("SCHOOL_YARD", FlowManager.Instance.CurrentViewKey);
    }

    [Fact]
    public void LeavingARecipeThroughTheHomeButtonShowsTheCardsAgain()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        // With the game loop marked complete, leaving through the home button expects exactly one
        // interstitial request, named HomeButton.
        SaveManager.Instance.CompletedGameLoop = true;
        DynamicOrderManager.Instance.Initialize();
        PlayAndLeaveRecipe(GameConstants.SOUP_RECIPE_NAME, true);

        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.True(c.Food.activeSelf);
        Assert.Equal(new[] { "HomeButton" }, CBWrapper.RequestedInterstitials);
    }

    [Fact]
    public void TheExitStateClearsTheLastSpecialOrderAndStopsTheMachine()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        DynamicOrderManager.Instance.Initialize();
        OpenMenu();
        // The special order is set after the menu opens and checked not null, so the later null
        // check shows the exit state cleared it; a null current state means the machine has
        // stopped.
        RecipeManager.Instance.m_LastSpecialOrder = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder(GameConstants.SANDWICH_RECIPE_NAME);
        Assert.NotNull(RecipeManager.Instance.m_LastSpecialOrder);

        c.Context.SetCurrentState(eCafeteriaStateId.EXIT_STATE);
        EngineHost.Frame();
        Assert.Null(RecipeManager.Instance.m_LastSpecialOrder);
        Assert.Null(c.Context.CurrentState);
    }

    [Fact]
    public void AZoomWithNoTargetForItsIdStaysPut()
    {
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu();
        // A zoom id with no target leaves the machine in ZOOM_STATE for at least 3 seconds with
        // the camera still at size 5: the zoom neither finishes nor moves the camera.
        c.Context.Zoom = "Nowhere";
        c.Context.SetCurrentState(eCafeteriaStateId.ZOOM_STATE);
        EngineHost.Advance(3f);

        Assert.Equal("ZOOM_STATE", c.StateId);
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
    }

    // ---------- the recipe cards' purchase and trial gate ----------

    [Fact]
    public void ALockedRecipeOpensTheStoreForItsProduct()
    {
        // With zero trial runs only a purchase can unlock the soup; the lock marker is tied to the
        // soup pack's product id.
        Configure("RecipeTrialCount", "0");
        CafeteriaScene c = CafeteriaScene.Build();
        LockedMenuItems lockMarker = Child(c.View.gameObject, "SoupLock", Vector3.zero).AddComponent<LockedMenuItems>();
        lockMarker.m_ProductId = PackDefinitionData.ScrumptiousSoup.ProductId;
        c.View.m_LockedMenuItems.Add(lockMarker);
        OpenMenu();
        Assert.True(lockMarker.gameObject.activeSelf);
        Assert.False(Bounces(c.Cards[GameConstants.SOUP_RECIPE_NAME]));

        // The locked tap sends GO_TO_INFO_STORE with the product name, leaves the state unchanged
        // and selects no food.
        Tap(c.Cards[GameConstants.SOUP_RECIPE_NAME].transform.position);
        Assert.Equal("GO_TO_INFO_STORE", Actions[Actions.Count - 1]);
        Assert.Equal("ScrumptiousSoup", LastParameters["Product"]);
        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Null(c.Context.SelectedFood);

        // Bought in the store: the lock goes when the menu has focus again, and the card starts the recipe.
        InAppStore.Instance.SetPurchasedForTest("ScrumptiousSoup");
        // CLOSE gives the menu focus again, and the lock is hidden then without reopening the
        // menu.
        FlowManager.Instance.TriggerAction("CLOSE");
        Assert.False(lockMarker.gameObject.activeSelf);
        Tap(c.Cards[GameConstants.SOUP_RECIPE_NAME].transform.position);
        Assert.Equal("ZOOM_STATE", c.StateId);
        Assert.Equal(GameConstants.SOUP_RECIPE_NAME, c.Context.SelectedFood);
    }

    [Theory]
    [InlineData("NorleRiaCupcakes", true)]
    [InlineData("UnlockAll", true)]
    [InlineData("NorleRiaClubSandwich", false)]
    public void ABoughtPackStartsItsRecipeWithNoTrialsLeft(string bought, bool starts)
    {
        // The cupcake starts when its own pack or UnlockAll is bought; buying the sandwich pack
        // leaves it locked and sends the tap to the store.
        Configure("RecipeTrialCount", "0");
        InAppStore.Instance.SetPurchasedForTest(bought);
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu();
        RecipeCardButton cupcake = c.Cards[GameConstants.CUPCAKE_RECIPE_NAME];
        Assert.Equal(starts, Bounces(cupcake));

        Tap(cupcake.transform.position);
        Assert.Equal(starts ? "ZOOM_STATE" : "RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Equal(!starts, Actions.Contains("GO_TO_INFO_STORE"));
    }

    [Theory]
    [InlineData(null, 3, true)]
    [InlineData(null, 0, false)]
    [InlineData(0, 3, false)]
    [InlineData(1, 0, true)]
    public void TrialRunsAreTheSavedCountOrElseTheSetting(int? saved, int setting, bool starts)
    {
        // A saved count wins over the setting: saved 0 blocks even with setting 3, and saved 1
        // starts even with setting 0; with nothing saved, the setting is the count.
        Configure("RecipeTrialCount", setting.ToString());
        if (saved.HasValue)
        {
            SaveManager.Instance.Save(GameConstants.KEBAB_TRIAL_KEY, saved.Value);
        }
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu();

        Tap(c.Cards[GameConstants.KEBAB_RECIPE_NAME].transform.position);
        Assert.Equal(starts ? "ZOOM_STATE" : "RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Equal(!starts, Actions.Contains("GO_TO_INFO_STORE"));
        // A trial run that starts the recipe is used up.
        int runs = saved.HasValue ? saved.Value : setting;
        // Example: nothing saved and setting 3, the recipe starts and the saved count reads 2;
        // when it does not start, Load falls back to the setting, so the count is unchanged.
        Assert.Equal(starts ? runs - 1 : runs, SaveManager.Instance.Load(GameConstants.KEBAB_TRIAL_KEY, setting));
    }

    [Fact]
    public void ARecipeInNoPackIsFree()
    {
        Configure("RecipeTrialCount", "0");
        CafeteriaScene c = CafeteriaScene.Build();
        RecipeCardButton card = c.Cards[GameConstants.SOUP_RECIPE_NAME];
        // A recipe name found in no pack bounces and starts even with zero trial runs.
        card.m_RecipeName = "FreeRecipe";
        OpenMenu();
        Assert.True(Bounces(card));

        Tap(card.transform.position);
        Assert.Equal("ZOOM_STATE", c.StateId);
        Assert.Equal("FreeRecipe", c.Context.SelectedFood);
    }

    // ---------- the launch prompts ----------

    [Theory]
    [InlineData(false, false, "")]
    [InlineData(true, false, "Launch")]
    [InlineData(false, true, "MainMenu")]
    public void InterstitialsFollowTheCompletedGameLoop(bool completedLoop, bool fullCycle, string expected)
    {
        // Cases: a launch before the loop is complete requests nothing; a launch after it requests
        // "Launch"; the FULL CYCLE parameter requests "MainMenu" and marks the loop complete. The
        // cards are clickable in every case.
        SaveManager.Instance.CompletedGameLoop = completedLoop;
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu(fullCycle ? new Dictionary<string, object> { { "FULL CYCLE", true } } : Launch());

        Assert.Equal(expected, string.Join(",", CBWrapper.RequestedInterstitials));
        Assert.Equal(completedLoop || fullCycle, SaveManager.Instance.CompletedGameLoop);
        Assert.True(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
    }

    [Fact]
    public void ASaleAtLaunchShowsTheSalePopupBeforeTheCards()
    {
        // At launch, with a sale on and the loop complete, the sale popup comes first: the cards
        // are unclickable and no interstitial is requested until CLOSE.
        SalePopupView.SetSaleForTest(true);
        SaveManager.Instance.CompletedGameLoop = true;
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu(Launch());
        Assert.Equal("GO_TO_SALE_POPUP", Actions[Actions.Count - 1]);
        Assert.False(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
        Assert.Empty(CBWrapper.RequestedInterstitials);

        FlowManager.Instance.TriggerAction("CLOSE");
        Assert.True(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
        Assert.True(c.Panel.gameObject.activeSelf);
    }

    [Fact]
    public void NoSalePopupOnceEverythingIsUnlocked()
    {
        // Once UNLOCK_ALL is bought, a sale at launch opens no popup and the cards are clickable
        // straight away.
        SalePopupView.SetSaleForTest(true);
        InAppStore.Instance.SetPurchasedForTest(GameConstants.UNLOCK_ALL);
        CafeteriaScene c = CafeteriaScene.Build();
        OpenMenu(Launch());

        Assert.DoesNotContain("GO_TO_SALE_POPUP", Actions);
        Assert.True(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
    }

    // ---------- the gift box, the sale tag and the settings tab ----------

    // The gift box a card shows (the whole loop of LunchboxStepTests uses it too).
    internal static void GiftBoxPrefab()
    {
        // The four parts of the box are BudgeSprite children, and the box is registered under
        // Prefabs/Cafeteria/ plus GIFTBOX_PATH.
        GameObject box = InactiveObject(GiftSetter.GIFTBOX_PATH);
        HKGiftBox giftBox = box.AddComponent<HKGiftBox>();
        giftBox.m_BowAnchor = Child(box, "Bow", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_BoxAnchor = Child(box, "Box", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_Line1 = Child(box, "Line1", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_Line2 = Child(box, "Line2", Vector3.zero).AddComponent<BudgeSprite>();
        box.SetActive(true);
        EngineHost.AddResource("Prefabs/Cafeteria/" + GiftSetter.GIFTBOX_PATH, box);
    }

    // A card's gift setter for the recipe, under parent (none: a card of its own); gives the anchor the
    // gift box goes under.
    internal static GameObject GiftAnchor(Transform parent, string recipe)
    {
        // The card is built inactive and its setter's fields are set before SetActive(true); the
        // test reads the anchor right after this returns, so the box is placed by the time the
        // card is active.
        GameObject card = InactiveObject(recipe + "Gift");
        card.transform.parent = parent;
        GameObject anchor = Child(card, "GiftAnchor", Vector3.zero);
        GiftSetter setter = card.AddComponent<GiftSetter>();
        SetField(setter, "m_FoodName", recipe);
        SetField(setter, "m_GiftBoxAnchor", anchor);
        card.SetActive(true);
        return anchor;
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void TheGiftBoxShowsTheNextRewardOfAnUnlockedRecipe(bool bought, bool shown)
    {
        // The sandwich's rewards are two stickers, both listed in the orders XML; Sticker1 is
        // saved as earned, so Sticker2 is next. Without the sandwich pack bought, no box appears.
        ConfigureRecipeTable(GameConstants.SANDWICH_RECIPE_NAME, "{\"Reward1\": \"Sticker1\", \"Reward2\": \"Sticker2\"}");
        EngineHost.AddResource("XML/Recipes/DynamicOrders", new TextAsset("<DynamicOrders recipeIconPath=\"RecipeIcons\"><Rewards>"
            + "<Category name=\"Stickers\" iconPath=\"StickerIcons\"><Reward name=\"Sticker1\"/><Reward name=\"Sticker2\"/></Category></Rewards></DynamicOrders>"));
        SaveManager.Instance.Save("REWARD_Sticker1", true);
        if (bought)
        {
            InAppStore.Instance.SetPurchasedForTest(PackDefinitionData.NorleRiaClubSandwich.ProductId);
        }
        GiftBoxPrefab();
        GameObject anchor = GiftAnchor(null, GameConstants.SANDWICH_RECIPE_NAME);

        Assert.Equal(shown ? 1 : 0, anchor.transform.childCount);
        if (shown)
        {
            // The first reward is earned: the box is the second card's (purple lines).
            HKGiftBox shownBox = anchor.GetComponentInChildren<HKGiftBox>();
            // The 0 to 255 colour components are divided by 255 and compared to three decimals.
            Color lines = shownBox.m_Line1.color;
            Assert.Equal(121f / 255f, lines.r, 3);
            Assert.Equal(40f / 255f, lines.g, 3);
            Assert.Equal(140f / 255f, lines.b, 3);
        }
    }

    [Theory]
    [InlineData(true, "30", true)]
    [InlineData(true, "0", false)]
    [InlineData(false, "30", false)]
    public void TheSaleTagShowsTheSalePercentage(bool sale, string percentage, bool tagShown)
    {
        // The tag shows "30% off" and hides the store text only when a sale is on with a non-zero
        // percentage; zero percent or no sale shows the store text instead.
        SalePopupView.SetSaleForTest(sale);
        Configure("SalePercentageOff", percentage);
        GameObject tag = InactiveObject("SaleTag");
        PercentageSaleTag saleTag = tag.AddComponent<PercentageSaleTag>();
        GameObject percentText = Child(tag, "Percentage", Vector3.zero);
        TextMesh text = percentText.AddComponent<TextMesh>();
        saleTag.m_PercentageSaleText = percentText.AddComponent<BoundedText>();
        saleTag.m_StoreSaleText = Child(tag, "Store", Vector3.zero).AddComponent<BoundedText>();
        tag.SetActive(true);
        // The tag is checked one frame after activation.
        EngineHost.Frame();

        Assert.Equal(tagShown, percentText.activeSelf);
        Assert.Equal(!tagShown, saleTag.m_StoreSaleText.gameObject.activeSelf);
        if (tagShown)
        {
            Assert.Equal("30% off", text.text);
        }
    }

    [Fact]
    public void TheSettingsTabsRestoreButtonSaysTheStoreCannotBeReached()
    {
        GameObject tab = InactiveObject("SettingsTab");
        CustomSettingsTabView settings = tab.AddComponent<CustomSettingsTabView>();
        GameObject restore = Child(tab, "Restore", new Vector3(0f, -2f, 0f));
        restore.AddComponent<BoxCollider>();
        SetField(settings, "m_RestorePurchasesButton", restore.AddComponent<UIButton>());
        tab.SetActive(true);
        // The tab is opened and given a frame before the tap; the test expects the exact
        // no-connection message from the restore button.
        settings.StartOpeningSequence();
        EngineHost.Frame();

        Tap(restore.transform.position);
        Assert.Equal(new[] { "There is no Internet connection. Please connect and try again." }, NativeMessageBox.Shown);
    }
}

