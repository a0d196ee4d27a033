using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The cafeteria (main menu, view key MAIN_MENU): its state machine, the recipe cards and their purchase and
// trial gate, the launch prompts, the menu panels, the gift box, the sale tag and the parents' menu tabs.
public class CafeteriaTests : StepTest
{
    // The cafeteria scene as the editor wires it, built in code: the view, its context with the states as
    // children, the character's animator, the thought bubble, the cards under the card state, the zoom targets.
    private sealed class Cafeteria
    {
        public CafeteriaView View;
        public CafeteriaContext Context;
        public Animation Character;
        public GameObject Food;
        public GameObject Window;
        public GameObject Bubble;
        public UIPanel Panel;
        public GameObject CounterAnchor;
        public GameObject LunchboxAnchor;
        public readonly Dictionary<string, RecipeCardButton> Cards = new Dictionary<string, RecipeCardButton>();

        public string StateId
        {
            get { return Context.CurrentState == null ? null : Context.CurrentState.StateId; }
        }
    }

    public CafeteriaTests()
    {
        // The game's statics outlive the engine's reset: each test starts with none loaded.
        foreach (Type singleton in new[] { typeof(GalleryItemManager), typeof(SpecialOrderManager), typeof(DynamicOrderManager) })
        {
            singleton.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        if (Directory.Exists(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES))
        {
            Directory.Delete(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES, true);
        }
        RecipeManager.m_GalleryItemIndex = 0;
        // Loaded dynamic orders set the request cap of every order: back to the orders' own.
        SpecialOrder.MaxRequests = (int)typeof(SpecialOrder).GetField("MAX_NB_REQUESTS", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
        CBWrapper.RequestedInterstitials.Clear();
        NativeMessageBox.Shown.Clear();
        Telemetry.Events.Clear();
        SalePopupView.SetSaleForTest(false);
    }

    public override void Dispose()
    {
        SalePopupView.SetSaleForTest(false);
        base.Dispose();
    }

    private static Cafeteria Build()
    {
        Cafeteria c = new Cafeteria();
        GameObject root = InactiveObject("MAIN_MENU");
        c.View = root.AddComponent<CafeteriaView>();
        c.Food = Child(root, "FoodObjects", Vector3.zero);
        c.Window = Child(root, "Window", Vector3.zero);
        SetField(c.View, "m_FoodObjects", c.Food);
        SetField(c.View, "m_Window", c.Window);

        GameObject context = Child(root, "Context", Vector3.zero);
        c.Context = context.AddComponent<CafeteriaContext>();
        c.View.m_Context = c.Context;
        c.Character = context.AddComponent<Animation>();
        AddClip(c.Character, "WalkIn", 1f);
        AddClip(c.Character, "idle_zoom", 1f);
        AddClip(c.Character, "GrabLunchAndGo", 2f);
        HKAnimator animator = context.AddComponent<HKAnimator>();
        SetField(animator, "m_Animation", c.Character);
        c.Context.m_Animation = animator;
        c.Bubble = Child(context, "ThoughtBubble", Vector3.zero);
        SpecialOrderToughtBubble bubble = c.Bubble.AddComponent<SpecialOrderToughtBubble>();
        // The bubble's layouts for one and for two requests (the orders of SpecialOrders.xml have one or two).
        SetField(bubble, "m_ItemRewardAnchors", new List<GameObject> { Child(c.Bubble, "OneRequest", Vector3.zero), Child(c.Bubble, "TwoRequests", Vector3.zero) });
        SetField(c.Context, "m_ToughtBubble", bubble);

        // The card table: the camera's card zoom looks at it (world origin, size 5: the test camera's view).
        GameObject table = Child(root, "CardTable", Vector3.zero);
        GameObject counter = Child(root, "Counter", new Vector3(0f, -20f, 0f));

        CafeteriaEnterState enter = State<CafeteriaEnterState>(context, eCafeteriaStateId.ENTER_STATE);
        SetField(enter, "m_ZoomLocation", table.transform);
        SetField(enter, "m_Size", 5f);
        State<CafeteriaEnterFromClassroomState>(context, eCafeteriaStateId.ENTERFROMCLASSROOM_STATE);

        CafeteriaZoom zoom = State<CafeteriaZoom>(context, eCafeteriaStateId.ZOOM_STATE);
        GameObject blur = Child(root, "Blur", Vector3.zero);
        Renderer blurRenderer = blur.AddComponent<MeshRenderer>();
        zoom.m_ZoomTargets.Add(ZoomTarget("Selection", table.transform, 5f, eCafeteriaStateId.RECIPECARDSELECTION_STATE, blurRenderer));
        zoom.m_ZoomTargets.Add(ZoomTarget("Done", counter.transform, 3f, eCafeteriaStateId.REQUIREMENTREVEAL_STATE, blurRenderer));

        CafeteriaRecipeCardSelectionState cards = State<CafeteriaRecipeCardSelectionState>(context, eCafeteriaStateId.RECIPECARDSELECTION_STATE);
        string[] recipes = { GameConstants.SANDWICH_RECIPE_NAME, GameConstants.KEBAB_RECIPE_NAME, GameConstants.CUPCAKE_RECIPE_NAME, GameConstants.SOUP_RECIPE_NAME };
        string[] fields = { "m_SandwichButton", "m_KebabsButton", "m_CupcakeButton", "m_SoupButton" };
        for (int i = 0; i < recipes.Length; i++)
        {
            RecipeCardButton card = Card(cards.gameObject, recipes[i], new Vector3(-3f + 2f * i, 0f, 0f));
            SetField(cards, fields[i], card);
            c.Cards[recipes[i]] = card;
        }
        GameObject menu = Child(root, "MainMenuUI", Vector3.zero);
        MainMenuUIController controller = menu.AddComponent<MainMenuUIController>();
        c.Panel = Child(menu, "Panel", Vector3.zero).AddComponent<UIPanel>();
        SetField(controller, "m_Panels", new List<UIPanel> { c.Panel });
        SetField(cards, "m_MainMenuUIController", controller);

        State<CafeteriaRequirementRevealState>(context, eCafeteriaStateId.REQUIREMENTREVEAL_STATE);
        State<CafeteriaEmptyState>(context, eCafeteriaStateId.EMPTY_STATE);
        GrabLunchboxState grab = State<GrabLunchboxState>(context, eCafeteriaStateId.GRABLUNCHBOX_STATE);
        c.CounterAnchor = Child(counter, "CounterAnchor", Vector3.zero);
        c.LunchboxAnchor = Child(context, "HandAnchor", Vector3.zero);
        SetField(grab, "m_CounterAnchor", c.CounterAnchor);
        SetField(grab, "m_LunchboxAnchor", c.LunchboxAnchor);
        SetField(grab, "m_ArmAnchor", c.LunchboxAnchor);
        State<CafeteriaExitState>(context, eCafeteriaStateId.EXIT_STATE);

        root.SetActive(true);
        FlowManager.Instance.RegisterView("MAIN_MENU", c.View);
        return c;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    private static T State<T>(GameObject context, eCafeteriaStateId id) where T : CafeteriaState
    {
        GameObject go = InactiveObject(id.ToString());
        go.transform.parent = context.transform;
        T state = go.AddComponent<T>();
        state.m_CafeteriaStateId = id;
        go.SetActive(true);
        return state;
    }

    private static RecipeCardButton Card(GameObject parent, string recipe, Vector3 position)
    {
        GameObject go = Child(parent, recipe + "Card", position);
        go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1f);
        RecipeCardButton card = go.AddComponent<RecipeCardButton>();
        card.m_RecipeName = recipe;
        go.AddComponent<RecipeCardButtonTelemetry>();
        Animation bounce = Child(go, "Plate", position).AddComponent<Animation>();
        AddClip(bounce, "Stop", 0.1f);
        AddClip(bounce, "PlateHover", 1f);
        return card;
    }

    private static CafeteriaZoom.ZoomTargetsStruct ZoomTarget(string id, Transform target, float size, eCafeteriaStateId next, Renderer blur)
    {
        CafeteriaZoom.ZoomTargetsStruct zoom = new CafeteriaZoom.ZoomTargetsStruct();
        zoom.m_ZoomId = id;
        zoom.m_TargetLocation = target;
        zoom.m_Size = size;
        zoom.m_TimeToZoom = 1f;
        zoom.m_NextState = next;
        zoom.m_BlurType = CafeteriaZoom.eZoomBlurState.IN;
        zoom.m_Renderer = blur;
        return zoom;
    }

    private static void AddClip(Animation animation, string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        animation.AddClip(clip, name);
    }

    private static void SetField(object target, string name, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    // Opens the cafeteria through the flow and runs the frames its states need to start.
    private static void OpenMenu(Dictionary<string, object> parameters = null)
    {
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", parameters);
        EngineHost.RunFrames(2);
    }

    private static Dictionary<string, object> Launch()
    {
        return new Dictionary<string, object> { { "LAUNCH_ACTIVATED", true } };
    }

    // Plays a recipe's start and its end (finished, or left through the home button): the recipe flow
    // then goes back to the main menu.
    private static void PlayAndLeaveRecipe(string recipe, bool abandoned)
    {
        RecipeManager.Instance.LoadRecipe(recipe);
        EngineHost.RunFrames(2);
        RecipeManager.Instance.ExitRecipe(abandoned);
        EngineHost.RunFrames(2);
    }

    private static bool Bounces(RecipeCardButton card)
    {
        return card.GetComponentInChildren<Animation>().IsPlaying("PlateHover");
    }

    private static bool Clickable(RecipeCardButton card)
    {
        return card.GetComponent<BoxCollider>().enabled;
    }

    // The shipped settings with the recipe's table (gift box rewards) replaced.
    private static void ConfigureRecipeTable(string recipe, string jsonTable)
    {
        string json = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Configuration.json"));
        json = json.Replace("\"" + recipe + "\": {}", "\"" + recipe + "\": " + jsonTable);
        EngineHost.AddResource("Configuration", new TextAsset(json));
    }

    // ---------- the cafeteria's states ----------

    [Fact]
    public void ChoosingACardWithTrialRunsLeftWalksToTheRecipe()
    {
        Cafeteria c = Build();
        OpenMenu(Launch());
        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.True(c.Panel.gameObject.activeSelf);
        Assert.True(MoreAppsManager.Instance.IsButtonShown);
        Assert.True(c.Character.IsPlaying("idle_zoom"));

        Tap(c.Cards[GameConstants.SANDWICH_RECIPE_NAME].transform.position);
        Assert.Equal("ZOOM_STATE", c.StateId);
        Assert.Contains("RecipeTapped(Sandwich)", Telemetry.Events);
        Assert.False(c.Panel.gameObject.activeSelf);
        Assert.False(MoreAppsManager.Instance.IsButtonShown);
        Assert.False(Clickable(c.Cards[GameConstants.SOUP_RECIPE_NAME]));

        EngineHost.Advance(1.1f);
        Assert.Equal("EMPTY_STATE", c.StateId);
        Assert.True(c.Bubble.activeSelf);
        Assert.Equal(3f, Camera.main.orthographicSize, 3);
        Assert.Equal(-20f, Camera.main.transform.position.y, 3);
        Assert.Null(RecipeManager.Instance.Recipe);

        EngineHost.Advance(2.1f);
        Assert.Equal(GameConstants.SANDWICH_RECIPE_NAME, RecipeManager.Instance.Recipe.RecipeName);
        Assert.Contains("GO_TO_INTRO_RECIPE_STEP", Actions);
    }

    [Fact]
    public void ComingFromTheSchoolYardWalksInThenZoomsOntoTheCards()
    {
        Cafeteria c = Build();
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
    public void AFinishedRecipeHandsOverItsLunchboxAndGoesToTheSchoolYard()
    {
        Cafeteria c = Build();
        GameObject shape = InactiveObject("Shape1");
        SelneRen textures = shape.AddComponent<SelneRen>();
        textures.m_ScalingParent = shape.transform;
        SetField(textures, "m_SurfaceTexture", Child(shape, "Surface", Vector3.zero).AddComponent<MeshRenderer>());
        shape.SetActive(true);
        EngineHost.AddResource("Prefabs/Cafeteria/Shape1", shape);
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery("Shape1", new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2));
        RecipeManager.m_GalleryItemIndex = 0;

        PlayAndLeaveRecipe(GameConstants.SANDWICH_RECIPE_NAME, false);
        Assert.Equal("GRABLUNCHBOX_STATE", c.StateId);
        Assert.False(c.Food.activeSelf);
        Assert.False(c.Window.activeSelf);
        Transform lunchbox = c.CounterAnchor.transform.Find("Shape1");
        Assert.NotNull(lunchbox);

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
        Cafeteria c = Build();
        SaveManager.Instance.CompletedGameLoop = true;
        PlayAndLeaveRecipe(GameConstants.SOUP_RECIPE_NAME, true);

        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.True(c.Food.activeSelf);
        Assert.Equal(new[] { "HomeButton" }, CBWrapper.RequestedInterstitials);
    }

    [Fact]
    public void TheExitStateClearsTheLastSpecialOrderAndStopsTheMachine()
    {
        Cafeteria c = Build();
        OpenMenu();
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
        Cafeteria c = Build();
        OpenMenu();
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
        Configure("RecipeTrialCount", "0");
        Cafeteria c = Build();
        LockedMenuItems lockMarker = Child(c.View.gameObject, "SoupLock", Vector3.zero).AddComponent<LockedMenuItems>();
        lockMarker.m_ProductId = PackDefinitionData.ScrumptiousSoup.ProductId;
        c.View.m_LockedMenuItems.Add(lockMarker);
        OpenMenu();
        Assert.True(lockMarker.gameObject.activeSelf);
        Assert.False(Bounces(c.Cards[GameConstants.SOUP_RECIPE_NAME]));

        Tap(c.Cards[GameConstants.SOUP_RECIPE_NAME].transform.position);
        Assert.Equal("GO_TO_INFO_STORE", Actions[Actions.Count - 1]);
        Assert.Equal("ScrumptiousSoup", LastParameters["Product"]);
        Assert.Equal("RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Null(c.Context.SelectedFood);

        // Bought in the store: the lock goes when the menu has focus again, and the card starts the recipe.
        InAppStore.Instance.SetPurchasedForTest("ScrumptiousSoup");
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
        Configure("RecipeTrialCount", "0");
        InAppStore.Instance.SetPurchasedForTest(bought);
        Cafeteria c = Build();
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
        Configure("RecipeTrialCount", setting.ToString());
        if (saved.HasValue)
        {
            SaveManager.Instance.Save(GameConstants.KEBAB_TRIAL_KEY, saved.Value);
        }
        Cafeteria c = Build();
        OpenMenu();

        Tap(c.Cards[GameConstants.KEBAB_RECIPE_NAME].transform.position);
        Assert.Equal(starts ? "ZOOM_STATE" : "RECIPECARDSELECTION_STATE", c.StateId);
        Assert.Equal(!starts, Actions.Contains("GO_TO_INFO_STORE"));
    }

    [Fact]
    public void ARecipeInNoPackIsFree()
    {
        Configure("RecipeTrialCount", "0");
        Cafeteria c = Build();
        RecipeCardButton card = c.Cards[GameConstants.SOUP_RECIPE_NAME];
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
        SaveManager.Instance.CompletedGameLoop = completedLoop;
        Cafeteria c = Build();
        OpenMenu(fullCycle ? new Dictionary<string, object> { { "FULL CYCLE", true } } : Launch());

        Assert.Equal(expected, string.Join(",", CBWrapper.RequestedInterstitials));
        Assert.Equal(completedLoop || fullCycle, SaveManager.Instance.CompletedGameLoop);
        Assert.True(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
    }

    [Fact]
    public void ASaleAtLaunchShowsTheSalePopupBeforeTheCards()
    {
        SalePopupView.SetSaleForTest(true);
        SaveManager.Instance.CompletedGameLoop = true;
        Cafeteria c = Build();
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
        SalePopupView.SetSaleForTest(true);
        InAppStore.Instance.SetPurchasedForTest(GameConstants.UNLOCK_ALL);
        Cafeteria c = Build();
        OpenMenu(Launch());

        Assert.DoesNotContain("GO_TO_SALE_POPUP", Actions);
        Assert.True(Clickable(c.Cards[GameConstants.SANDWICH_RECIPE_NAME]));
    }

    // ---------- the gift box, the sale tag and the settings tab ----------

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void TheGiftBoxShowsTheNextRewardOfAnUnlockedRecipe(bool bought, bool shown)
    {
        ConfigureRecipeTable(GameConstants.SANDWICH_RECIPE_NAME, "{\"Reward1\": \"Sticker1\", \"Reward2\": \"Sticker2\"}");
        EngineHost.AddResource("XML/Recipes/DynamicOrders", new TextAsset("<DynamicOrders recipeIconPath=\"RecipeIcons\"><Rewards>"
            + "<Category name=\"Stickers\" iconPath=\"StickerIcons\"><Reward name=\"Sticker1\"/><Reward name=\"Sticker2\"/></Category></Rewards></DynamicOrders>"));
        SaveManager.Instance.Save("REWARD_Sticker1", true);
        if (bought)
        {
            InAppStore.Instance.SetPurchasedForTest(PackDefinitionData.NorleRiaClubSandwich.ProductId);
        }
        GameObject box = InactiveObject(GiftSetter.GIFTBOX_PATH);
        HKGiftBox giftBox = box.AddComponent<HKGiftBox>();
        giftBox.m_BowAnchor = Child(box, "Bow", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_BoxAnchor = Child(box, "Box", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_Line1 = Child(box, "Line1", Vector3.zero).AddComponent<BudgeSprite>();
        giftBox.m_Line2 = Child(box, "Line2", Vector3.zero).AddComponent<BudgeSprite>();
        box.SetActive(true);
        EngineHost.AddResource("Prefabs/Cafeteria/" + GiftSetter.GIFTBOX_PATH, box);

        GameObject card = InactiveObject("SandwichCard");
        GameObject anchor = Child(card, "GiftAnchor", Vector3.zero);
        GiftSetter setter = card.AddComponent<GiftSetter>();
        SetField(setter, "m_FoodName", GameConstants.SANDWICH_RECIPE_NAME);
        SetField(setter, "m_GiftBoxAnchor", anchor);
        card.SetActive(true);

        Assert.Equal(shown ? 1 : 0, anchor.transform.childCount);
        if (shown)
        {
            // The first reward is earned: the box is the second card's (purple lines).
            HKGiftBox shownBox = anchor.GetComponentInChildren<HKGiftBox>();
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
        SalePopupView.SetSaleForTest(sale);
        Configure("SalePercentageOff", percentage);
        GameObject tag = InactiveObject("SaleTag");
        PercentageSaleTag saleTag = tag.AddComponent<PercentageSaleTag>();
        GameObject percentText = Child(tag, "Percentage", Vector3.zero);
        TextMesh text = percentText.AddComponent<TextMesh>();
        saleTag.m_PercentageSaleText = percentText.AddComponent<BoundedText>();
        saleTag.m_StoreSaleText = Child(tag, "Store", Vector3.zero).AddComponent<BoundedText>();
        tag.SetActive(true);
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
        settings.StartOpeningSequence();
        EngineHost.Frame();

        Tap(restore.transform.position);
        Assert.Equal(new[] { "There is no Internet connection. Please connect and try again." }, NativeMessageBox.Shown);
    }
}

