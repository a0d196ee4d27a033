/*
 * These tests drive the school yard, the eating screen, soup drinking and a payoff state through
 * simulated frames and touches, then check recorded states, actions, view keys and component
 * state. Builder helpers assemble the eating view, the two lunchbox prefabs and a finished
 * sandwich recipe before a test fires a flow action. Tests that enter the yard build
 * SchoolYardScene first, and BuildEating registers its view as "EATING" so GO_TO_EATING can open
 * it. Time moves only through EngineHost.Frame, RunFrames and Advance, so each assertion depends
 * on the total seconds advanced before it. Rub turns a swipe over the food into rows of touch
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The school yard (view key SCHOOL_YARD): the opening flow (intro, the children enter the school),
// lunch after a recipe (the lunchbox opens on the bench), the eating screen (EATING), soup drunk by
// holding, and the payoff states.
public class SchoolYardTests : GameTest
{
    /// <summary>
    /// The one lunchbox shape name used throughout: the name of both prefabs, the end of both
    /// resource paths and the gallery key. The yard test asserts that the carried lunchbox is named
    /// exactly this.
    /// </summary>
    private const string SHAPE = "Lunchbox1";

    // The eating screen: the food's photo on a quad that the eating canvas covers, its evaluation,
    // the recipe button, the payoff animation and the prop anchors of the four recipes (the whole
    // loop of LunchboxStepTests builds it too).
    internal sealed class Eating
    {
        /// <summary>
        /// Handles the tests assert on. Hint is the finger's looping Animation, not the EatingHint
        /// component, and Payoff is the raw Animation behind the wrapper, so tests can read
        /// isPlaying and IsPlaying directly.
        /// </summary>
        public EatingView View;
        public MeshRenderer Food;
        public EatingCanvas Canvas;
        public UIButton RecipeButton;
        public Animation Payoff;
        public Animation Hint;
        public Transform SandwichAnchor;
    }

    /// <summary>
    /// The root stays inactive while every private field is set through SetField, and it is
    /// activated only at the end. The view is then registered under "EATING" so that the
    /// GO_TO_EATING action resolves to it.
    /// </summary>
    internal static Eating BuildEating()
    {
        Eating e = new Eating();
        GameObject root = InactiveObject("EATING");
        e.View = root.AddComponent<EatingView>();

        e.Food = Child(root, "Food", Vector3.zero).AddComponent<MeshRenderer>();
        // Bounds 8 wide and 6 high around the centre, so with the object at the origin the food
        // covers x from -4 to 4 and y from -3 to 3. The Rub ranges in the tests (-4 to 0, 0 to 4,
        // -4 to 4) are chosen against these edges.
        e.Food.localBounds = new Bounds(Vector3.zero, new Vector3(8f, 6f, 1f));
        e.Canvas = e.Food.gameObject.AddComponent<EatingCanvas>();
        e.Canvas.m_Renderer = e.Food;
        // A brush a world unit wide.
        e.Canvas.m_CanvasSize = 256;
        CanvasEvaluation evaluation = e.Food.gameObject.AddComponent<CanvasEvaluation>();
        evaluation.m_Canvas = e.Canvas;
        evaluation.m_CheckpointsPerSide = 8;
        e.Canvas.m_Evaluation = evaluation;
        // The collider matches the food's bounds, so a touch anywhere on the food hits it. The
        // hint test checks that this collider is disabled once the food is eaten.
        e.Food.gameObject.AddComponent<BoxCollider>().size = new Vector3(8f, 6f, 1f);
        SetField(e.View, "m_FoodRenderer", e.Food);
        SetField(e.View, "m_EatingCanvas", e.Canvas);
        SetField(e.View, "m_CanvasEvaluation", evaluation);

        // At (5.5, 4) the button lies outside the food collider, which ends at x 4 and y 3, and at
        // z -1 it is in front. A Tap on the button therefore never touches the food.
        GameObject button = Child(root, "RecipeButton", new Vector3(5.5f, 4f, -1f));
        button.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        e.RecipeButton = button.AddComponent<UIButton>();
        SetField(e.View, "m_RecipeButton", e.RecipeButton);

        GameObject payoff = Child(root, "Payoff", Vector3.zero);
        e.Payoff = payoff.AddComponent<Animation>();
        // With playAutomatically off, the payoff waits for the view to start it. The 2 second clip
        // is why the eating test advances 2.1 s before it expects GO_TO_MAIN_MENU.
        e.Payoff.playAutomatically = false;
        e.Payoff.clip = AddClip(e.Payoff, "Payoff", 2f);
        // The view holds the wrapper, not the Animation, so the wrapper is pointed at the clip's
        // Animation first.
        SingleAnimationWrapper wrapper = payoff.AddComponent<SingleAnimationWrapper>();
        SetField(wrapper, "m_Animation", e.Payoff);
        SetField(e.View, "m_PayoffAnimation", wrapper);

        // The hint (a rubbing finger), wired to the canvas and its evaluation.
        GameObject hint = Child(root, "Hint", Vector3.zero);
        EatingHint eatingHint = hint.AddComponent<EatingHint>();
        e.Hint = Child(hint, "Finger", Vector3.zero).AddComponent<Animation>();
        AddClip(e.Hint, "Rub", 1f);
        // Looping keeps "Rub" playing for as long as the hint is shown. The hint test asserts
        // IsPlaying("Rub") both at open and when the hint returns.
        e.Hint.wrapMode = WrapMode.Loop;
        SetField(eatingHint, "m_Animation", e.Hint);
        SetField(eatingHint, "m_AnimationName", "Rub");
        SetField(eatingHint, "m_CanvasEvaluation", evaluation);
        SetField(eatingHint, "m_Canvas", e.Canvas);
        // The hint is registered as an observer of both the canvas and the evaluation, so it hears
        // touches on the food and the progress of eating. The hint test relies on both: it hides
        // at the first touch and stays hidden once the payoff starts.
        e.Canvas.RegisterObserver(eatingHint);
        evaluation.RegisterObserver(eatingHint);

        LunchBoxEatingObjectLoader loader = Child(root, "Props", Vector3.zero).AddComponent<LunchBoxEatingObjectLoader>();
        e.SandwichAnchor = Child(loader.gameObject, "Sandwich", Vector3.zero).transform;
        // These child anchors carry the category names that FinishSandwich passes to
        // AddToSaveItemList. The eating test expects the saved plate and picks as clones under the
        // children with the matching names.
        Child(e.SandwichAnchor.gameObject, "PlateSelection", new Vector3(0f, -1f, 0f));
        Child(e.SandwichAnchor.gameObject, "CocktailPicksSelection", new Vector3(0f, 1f, 0f));
        loader.m_SandwichAnchor = e.SandwichAnchor;
        loader.m_CupcakeAnchor = Child(loader.gameObject, "Cupcake", Vector3.zero).transform;
        loader.m_SoupAnchor = Child(loader.gameObject, "Soup", Vector3.zero).transform;
        loader.m_KebabAnchor = Child(loader.gameObject, "Kebabs", Vector3.zero).transform;
        SetField(e.View, "m_ObjectLoader", loader);

        root.SetActive(true);
        FlowManager.Instance.RegisterView("EATING", e.View);
        return e;
    }

    // The lunchbox the child made, in the gallery: the small one of the cafeteria and the full size
    // one that opens in the yard.
    private static void LunchboxInGallery()
    {
        // Both prefabs are named SHAPE but live in different resource folders. The cafeteria one
        // is the small lunchbox the child carries, whose name the yard test checks through
        // m_SmallSelneRen. The LunchboxCustomization one is the full size shape that opens.
        GameObject small = InactiveObject(SHAPE);
        SelneRen smallTextures = small.AddComponent<SelneRen>();
        smallTextures.m_ScalingParent = small.transform;
        SetField(smallTextures, "m_SurfaceTexture", Child(small, "Surface", Vector3.zero).AddComponent<MeshRenderer>());
        small.SetActive(true);
        EngineHost.AddResource("Prefabs/Cafeteria/" + SHAPE, small);

        GameObject full = InactiveObject(SHAPE);
        LunchboxShape shape = full.AddComponent<LunchboxShape>();
        Animation lid = Child(full, "Lid", Vector3.zero).AddComponent<Animation>();
        lid.playAutomatically = false;
        // Each lid clip lasts 0.5 s. The yard test sees "Open" playing and then expects
        // EATING_STATE 0.6 s later.
        AddClip(lid, "Open", 0.5f);
        AddClip(lid, "Close", 0.5f);
        SetField(shape, "m_LunchboxAnimation", lid);
        SetField(shape, "m_MaskScalingTransform", Child(full, "MaskScaling", Vector3.zero).transform);
        GameObject textures = Child(full, "SelneRen", Vector3.zero);
        SelneRen fullTextures = textures.AddComponent<SelneRen>();
        fullTextures.m_ScalingParent = full.transform;
        SetField(fullTextures, "m_SurfaceTexture", Child(textures, "Surface", Vector3.zero).AddComponent<MeshRenderer>());
        SetField(fullTextures, "m_GlitterTexture", Child(textures, "Glitter", Vector3.zero).AddComponent<MeshRenderer>());
        SetField(shape, "m_SelneRenTextures", fullTextures);
        full.SetActive(true);
        EngineHost.AddResource("Prefabs/LunchboxCustomization/LunchboxShapes/" + SHAPE, full);

        // Saves five small textures as the photos of the SHAPE lunchbox, giving the gallery a
        // single entry. The payoff test relies on this when it reads gallery.Slots.Single().
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery(SHAPE, new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2));
    }

    // A finished sandwich: its plate and picks kept for eating (as the steps that choose them keep
    // them), its photo saved for the eating screen, and the recipe left for the main menu.
    private static void FinishSandwich(Texture2D photo)
    {
        // The recipe is loaded and given a frame before any item is saved. The pick is added twice
        // on purpose, and the eating test expects two "PickStar(Clone)" children. After
        // ExitRecipe, one more frame lets the exit complete, and the yard test then expects
        // MAIN_MENU.
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(GameConstants.SANDWICH_RECIPE_NAME);
        EngineHost.Frame();
        manager.AddToSaveItemList("Plate2", "PlateSelection");
        manager.AddToSaveItemList("PickStar", "CocktailPicksSelection");
        manager.AddToSaveItemList("PickStar", "CocktailPicksSelection");
        manager.SaveItemsToDisk();
        // The photo is written where PhotoFile points. The tests check that this file survives
        // until the payoff ends or the recipe button is tapped, and then disappears.
        GenericFunctions.SaveTexture(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, GameConstants.SANDWICH_RECIPE_NAME, photo);
        manager.ExitRecipe();
        EngineHost.Frame();
    }

    /// <summary>
    /// Every pixel gets the same brown colour, and only alpha comes from the callback, indexed by x
    /// and y. For example, Photo(8, 8, (x, y) =&gt; x &lt; 4 ? 0f : 1f) makes columns 0 to 3 fully
    /// transparent. Apply uploads the pixels before the texture is saved.
    /// </summary>
    private static Texture2D Photo(int width, int height, Func<int, int, float> alpha)
    {
        Texture2D photo = new Texture2D(width, height);
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                photo.SetPixel(x, y, new Color(0.8f, 0.6f, 0.3f, alpha(x, y)));
            }
        }
        photo.Apply();
        return photo;
    }

    /// <summary>
    /// The sandwich photo's file: the name SaveTexture is given, plus ".png", inside the eating
    /// images folder.
    /// </summary>
    private static string PhotoFile
    {
        get { return Path.Combine(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, GameConstants.SANDWICH_RECIPE_NAME + ".png"); }
    }

    /// <summary>
    /// Passes the food name under FOOD_KEY. The two frames give the eating view time to open and
    /// load the photo and props before the tests inspect them.
    /// </summary>
    private static void OpenEating(string food)
    {
        FlowManager.Instance.TriggerAction("GO_TO_EATING", new Dictionary<string, object> { { GameConstants.FOOD_KEY, food } });
        EngineHost.RunFrames(2);
    }

    // Rubs the finger back and forth over the food, row by row, between these x.
    internal static void Rub(Renderer food, float fromX, float toX)
    {
        // Rows start 0.25 above the bottom and are 0.5 apart. On the 6 high food (y -3 to 3) that
        // gives 12 rows, at -2.75, -2.25 and so on up to 2.75. Each row is a Began touch at fromX,
        // then ten Moved touches at fromX + (toX - fromX) * i / 10, then Ended at toX, with one
        // frame after each, so each row takes 12 frames.
        Bounds bounds = food.bounds;
        for (float y = bounds.min.y + 0.25f; y < bounds.max.y; y += 0.5f)
        {
            EngineHost.Touch(Screen(new Vector3(fromX, y, 0f)), TouchPhase.Began);
            EngineHost.Frame();
            for (int i = 1; i <= 10; i++)
            {
                EngineHost.Touch(Screen(new Vector3(Mathf.Lerp(fromX, toX, i / 10f), y, 0f)), TouchPhase.Moved);
                EngineHost.Frame();
            }
            EngineHost.Touch(Screen(new Vector3(toX, y, 0f)), TouchPhase.Ended);
            EngineHost.Frame();
        }
    }

    // ---------- the opening flow ----------

    [Fact]
    public void TheIntroBringsTheBusAndTheClockThenTheBellSendsTheChildrenToTheMainMenu()
    {
        // y.States records every state entered, in order. On a first entry with no finished
        // recipe, the yard goes from ENTER_STATE to INTRO_STATE.
        SchoolYardScene y = SchoolYardScene.Build();
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { "ENTER_STATE", "INTRO_STATE" }, y.States);
        // At the start the camera is high, at y 800, and the sky is fully opaque.
        Assert.Equal(800f, Camera.main.transform.position.y, 3);
        Assert.Equal(1f, y.Sky.material.color.a, 3);
        Assert.False(y.JoeyRat.activeSelf);

        // The camera comes down from the sky as the sky fades, then the bus drives by.
        EngineHost.Advance(4.2f);
        Assert.Equal(0f, Camera.main.transform.position.y, 3);
        Assert.Equal(0f, y.Sky.material.color.a, 3);
        Assert.True(y.Bus.IsPlaying("bus"));
        Assert.Equal("INTRO_STATE", y.StateId);

        // Once the bus has passed, the clock strikes noon and the bell rings.
        EngineHost.Advance(1.5f);
        // 5.7 s in, the clock has turned away from zero. At 6.2 s the yard has reached
        // ENTERSCHOOL_STATE.
        Assert.NotEqual(0f, y.Clock.localEulerAngles.z);
        EngineHost.Advance(0.5f);
        Assert.Equal("ENTERSCHOOL_STATE", y.StateId);
        Assert.True(y.Bell.IsPlaying("ring"));

        // At the ring the children walk in and the camera zooms onto them; then the main menu opens.
        EngineHost.Advance(1.5f);
        // At 7.7 s the children are entering but the main menu has not been requested. At 9.7 s
        // the camera is zoomed to size 270 and the main menu is open.
        Assert.True(y.NorleRia.IsPlaying("HKenterSchool"));
        Assert.DoesNotContain("GO_TO_MAIN_MENU", Actions);
        EngineHost.Advance(2f);
        Assert.Equal(270f, Camera.main.orthographicSize, 3);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        // The main menu is requested with LAUNCH_ACTIVATED set to true.
        Assert.Equal(true, LastParameters["LAUNCH_ACTIVATED"]);
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewKey);
    }

    [Fact]
    public void AfterARecipeTheLunchboxIsCarriedToTheBenchAndOpenedForTheFoodToBeEaten()
    {
        // The order matters: the scene, then the gallery lunchbox, then a finished sandwich. Only
        // with a finished recipe does GO_TO_SCHOOL_YARD lead to LUNCHBOXOPENING_STATE instead of
        // the intro.
        SchoolYardScene y = SchoolYardScene.Build();
        LunchboxInGallery();
        FinishSandwich(Photo(4, 4, (x, z) => 1f));
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewKey);

        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { "ENTER_STATE", "LUNCHBOXOPENING_STATE" }, y.States);
        Assert.Equal(0f, y.Sky.material.color.a, 3);
        Assert.False(y.Bus.gameObject.activeSelf);
        Assert.True(y.JoeyRat.activeSelf);
        SelneRen small = y.Context.m_SmallSelneRen;
        LunchboxShape shape = y.Context.m_LunchBoxShape;
        Assert.Equal(SHAPE, small.name);
        // The small lunchbox starts at the child's hand, while the full size shape is still
        // hidden.
        Assert.Equal(y.Hand.position.x, small.transform.position.x, 3);
        Assert.False(shape.gameObject.activeSelf);

        // Sitting down, the child puts the lunchbox on the bench.
        EngineHost.Advance(1.3f);
        // By 1.3 s the small lunchbox sits at the bench's x and y.
        Assert.Equal(y.Bench.transform.position.x, small.transform.position.x, 3);
        Assert.Equal(y.Bench.transform.position.y, small.transform.position.y, 3);

        // Then the full size lunchbox comes forward over the overlay, and opens.
        EngineHost.Advance(2f);
        // At 3.3 s the full shape and the overlay are active. At 4.3 s the shape is at full scale
        // with "Open" playing, and the state has not changed yet.
        Assert.True(shape.gameObject.activeSelf);
        Assert.True(y.Overlay.activeSelf);
        EngineHost.Advance(1f);
        Assert.Equal(1f, shape.transform.localScale.x, 3);
        Assert.True(shape.LunchboxAnimation.IsPlaying("Open"));
        Assert.Equal("LUNCHBOXOPENING_STATE", y.StateId);

        // At 4.9 s the 0.5 s lid clip has ended. The yard has entered EATING_STATE and sent
        // GO_TO_EATING with the sandwich as the food.
        EngineHost.Advance(0.6f);
        Assert.Equal("EATING_STATE", y.States.Last());
        Assert.Equal("GO_TO_EATING", Actions.Last());
        Assert.Equal(GameConstants.SANDWICH_RECIPE_NAME, LastParameters[GameConstants.FOOD_KEY]);
    }

    // ---------- the eating screen ----------

    [Fact]
    public void RubbingTheFoodEatsItAndThePayoffGoesBackToTheMainMenu()
    {
        // The eating view is built without any yard, and OpenEating triggers GO_TO_EATING
        // directly.
        Eating e = BuildEating();
        FinishSandwich(Photo(4, 4, (x, y) => 1f));

        OpenEating(GameConstants.SANDWICH_RECIPE_NAME);
        // The photo reaches the food's material as "_SrcTex". A width of 4 shows it is the 4 by 4
        // photo saved by FinishSandwich.
        Texture photo = e.Food.material.GetTexture("_SrcTex");
        Assert.NotNull(photo);
        Assert.Equal(4, photo.width);
        Assert.Equal(new[] { "Plate2(Clone)" }, Names(e.SandwichAnchor.Find("PlateSelection")));
        Assert.Equal(new[] { "PickStar(Clone)", "PickStar(Clone)" }, Names(e.SandwichAnchor.Find("CocktailPicksSelection")));

        // Half the food is not a meal.
        Rub(e.Food, -4f, 0f);
        Assert.False(e.Payoff.isPlaying);
        Assert.Equal("GO_TO_EATING", Actions.Last());

        Rub(e.Food, 0f, 4f);
        // Only after both halves are rubbed does the payoff start. The photo file is still on disk
        // while the payoff plays.
        Assert.True(e.Payoff.isPlaying);
        Assert.True(File.Exists(PhotoFile));
        // The extra 0.1 s past the 2 s payoff clip lets the view request the main menu, by which
        // point the photo file has been deleted.
        EngineHost.Advance(2.1f);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        Assert.False(File.Exists(PhotoFile));
    }

    [Fact]
    public void OnlyTheFoodIsToBeEatenNotTheEmptyPartOfThePhoto()
    {
        Eating e = BuildEating();
        // The photo's left half is empty (transparent): the food is on the right.
        FinishSandwich(Photo(8, 8, (x, y) => x < 4 ? 0f : 1f));
        OpenEating(GameConstants.SANDWICH_RECIPE_NAME);

        // The rub starts at x 0.2, just right of where the transparent half lies on the quad, and
        // the meal still finishes. The empty pixels are not required to be rubbed.
        Rub(e.Food, 0.2f, 4f);
        Assert.True(e.Payoff.isPlaying);
    }

    [Fact]
    public void TheRecipeButtonLeavesTheFoodBackToTheYardWhoseIntroPlaysAgain()
    {
        SchoolYardScene y = SchoolYardScene.Build();
        Eating e = BuildEating();
        LunchboxInGallery();
        FinishSandwich(Photo(4, 4, (x, z) => 1f));
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        // After 5 s the yard has passed the 4.9 s lunchbox opening and the eating view is current.
        // States is cleared so that the later assertion sees only the states entered after the
        // tap.
        EngineHost.Advance(5f);
        Assert.Same(e.View, FlowManager.Instance.CurrentView);
        y.States.Clear();

        Tap(e.RecipeButton.transform.position);

        // The recipe button sends CLOSE, deletes the photo and deactivates the eating view before
        // the yard is shown again.
        Assert.Equal("CLOSE", Actions.Last());
        Assert.False(File.Exists(PhotoFile));
        Assert.False(e.View.gameObject.activeSelf);
        // Not coming from the main menu, the yard's entry plays the intro with the sky shown.
        Assert.Equal("SCHOOL_YARD", FlowManager.Instance.CurrentViewKey);
        Assert.Equal(new[] { "ENTER_STATE", "INTRO_STATE" }, y.States);
        Assert.Equal(1f, y.Sky.material.color.a, 3);
    }

    [Fact]
    public void TheYardOpenedAgainAfterLunchPlaysItsIntroAndSendsTheChildrenToTheMainMenuAgain()
    {
        SchoolYardScene y = SchoolYardScene.Build();
        Eating e = BuildEating();
        LunchboxInGallery();
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        // 10 s covers the whole 9.7 s intro, so the main menu has been requested.
        EngineHost.Advance(10f);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        // After a recipe the lunchbox opens in the yard (the bus is put away); the recipe button leaves the food.
        FinishSandwich(Photo(4, 4, (x, z) => 1f));
        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        EngineHost.Advance(5f);
        Assert.Same(e.View, FlowManager.Instance.CurrentView);
        Tap(e.RecipeButton.transform.position);

        // The yard is as the scene loads it: the bus drives by again, and the bell sends the children in again.
        Assert.Equal("INTRO_STATE", y.StateId);
        EngineHost.Advance(5f);
        Assert.True(y.Bus.gameObject.activeSelf);
        Assert.True(y.Bus.IsPlaying("bus"));
        EngineHost.Advance(5f);
        // States was never cleared in this test. The first visit added ENTER, INTRO and
        // ENTERSCHOOL (3 states), and the lunchbox visit added ENTER, LUNCHBOXOPENING and EATING
        // (3 more). Skipping those 6 leaves exactly the third visit's states.
        Assert.Equal(new[] { "ENTER_STATE", "INTRO_STATE", "ENTERSCHOOL_STATE" }, y.States.Skip(6));
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewKey);
    }

    [Fact]
    public void TheHintShowsUntilTheFoodIsTouchedComesBackThreeSecondsLaterAndStopsOnceEaten()
    {
        // The hint shows as soon as the eating screen opens, before any touch.
        Eating e = BuildEating();
        FinishSandwich(Photo(4, 4, (x, y) => 1f));
        OpenEating(GameConstants.SANDWICH_RECIPE_NAME);
        Assert.True(e.Hint.IsPlaying("Rub"));

        // A touch at the centre of the food hides the hint within one frame.
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Began);
        EngineHost.Frame();
        Assert.False(e.Hint.gameObject.activeSelf);
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Ended);
        // 2.8 s after the touch ends the hint is still hidden, and by 3.2 s it is playing again.
        // Its return therefore falls between those two times.
        EngineHost.Advance(2.8f);
        Assert.False(e.Hint.gameObject.activeSelf);
        EngineHost.Advance(0.4f);
        Assert.True(e.Hint.IsPlaying("Rub"));

        // A full rub from edge to edge finishes the meal. The hint stays hidden and the food's
        // collider is disabled, so later touches no longer reach the food.
        Rub(e.Food, -4f, 4f);
        Assert.True(e.Payoff.isPlaying);
        Assert.False(e.Hint.gameObject.activeSelf);
        Assert.False(e.Food.GetComponent<BoxCollider>().enabled);
    }

    // ---------- soup ----------

    [Fact]
    public void SoupIsDrunkWhileTheBowlIsHeldUntilItIsEmpty()
    {
        // The thermos is built inactive and activated only after the liquid, the toppings and the
        // bowl are wired. The two edge paths are mirror images across x = 0.
        GameObject thermos = InactiveObject("Thermos");
        LunchboxDrinkingItem soup = thermos.AddComponent<LunchboxDrinkingItem>();
        GameObject content = Child(thermos, "Liquid", Vector3.zero);
        DynamicLiquidMixture liquid = content.AddComponent<DynamicLiquidMixture>();
        liquid.m_RefPath = Child(content, "RefPath", Vector3.zero).AddComponent<EdgeCollider2D>();
        liquid.m_RefPath.points = new[] { new Vector2(-1.5f, 1f), new Vector2(-1f, -1f) };
        liquid.m_FacingPath = Child(content, "FacingPath", Vector3.zero).AddComponent<EdgeCollider2D>();
        liquid.m_FacingPath.points = new[] { new Vector2(1.5f, 1f), new Vector2(1f, -1f) };
        liquid.m_RotationComponent = content.transform;
        SetField(soup, "m_BowlMixture", liquid);
        GameObject toppings = Child(thermos, "Toppings", Vector3.zero);
        BudgeSprite crouton = Child(toppings, "Crouton", Vector3.zero).AddComponent<BudgeSprite>();
        SetField(soup, "m_ToppingsAnchor", toppings.transform);
        GameObject bowl = Child(thermos, "Bowl", Vector3.zero);
        bowl.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
        BakingTouchableObject touchable = bowl.AddComponent<BakingTouchableObject>();
        // The bowl is touchable but not draggable, so a touch on it counts as a hold in place.
        // Registering the soup as its observer is what passes the holds on to the soup.
        touchable.IsDraggable = false;
        thermos.SetActive(true);
        touchable.RegisterObserver(soup);
        int notices = 0;
        // Counts every notification the soup sends, so that the test can check that none come
        // after the bowl is done.
        soup.RegisterObserver(new Listener(() => notices++));
        // The bowl starts full and its toppings are shown before the first frame.
        liquid.SetMixtureRatio(1f);
        soup.SetToppings();
        EngineHost.Frame();

        // Until drinking is allowed, holding the bowl does nothing.
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Began);
        EngineHost.Advance(0.5f);
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Ended);
        EngineHost.Frame();
        // Before EnableDrinking, a 0.5 s hold leaves the bowl full.
        Assert.Equal(1f, liquid.CurrentMixtureRatio, 3);

        soup.EnableDrinking();
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Began);
        EngineHost.Advance(1f);
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Ended);
        EngineHost.Frame();
        float level = liquid.CurrentMixtureRatio;
        // After one second of holding, the level has fallen into 0.55 to 0.75 while the toppings
        // are still fully opaque. After the release, the level stays put for a further second and
        // the soup is not completed.
        Assert.InRange(level, 0.55f, 0.75f);
        Assert.Equal(1f, crouton.color.a, 3);
        EngineHost.Advance(1f);
        Assert.Equal(level, liquid.CurrentMixtureRatio, 3);
        Assert.False(soup.IsCompleted);

        // Held on, the toppings fade as the bowl empties, and the bowl is done.
        EngineHost.Touch(Screen(Vector3.zero), TouchPhase.Began);
        // This touch is never ended. By 2.5 s of total holding the crouton is partly faded, and by
        // 3.5 s the bowl is empty, the crouton's alpha is zero and the soup is completed.
        EngineHost.Advance(1.5f);
        Assert.InRange(crouton.color.a, 0.01f, 0.99f);
        EngineHost.Advance(1f);
        Assert.True(soup.IsCompleted);
        Assert.Equal(0f, liquid.CurrentMixtureRatio, 3);
        Assert.True(crouton.color.a <= 0f);
        // Holding on for another 0.5 s after completion adds no notifications.
        int total = notices;
        EngineHost.Advance(0.5f);
        Assert.Equal(total, notices);
    }

    // ---------- the payoff states ----------

    [Fact]
    public void ChoosingANewLunchboxInThePayoffTakesTheNewestAndMovesOn()
    {
        // The gallery holds a single saved lunchbox, so the controller makes one slot even though
        // it has two slot anchors. The static gallery index starts at 0 so that its change to -1
        // is visible.
        LunchboxInGallery();
        RecipeManager.m_GalleryItemIndex = 0;
        GameObject root = InactiveObject("Payoff");
        PayoffContext context = root.AddComponent<PayoffContext>();

        // The gallery of lunchboxes, one slot per saved lunchbox, behind a touch blocker.
        GameObject slot = new GameObject("Slot");
        GalleryDataSlotItem slotItem = slot.AddComponent<GalleryDataSlotItem>();
        SetField(slotItem, "m_ItemAnchor", Child(slot, "Anchor", Vector3.zero).transform);
        GameObject slotButton = Child(slot, "Button", Vector3.zero);
        slotButton.AddComponent<BoxCollider>();
        SetField(slotItem, "m_Button", slotButton.AddComponent<UIButton>());
        EngineHost.AddResource("Test/GallerySlot", slot);
        GameObject galleryObject = Child(root, "Gallery", Vector3.zero);
        LunchboxGalleryController gallery = galleryObject.AddComponent<LunchboxGalleryController>();
        SetField(gallery, "m_SlotItemPrefab", slot);
        SetField(gallery, "m_SlotAnchors", new[] { Child(galleryObject, "Slot1", new Vector3(-2f, 0f, 0f)).transform, Child(galleryObject, "Slot2", new Vector3(0f, 0f, 0f)).transform });
        GameObject blocker = Child(galleryObject, "TouchBlocker", Vector3.zero);
        SetField(gallery, "m_TouchBlocker", blocker);

        GameObject newButton = Child(root, "NewLunchbox", new Vector3(3f, -3f, 0f));
        newButton.AddComponent<BoxCollider>();
        PayoffWantLunchboxState want = PayoffStateOf<PayoffWantLunchboxState>(root, ePayoffStateId.WANTLUNCHBOX_STATE);
        SetField(want, "m_GalleryController", gallery);
        SetField(want, "m_NewLunchBoxButton", newButton.AddComponent<UIButton>());
        SetField(want, "m_NextStateId", ePayoffStateId.REQUIREMENTSSUCCESS_STATE.ToString());
        SetField(gallery, "m_LunchBoxChoosingState", want);
        PayoffState success = PayoffStateOf<PayoffState>(root, ePayoffStateId.REQUIREMENTSSUCCESS_STATE);
        PayoffStateOf<PayoffState>(root, ePayoffStateId.REQUIREMENTSFAIL_STATE);
        root.SetActive(true);
        EngineHost.Frame();
        UIButton lunchboxButton = gallery.Slots.Single().GetComponentInChildren<UIButton>();

        // While a lunchbox is being chosen, the touch blocker is off and the slot button is
        // enabled.
        context.SetCurrentState(ePayoffStateId.WANTLUNCHBOX_STATE.ToString());
        EngineHost.Frame();
        Assert.Same(want, context.CurrentState);
        Assert.False(blocker.activeSelf);
        Assert.True(lunchboxButton.m_IsEnabled);

        // Tapping the new lunchbox button clears the gallery index to -1 and moves to the state
        // named in m_NextStateId. That new state blocks the gallery: the blocker is on and the
        // slot button is disabled.
        Tap(newButton.transform.position);
        Assert.Equal(-1, RecipeManager.m_GalleryItemIndex);
        Assert.Same(success, context.CurrentState);
        Assert.True(blocker.activeSelf);
        Assert.False(lunchboxButton.m_IsEnabled);

        // A payoff state that names no successor ends the payoff when it is done.
        success.StartEndPhase();
        EngineHost.Frame();
        Assert.Null(context.CurrentState);
    }

    /// <summary>
    /// Delegates creation of the state object under the context to SceneWiring.StateObject, named
    /// by the id. It passes a setup callback that writes the id's text into m_PayoffStateId, so
    /// SetCurrentState can find the state by that string.
    /// </summary>
    internal static T PayoffStateOf<T>(GameObject context, ePayoffStateId id) where T : PayoffState
    {
        return SceneWiring.StateObject<T>(context, id.ToString(), state => state.m_PayoffStateId = id.ToString());
    }

    /// <summary>
    /// Adapts IObserver to a plain Action. The subject and args of each notification are ignored.
    /// </summary>
    private sealed class Listener : IObserver
    {
        private readonly Action m_OnNotify;

        public Listener(Action onNotify)
        {
            m_OnNotify = onNotify;
        }

        public void OnNotify(ISubject subject, object args)
        {
            m_OnNotify();
        }
    }

    /// <summary>
    /// Returns the direct children's names in sibling order, or an empty array when the anchor has
    /// no children.
    /// </summary>
    internal static string[] Names(Transform anchor)
    {
        List<string> names = new List<string>();
        for (int i = 0; i < anchor.childCount; i++)
        {
            names.Add(anchor.GetChild(i).name);
        }
        return names.ToArray();
    }
}
