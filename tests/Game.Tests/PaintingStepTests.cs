using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The painting steps: rubbing, icing, greasing, dipping and sprinkling, played through their screens.
// The world is in screen points, as in the game (camera size 384: the screen spans x -512..512 and
// y -384..384); each painted surface is 300 points wide, over the origin.
public class PaintingStepTests : StepTest
{
    private const float Side = 300f;
    private static readonly Vector3 TrayPosition = new Vector3(-470f, -340f, 0f);
    private static readonly Vector3 NextPosition = new Vector3(450f, -330f, 0f);

    public PaintingStepTests()
    {
        CameraInScreenPoints();
    }

    [Fact]
    public void RubbingTheCupcakeRevealsItAndNextGoesOnToIcing()
    {
        BuildScreen<RevealingSceneSetup>("RevealingStepView");
        Tool<RevealingTool>("RevealingTool");
        CupcakePrefab();
        Open<RevealingRecipeStep>("Cupcake");
        RevealingCanvas canvas = Canvases<RevealingCanvas>("Cupcake").Single();

        Rub(canvas, 0.5f);
        Assert.InRange(canvas.Evaluation.Percentage, 0.3f, 0.7f);
        Assert.False(NextButton.gameObject.activeSelf);
        Assert.True(canvas.CanvasTexture.GetPixel(32, 4).a > 0.5f);
        Assert.Equal(0f, canvas.CanvasTexture.GetPixel(32, 56).a);

        Rub(canvas);
        TapNextTo("GO_TO_ICING_RECIPE_STEP");
    }

    [Fact]
    public void GreasingTheWholeTrayMovesOnByItself()
    {
        BuildScreen<GreaseSceneSetup>("GreaseStepView");
        GreaseButter butter = Tool<GreaseButter>("GreaseButter");
        butter.m_MinLocalScale = 0.2f;
        GameObject tray = InactiveObject("MuffinTray");
        tray.AddComponent<RecipeItem>();
        Surface<GreaseCanvas>("Grease", tray.transform, Vector3.zero, Side);
        EngineHost.AddResource("Prefabs/GameScene/RecipeItem/MuffinTray", tray);
        Open<GreaseRecipeStep>("Cupcake");
        GreaseCanvas canvas = Canvases<GreaseCanvas>("MuffinTray").Single();
        GreaseButter tool = UnityEngine.Object.FindObjectOfType<GreaseButter>();

        Rub(canvas, 0.5f, tool.m_ToolVisual.position);
        Assert.Equal("GO_TO_GREASE_RECIPE_STEP", Actions.Last());
        Assert.True(tool.m_ToolVisual.localScale.x < 1f);

        Rub(canvas, 1f, tool.m_ToolVisual.position);
        EngineHost.Advance(1f);

        Assert.Equal("GO_TO_ADD_ONE_TO_MANY_ANCHORS_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void IcingPaintsTheTrayColourPickedOntoTheCupcake()
    {
        BuildScreen<IcingSceneSetup>("IcingStepView", tray: true);
        Tool<IcingTool>("IcingTool");
        CupcakePrefab();
        IcingsTray();
        IcingRecipeStep step = Open<IcingRecipeStep>("Cupcake");
        IcingCanvas canvas = Canvases<IcingCanvas>("Cupcake").Single();

        Tap(TrayItem("Blue"));
        Rub(canvas);

        Assert.Equal(Color.blue, canvas.CanvasTexture.GetPixel(32, 4));
        Assert.Equal(new[] { "Blue" }, step.AddedItems.Keys);
        TapNextTo("GO_TO_CUSTOM_ICING_RECIPE_STEP");
    }

    [Fact]
    public void CustomIcingZoomsInTakesTheToolPickedAndCompletesPastEightyPercent()
    {
        IcingThenCustomIcingScreens();
        Tool<IcingTool>("IcingTool");
        Tool<IcingPressTool>("IcingPressTool");
        CupcakePrefab();
        IcingsTray();
        Open<CustomIcingRecipeStep>("Cupcake");
        Transform cupcake = RecipeManager.Instance.GetRecipeItem("Cupcake").transform.Find("Cupcake");
        Assert.Equal(GameConstants.CUPCAKE_SIZE_ZOOMED_IN, cupcake.localScale);
        Assert.Equal("GO_TO_APPLIANCE_MENU", Actions.Last());

        // The appliance menu answers with the tool picked.
        FlowManager.Instance.TriggerAction("CLOSE", new Dictionary<string, object> { { ApplianceMenu.SELECTED_APPLIANCE_KEY, "IcingTool" } });
        EngineHost.Advance(1f);
        Assert.IsType<IcingTool>(UnityEngine.Object.FindObjectOfType<RevealingTool>());
        IcingCanvas canvas = Canvases<IcingCanvas>("Cupcake").Single();
        Rub(canvas, 0.75f);
        Assert.InRange(canvas.Evaluation.Percentage, 0.5f, 0.8f);
        Assert.False(NextButton.gameObject.activeSelf);
        Rub(canvas);

        TapNextTo("GO_TO_SPRINKLES_RECIPE_STEP");
    }

    [Theory]
    [InlineData(false, typeof(IcingTool))]
    [InlineData(true, typeof(IcingPressTool))]
    public void TheSettingTakesThePaidIcingToolOnlyWhenItIsUnlocked(bool bought, Type expected)
    {
        Configure("SelectPaidToolAutomatically", "true");
        if (bought)
        {
            InAppStore.Instance.SetPurchasedForTest("UnlockAllKitchenTools");
        }
        IcingThenCustomIcingScreens();
        Tool<IcingTool>("IcingTool");
        Tool<IcingPressTool>("IcingPressTool");
        CupcakePrefab();
        IcingsTray();

        Open<CustomIcingRecipeStep>("Cupcake");

        Assert.NotEqual("GO_TO_APPLIANCE_MENU", Actions.Last());
        Assert.IsType(expected, UnityEngine.Object.FindObjectOfType<RevealingTool>());
        Assert.Equal(expected.Name, RecipeManager.Instance.Recipe.SelectedAppliances["Frosting"]);
    }

    [Fact]
    public void SprinklesPickedFromTheTrayAreStampedWhereTheKebabIsTouched()
    {
        BuildScreen<SprinklesSceneSetup>("SprinklesStepView", tray: true);
        KebabsPrefab();
        SprinklesTray();
        SprinklesRecipeStep step = Open<SprinklesRecipeStep>("Kebabs");
        SprinklesCanvas top = Canvases<SprinklesCanvas>("Kebabs").First(c => c.transform.parent.name == "TopSkewer");
        Assert.True(NextButton.gameObject.activeSelf);

        Tap(TrayItem("SprinklesRed"));
        Tap(new Vector3(0f, 80f, 0f));

        Assert.Equal(Color.red, top.CanvasTexture.GetPixel(32, 32));
        Assert.Equal(0f, top.CanvasTexture.GetPixel(8, 32).a);
        Assert.Equal(new[] { "SprinklesRed" }, step.AddedItems.Keys);
        Tap(NextPosition);
        EngineHost.Advance(1f);
        Assert.Equal("GO_TO_FREEZE_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void SprinklesAreStampedOnAKebabWhoseCanvasesHaveNoHint()
    {
        BuildScreen<SprinklesSceneSetup>("SprinklesStepView", tray: true);
        foreach (SprinklesCanvas canvas in KebabsPrefab().GetComponentsInChildren<SprinklesCanvas>(true))
        {
            SetField(canvas, "m_Hint", null);
        }
        SprinklesTray();
        Open<SprinklesRecipeStep>("Kebabs");
        SprinklesCanvas top = Canvases<SprinklesCanvas>("Kebabs").First(c => c.transform.parent.name == "TopSkewer");

        Tap(TrayItem("SprinklesRed"));
        Tap(new Vector3(0f, 80f, 0f));

        Assert.Equal(Color.red, top.CanvasTexture.GetPixel(32, 32));
    }

    [Fact]
    public void CustomSprinklesSlidesTheZoomedCupcakeInStampsAndZoomsOutOnNext()
    {
        PlainViewsExcept("IcingStepView", "CustomIcingStepView", "SprinklesStepView");
        AddScreen<IcingSceneSetup>("IcingStepView", tray: true);
        AddScreen<IcingSceneSetup>("CustomIcingStepView", tray: true);
        AddScreen<SprinklesSceneSetup>("SprinklesStepView", tray: true, viewType: typeof(CustomSprinklesStepView));
        Tool<IcingTool>("IcingTool");
        Tool<IcingPressTool>("IcingPressTool");
        CupcakePrefab();
        IcingsTray();
        SprinklesTray();
        SprinklesRecipeStep step = Open<SprinklesRecipeStep>("Cupcake");
        Transform cupcake = RecipeManager.Instance.GetRecipeItem("Cupcake").transform.Find("Cupcake");
        Assert.True(NextButton.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, GameConstants.CUPCAKE_POSITION_OFFSET.y, 0f), cupcake.position);

        SprinklesCanvas canvas = Canvases<SprinklesCanvas>("Cupcake").Single();
        Tap(TrayItem("SprinklesRed"));
        Tap(canvas.m_Renderer.bounds.center);
        Assert.Equal(new[] { "SprinklesRed" }, step.AddedItems.Keys);
        Assert.Equal(Color.red, canvas.CanvasTexture.GetPixel(32, 32));

        Tap(NextPosition);
        EngineHost.Advance(1.5f);
        Assert.Equal("GO_TO_DECORATING_RECIPE_STEP", Actions.Last());
        Assert.Equal(GameConstants.CUPCAKE_SIZE_ORIGINAL, cupcake.localScale);
    }

    [Fact]
    public void DippingTheToolInTheYoghurtLetsItSpreadOverTheKebab()
    {
        DipAndRevealScreen();
        Open<DipAndRevealRecipeStep>("Kebabs");
        DipAndRevealTool tool = UnityEngine.Object.FindObjectOfType<DipAndRevealTool>();
        IcingCanvas top = Canvases<IcingCanvas>("Kebabs").First(c => c.transform.parent.name == "TopSkewer");

        Rub(top);
        Assert.Equal(0f, top.Evaluation.Percentage);

        Dip(tool);
        Assert.True(tool.IsDipped());
        Rub(top);

        TapNextTo("GO_TO_SPRINKLES_RECIPE_STEP");
    }

    [Theory]
    [InlineData("0.7", true)]
    [InlineData("null", false)]
    public void TheCompletionThresholdSettingOverridesTheStepsOwn(string setting, bool completes)
    {
        Configure("completionThreshold", setting);
        DipAndRevealScreen();
        DipAndRevealRecipeStep step = Open<DipAndRevealRecipeStep>("Kebabs");
        IcingCanvas top = Canvases<IcingCanvas>("Kebabs").First(c => c.transform.parent.name == "TopSkewer");
        Dip(UnityEngine.Object.FindObjectOfType<DipAndRevealTool>());

        Rub(top, 0.625f);

        Assert.Equal(0.8f, step.CompletionThreshold);
        Assert.InRange(top.Evaluation.Percentage, 0.7f, 0.79f);
        Assert.Equal(completes, NextButton.gameObject.activeSelf);
    }

    [Fact]
    public void WhenEveryCanvasMustBeFilledTheToolRunsDryAndIsDippedAgain()
    {
        DipAndRevealScreen();
        DipAndRevealRecipeStep step = Open<DipAndRevealRecipeStep>("Kebabs");
        step.CompleteOnAllCanvasFilled = true;
        DipAndRevealTool tool = UnityEngine.Object.FindObjectOfType<DipAndRevealTool>();
        IcingCanvas[] canvases = Canvases<IcingCanvas>("Kebabs");

        Dip(tool);
        Rub(canvases[0]);
        EngineHost.Advance(1f);
        Assert.False(NextButton.gameObject.activeSelf);
        Assert.False(tool.IsDipped());
        Assert.False(canvases[1].IsEnabled);

        Dip(tool);
        Rub(canvases[1]);

        Assert.True(canvases.All(c => c.Evaluation.Percentage >= 0.7f));
        Assert.True(NextButton.gameObject.activeSelf);
    }

    [Fact]
    public void DippingTheToolInTheYoghurtCoatsItAndMovesOn()
    {
        DippingSceneSetup setup = BuildScreen<DippingSceneSetup>("DippingStepView");
        setup.m_BowlAnchor.position = new Vector3(-380f, -250f, 0f);
        setup.m_ApplianceAnchor.position = new Vector3(380f, 150f, 0f);
        KebabsPrefab();
        YoghurtBowlPrefab();
        DipAndRevealToolPrefab();
        Open<DippingRecipeStep>("Kebabs");
        DipAndRevealTool tool = UnityEngine.Object.FindObjectOfType<DipAndRevealTool>();

        Drag(tool.m_ToolVisual.position, new Vector3(0f, -100f, 0f), 4);
        EngineHost.Advance(3f);
        Assert.False(tool.IsDipped());
        Assert.Equal(new Vector3(380f, 150f, 0f), tool.transform.position);
        Assert.Equal("GO_TO_DIPPING_RECIPE_STEP", Actions.Last());

        Dip(tool);

        Assert.True(tool.IsDipped());
        Assert.Equal("GO_TO_DIP_AND_REVEAL_RECIPE_STEP", Actions.Last());
    }

    // ---------- the screens, as the scene holds them ----------

    private UIButton NextButton;
    private BakingTrayController Tray;

    // The Next button, shown, tapped: the flow moves on with that action.
    private void TapNextTo(string action)
    {
        Assert.True(NextButton.gameObject.activeSelf);
        Tap(NextPosition);
        EngineHost.Advance(1f);
        Assert.Equal(action, Actions.Last());
    }

    // The screen of that view key, alone (the others plain): see AddScreen.
    private TSetup BuildScreen<TSetup>(string key, bool tray = false, Type viewType = null) where TSetup : SceneSetup
    {
        PlainViewsExcept(key);
        return AddScreen<TSetup>(key, tray, viewType);
    }

    // The screen of that view key (a view of viewType when given, as a scene may hold a subclass under
    // the key): its scene setup with every anchor at the origin, a Next button and, for a step with a
    // tray, its tray along the bottom. NextButton and Tray are this screen's.
    private TSetup AddScreen<TSetup>(string key, bool tray = false, Type viewType = null) where TSetup : SceneSetup
    {
        View view = viewType != null ? ReplaceView(key, viewType) : Views[key];

        GameObject setupObject = Child(view.transform, "SceneSetup", Vector3.zero);
        TSetup setup = setupObject.AddComponent<TSetup>();
        foreach (FieldInfo field in typeof(TSetup).GetFields())
        {
            if (field.FieldType == typeof(Transform))
            {
                field.SetValue(setup, Child(setupObject.transform, field.Name, Vector3.zero).transform);
            }
            else if (field.FieldType == typeof(BoxCollider))
            {
                field.SetValue(setup, Child(setupObject.transform, field.Name, new Vector3(450f, 0f, 0f)).AddComponent<BoxCollider>());
            }
        }

        NextButton = AddNextButton(view, NextPosition, new Vector3(80f, 80f, 1f));

        if (tray)
        {
            Tray = Child(view.transform, "Tray", TrayPosition).AddComponent<BakingTrayController>();
            Tray.m_TransitionDuration = 0f;
            SetField(view, "m_TrayController", Tray);
        }

        // The scene starts with its screens active: the screen's Start (which names the tag of the
        // item it works on) has run before the flow first opens it.
        view.gameObject.SetActive(true);
        EngineHost.Frame();
        view.gameObject.SetActive(false);
        return setup;
    }

    // Like OpenStep, for the first step of exactly this type (OpenStep stops at subclasses too:
    // Grease, Icing and DipAndReveal are revealing steps); a painting screen passed on the way is
    // given the time to open, as the player would see it, before the recipe goes on.
    private TStep Open<TStep>(string recipe) where TStep : RecipeStep
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(recipe);
        EngineHost.Frame();
        for (int i = 0; i < manager.Recipe.NbRecipeSteps && manager.GetCurrentRecipeStep().GetType() != typeof(TStep); i++)
        {
            if (FlowManager.Instance.CurrentView.GetType() != typeof(View))
            {
                EngineHost.Advance(2f);
            }
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        EngineHost.Advance(2f);
        return (TStep)manager.GetCurrentRecipeStep();
    }

    // ---------- prefabs ----------

    // The tool prefab: the tool on its root, its visual a touchable child.
    private static TTool Tool<TTool>(string name) where TTool : RevealingTool
    {
        GameObject root = InactiveObject(name);
        TTool tool = root.AddComponent<TTool>();
        GameObject visual = Child(root.transform, "Visual", Vector3.zero);
        visual.AddComponent<BoxCollider>().size = new Vector3(60f, 60f, 1f);
        visual.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(60f, 60f, 0f));
        tool.m_ToolVisual = visual.transform;
        EngineHost.AddResource("Prefabs/GameScene/" + name, root);
        return tool;
    }

    // The dip and reveal screen: the kebab in the middle, the yoghurt bowl bottom left, the tool
    // coming in on the right.
    private void DipAndRevealScreen()
    {
        DipAndRevealSceneSetup setup = BuildScreen<DipAndRevealSceneSetup>("DipAndRevealStepView");
        setup.m_BowlAnchor.position = new Vector3(-380f, -250f, 0f);
        setup.m_ToolOffscreenAnchor.position = new Vector3(700f, 0f, 0f);
        setup.m_ToolDipAnchor.position = new Vector3(380f, 150f, 0f);
        setup.m_ToolRevealAnchor.position = new Vector3(380f, 0f, 0f);
        KebabsPrefab();

        YoghurtBowlPrefab();
        DipAndRevealToolPrefab();
    }

    // The dip and reveal tool: its spread layer under its tip, its dipping controller on it.
    private static void DipAndRevealToolPrefab()
    {
        DipAndRevealTool tool = Tool<DipAndRevealTool>("DipAndRevealTool");
        tool.gameObject.AddComponent<RevealToolDippingController>();
        SetField(tool, "m_SpreadingPoint", Child(tool.transform, "SpreadingPoint", new Vector3(0f, -30f, 0f)).transform);
        Transform spread = Child(tool.transform, "Spread", new Vector3(0f, -30f, 0f)).transform;
        SetField(tool, "m_SpreadLayerAnchor", spread);
        SetField(tool, "m_SpreadLayer", spread.gameObject.AddComponent<MeshRenderer>());
        // One dip spreads over 40% of the kebab.
        SetField(tool, "m_DepletionSpeedAlpha", 2.5f);
    }

    private static void YoghurtBowlPrefab()
    {
        GameObject bowl = InactiveObject("YoghurtBowl");
        Bowl yoghurt = bowl.AddComponent<Bowl>();
        bowl.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(150f, 100f, 0f));
        yoghurt.m_AddIngredientAnchor = Child(bowl.transform, "AddIngredientAnchor", Vector3.zero).transform;
        bowl.GetComponent<BowlContentController>().m_BowlContents.Add(Child(bowl.transform, "Yoghurt", Vector3.zero).AddComponent<BowlContent>());
        EngineHost.AddResource("Prefabs/GameScene/Bowl/YoghurtBowl", bowl);
    }

    // Drags the tool into the bowl and lets it dip and come back.
    private static void Dip(RevealingTool tool)
    {
        Vector3 bowl = RecipeManager.Instance.GetRecipeItem("YoghurtBowl").transform.position;
        Drag(tool.m_ToolVisual.position, bowl, 6, false);
        EngineHost.Advance(3f);
    }

    // The cupcake comes to custom icing from the icing screen, which puts it on screen.
    private void IcingThenCustomIcingScreens()
    {
        PlainViewsExcept("IcingStepView", "CustomIcingStepView");
        AddScreen<IcingSceneSetup>("IcingStepView", tray: true);
        AddScreen<IcingSceneSetup>("CustomIcingStepView", tray: true);
    }

    // The cupcake prefab: the cupcake ("Cupcake", the part zoomed in on) with its icing canvas and,
    // over it, its sprinkles canvas.
    private static GameObject CupcakePrefab()
    {
        GameObject root = InactiveObject("Cupcake");
        Cupcake cupcake = root.AddComponent<Cupcake>();
        GameObject body = Child(root.transform, "Cupcake", Vector3.zero);
        GameObject sprites = Child(body.transform, "Sprites", Vector3.zero);
        IcingCanvas icing = Surface<IcingCanvas>("Icing", body.transform, Vector3.zero, Side);
        SprinklesCanvas sprinkles = Sprinkles<SprinklesCanvas>(body.transform, Vector3.zero);
        SetField(cupcake, "m_Icing", icing);
        SetField(cupcake, "m_Sprinkles", sprinkles);
        SetField(cupcake, "m_CupcakeSprites", sprites);
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Cupcake", root);
        return root;
    }

    // The kebabs prefab: two skewers, each with its yoghurt (icing) canvas and, over it, its
    // sprinkles canvas; the top skewer is above the origin, the bottom one below.
    private static GameObject KebabsPrefab()
    {
        GameObject root = InactiveObject("Kebabs");
        Kebabs kebabs = root.AddComponent<Kebabs>();
        foreach (KeyValuePair<string, float> skewer in new Dictionary<string, float> { { "TopSkewer", 80f }, { "BottomSkewer", -80f } })
        {
            Transform stick = Child(root.transform, skewer.Key, new Vector3(0f, skewer.Value, 0f)).transform;
            SetField(kebabs, "m_" + skewer.Key, stick);
            Surface<IcingCanvas>("Yoghurt", stick, stick.position, Side / 2f);
            SprinklesCanvas sprinkles = Sprinkles<SprinklesCanvas>(stick, stick.position);
            sprinkles.transform.localScale = new Vector3(Side, Side / 2f, 1f);
        }
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Kebabs", root);
        return root;
    }

    // The sprinkles of the tray: red and blue, each stamped with a small square brush.
    private static void SprinklesTray()
    {
        GameObject list = InactiveObject("Sprinkles");
        foreach (KeyValuePair<string, Color> colour in new Dictionary<string, Color> { { "SprinklesRed", Color.red }, { "SprinklesBlue", Color.blue } })
        {
            SprinklesDataItem item = Child(list.transform, colour.Key, Vector3.zero).AddComponent<SprinklesDataItem>();
            item.m_ItemId = colour.Key;
            item.m_BrushTexture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            item.m_BrushTexture.SetPixels(Enumerable.Repeat(colour.Value, 64).ToArray());
            item.m_BrushScale = 2f;
        }
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollData/Sprinkles", list);
    }

    // A painting surface under parent, measured by its evaluation when it is a revealing canvas.
    private static TCanvas Surface<TCanvas>(string name, Transform parent, Vector3 position, float height) where TCanvas : Canvas
    {
        GameObject surface = Child(parent, name);
        surface.transform.position = position;
        surface.transform.localScale = new Vector3(Side, height, 1f);
        TCanvas canvas = surface.AddComponent<TCanvas>();
        canvas.m_Renderer = surface.AddComponent<MeshRenderer>();
        canvas.m_CanvasSize = 64;
        RevealingCanvas revealing = canvas as RevealingCanvas;
        if (revealing != null)
        {
            CanvasEvaluation evaluation = surface.AddComponent<CanvasEvaluation>();
            evaluation.m_CheckpointsPerSide = 10;
            evaluation.m_HitRadius = 20f;
            revealing.m_Evaluation = evaluation;
        }
        return canvas;
    }

    // A sprinkles canvas, in front of the icing; it waits for its step and shows a hint there.
    private static TCanvas Sprinkles<TCanvas>(Transform parent, Vector3 position) where TCanvas : SprinklesCanvas
    {
        TCanvas sprinkles = Surface<TCanvas>("Sprinkles", parent, position + new Vector3(0f, 0f, -1f), Side);
        sprinkles.m_IsEnabled = false;
        GameObject hint = Child(sprinkles.transform, "Hint");
        hint.AddComponent<MeshRenderer>();
        SetField(sprinkles, "m_Hint", hint.AddComponent<RevealCanvasHint>());
        return sprinkles;
    }

    // The canvases of the recipe item with that id.
    private static T[] Canvases<T>(string itemId) where T : Canvas
    {
        return RecipeManager.Instance.GetRecipeItem(itemId).GetComponentsInChildren<T>(true);
    }

    // The icing colours of the tray: pink and blue, each with a darker outline.
    private static void IcingsTray()
    {
        GameObject list = InactiveObject("Icings");
        foreach (KeyValuePair<string, Color> colour in new Dictionary<string, Color> { { "Pink", new Color(1f, 0.5f, 0.7f) }, { "Blue", Color.blue } })
        {
            IcingScrollDataItem item = Child(list.transform, colour.Key, Vector3.zero).AddComponent<IcingScrollDataItem>();
            item.m_ItemId = colour.Key;
            item.m_InlineColor = colour.Value;
            item.m_OutlineColor = colour.Value * 0.5f;
        }
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollData/Icings", list);
    }

    // Where the tray shows that item.
    private Vector3 TrayItem(string itemId)
    {
        foreach (GameObject container in Tray.TrayDataController.m_ScrollItemController.ItemContainers)
        {
            if (container.GetComponent<ItemContainer>().ScrollDataItem.m_ItemId == itemId)
            {
                return container.transform.position;
            }
        }
        throw new InvalidOperationException("The tray shows no " + itemId);
    }

    // ---------- touches ----------

    // Rubs the canvas row by row from the bottom, over the given share of its rows, in one stroke
    // that starts at start (a tool held there) or else at the first row.
    private static void Rub(Canvas canvas, float share = 1f, Vector3? start = null)
    {
        Bounds area = canvas.m_Renderer.bounds;
        int rows = 8;
        List<Vector3> points = new List<Vector3>();
        for (int row = 0; row < rows * share; row++)
        {
            float y = area.min.y + (row + 0.5f) * area.size.y / rows;
            float left = area.min.x + 5f;
            float right = area.max.x - 5f;
            points.Add(new Vector3(row % 2 == 0 ? left : right, y, 0f));
            points.Add(new Vector3(row % 2 == 0 ? right : left, y, 0f));
        }
        Vector3 from = start ?? points[0];
        EngineHost.Touch(Screen(from), TouchPhase.Began);
        EngineHost.Frame();
        foreach (Vector3 point in points)
        {
            Move(from, point);
            from = point;
        }
        EngineHost.Touch(Screen(from), TouchPhase.Ended);
        EngineHost.Frame();
    }

    // The finger, down at from, moves to to in steps of about 40 points, one a frame.
    private static void Move(Vector3 from, Vector3 to)
    {
        int moves = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 40f));
        for (int i = 1; i <= moves; i++)
        {
            EngineHost.Touch(Screen(Vector3.Lerp(from, to, i / (float)moves)), TouchPhase.Moved);
            EngineHost.Frame();
        }
    }
}
