/*
 * Builds each dessert, tray item and step screen as inactive objects registered under resource
 * paths, then opens one placing recipe step, taps and drags in world coordinates, and asserts
 * where items end up, what the step counts in AddedItems and which GO_TO action it sends last.
 * Every scene helper has to run before OpenStep, because the step only finds what was registered
 * by then. EngineHost.Advance is called after opening a step and after each gesture so that timed
 * moves and screen changes can finish before the assertions read positions. A few tests reach
 * non-public enums and fields by reflection to configure the assemble controllers.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The placing steps played through their screens: items put on anchors, dragged into zones,
// assembled, threaded on skewers and stuck on as decorations. The camera sees the game's world
// units (1024 x 768, the origin at the centre of the screen).
public class PlacingStepTests : StepTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with the camera already
    /// mapping screen points to world units.
    /// </summary>
    public PlacingStepTests()
    {
        CameraInScreenPoints();
    }

    // ---------- helpers ----------
    private static void Visual(GameObject go, float size)
    {
        // Gives the object flat bounds of the given size in x and y and zero depth in z, so it has
        // a visible extent without any real mesh.
        go.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(size, size, 0f));
    }

    /// <summary>
    /// Makes a child anchor at the given local position with a 100 x 100 touch box centred on it.
    /// For example, the plate anchor at local (0, -20) under a sandwich placed at (0, 120) takes
    /// taps and drops from x -50 to 50 and y 50 to 150.
    /// </summary>
    private static RecipeItemAnchor Anchor(GameObject parent, string type, Vector3 localPosition)
    {
        GameObject go = Child(parent, type, localPosition);
        go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        RecipeItemAnchor anchor = go.AddComponent<RecipeItemAnchor>();
        // AnchorsOf filters on AnchorType, so the tests rely on the type written here being the
        // one that anchor reports.
        SetField(anchor, "m_AnchorType", type);
        return anchor;
    }

    // The Next button a step screen holds (bottom right of the screen).
    private UIButton NextButton(string viewKey)
    {
        // The button sits at (450, -330), and tests press it by tapping that same position. Its
        // 100 x 100 box is what receives the tap.
        return AddNextButton(Views[viewKey], new Vector3(450f, -330f, -10f), new Vector3(100f, 100f, 1f));
    }

    private T SceneSetupOf<T>(string viewKey) where T : SceneSetup
    {
        // Every step view gets its setup on a child named SceneSetup at the view's origin, so the
        // setup's local anchor positions double as offsets from the view.
        GameObject go = Child(Views[viewKey].gameObject, "SceneSetup", Vector3.zero);
        return go.AddComponent<T>();
    }

    private static RecipeItemAnchor[] AnchorsOf(string type)
    {
        // Searches every live RecipeItemAnchor in the scene, the anchors of clones included. A
        // test that adds extra anchors, such as the Table one, will get them back from this as
        // well.
        return Object.FindObjectsOfType<RecipeItemAnchor>().Where(a => a.AnchorType == type).ToArray();
    }

    // A layer assembled by a vertical swipe down (or, for a pick, a drag down) from its separated
    // anchor to its assembled one.
    private static T Assembler<T>(GameObject holder, GameObject layer, string type, GameObject separated, GameObject assembled) where T : AssembleController
    {
        // The collider check is there because a holder that is also an anchor, like the cocktail
        // pick, already has its 100 x 100 box. Adding a second box would give it two touch areas.
        if (holder.GetComponent<BoxCollider>() == null)
        {
            holder.AddComponent<BoxCollider>().size = new Vector3(200f, 60f, 1f);
        }
        // The touchable is set to not draggable, so the layer moves only through the controller
        // between its two anchors and never by free dragging.
        SetField(holder.AddComponent<BakingTouchableObject>(), "m_IsDraggable", false);
        T controller = holder.AddComponent<T>();
        SetField(controller, "m_AssemblingType", type);
        SetField(controller, "m_TopLayer", layer);
        SetField(controller, "m_TopLayerSeparatedAnchor", separated);
        SetField(controller, "m_TopLayerAssembledAnchor", assembled);
        return controller;
    }

    // The sandwich dessert: plate, bottom bread, top slice, picks, spread and slicing pieces.
    private static GameObject SandwichPrefab()
    {
        GameObject root = InactiveObject("Sandwich");
        Visual(root, 300f);
        Anchor(root, "PlateAnchor", new Vector3(0f, -20f, 0f));
        Anchor(root, "BottomBreadAnchor", new Vector3(0f, 0f, -1f));
        GameObject top = Child(root, "TopBreadSlice", new Vector3(0f, 60f, -2f));
        BreadSlice topSlice = top.AddComponent<BreadSlice>();
        SetField(topSlice, "m_Masks", new BudgeSprite[0]);
        // The top slice starts on its separated anchor at local y 270, and a finished swipe brings
        // it to y 60. These are the two values the bread assembling tests check.
        Assembler<AssembleController>(top, top, "Bread", Child(root, "TopSeparated", new Vector3(0f, 270f, -2f)), Child(root, "TopAssembled", new Vector3(0f, 60f, -2f)));
        GameObject picks = Child(root, "CocktailPicks", Vector3.zero);
        SandwichCocktailPicks cocktailPicks = picks.AddComponent<SandwichCocktailPicks>();
        // The pick begins where its separated anchor is (y 200), and its assembled anchor (y 60)
        // is where the indent sprite sits.
        GameObject pick = Anchor(picks, "CocktailPickAnchor", new Vector3(0f, 200f, -3f)).gameObject;
        GameObject indent = Child(picks, "Indent", new Vector3(0f, 60f, -3f));
        indent.AddComponent<MeshRenderer>();
        CocktailPickAssembleController pickController = Assembler<CocktailPickAssembleController>(pick, pick, "CocktailPick",
            Child(picks, "PickSeparated", new Vector3(0f, 200f, -3f)), Child(picks, "PickAssembled", new Vector3(0f, 60f, -3f)));
        // eMoveType is a non-public enum nested in AssembleController, so it is found by
        // reflection. Enum.Parse throws if the type or the DRAG name is missing.
        SetField(pickController, "m_MoveType", Enum.Parse(typeof(AssembleController).GetNestedType("eMoveType", BindingFlags.NonPublic), "DRAG"));
        SetField(pickController, "m_IndentSprite", indent.AddComponent<LandanoSprite>());
        GameObject slicing = Child(root, "Slicing", Vector3.zero);
        GameObject sections = Child(slicing, "SliceSections", Vector3.zero);
        // Two slice sections are built with the same tips, 150 above and 150 below the section's
        // centre, and each one gets an overlay sprite.
        foreach (string section in new[] { "SliceSection01", "SliceSection02" })
        {
            GameObject s = Child(sections, section, Vector3.zero);
            SandwichSliceSection sliceSection = s.AddComponent<SandwichSliceSection>();
            SetField(sliceSection, "m_StartTip", Child(s, "StartTip", new Vector3(0f, 150f, 0f)).transform);
            SetField(sliceSection, "m_EndTip", Child(s, "EndTip", new Vector3(0f, -150f, 0f)).transform);
            Child(s, "Overlay", Vector3.zero).AddComponent<BudgeSprite>();
        }
        GameObject spread = Child(root, "Spread", Vector3.zero);
        Sandwich sandwich = root.AddComponent<Sandwich>();
        SetField(sandwich, "m_TopBreadSlice", topSlice);
        SetField(sandwich, "m_CocktailPicks", cocktailPicks);
        SetField(sandwich, "m_Slicing", slicing);
        SetField(sandwich, "m_Spread", spread);
        // Registered under the dessert path that the sandwich steps load, so a test calling this
        // after OpenStep would see no sandwich.
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Sandwich", root);
        return root;
    }

    // The filling the sandwich step drags onto the bread, and the drag screen's anchors: the
    // receiver's zone at (0, 100), the filling's start at (-300, -200).
    private DragToAnchorsSceneSetup SandwichFillingScene()
    {
        // The filling is registered as a recipe item with a 150 x 150 visual. The tests later
        // fetch it by this id through RecipeManager.
        GameObject filling = InactiveObject("SandwichFilling");
        Visual(filling, 150f);
        filling.AddComponent<RecipeItem>();
        EngineHost.AddResource("Prefabs/GameScene/RecipeItem/SandwichFilling", filling);

        DragToAnchorsSceneSetup setup = SceneSetupOf<DragToAnchorsSceneSetup>("DragToAnchorsStepView");
        GameObject to = Child(setup.gameObject, "ToAnchor", new Vector3(0f, 100f, 0f));
        // The drop zone is 200 x 200 around (0, 100), so it spans x -100 to 100 and y 0 to 200. A
        // drop at (0, 100) lands inside it and one at (300, -100) lands outside.
        to.AddComponent<BoxCollider2D>().size = new Vector2(200f, 200f);
        SetField(setup, "m_ToAnchor", to.transform);
        // There is a single start anchor, so there is a single filling start. The tests expect the
        // filling to appear at, and return to, (-300, -200).
        SetField(setup, "m_FromAnchors", new System.Collections.Generic.List<Transform> { Child(setup.gameObject, "FromAnchor", new Vector3(-300f, -200f, 0f)).transform });
        return setup;
    }

    // The kebabs dessert: two skewers (top at y 100, bottom at y -100 from the dessert), each with
    // its anchor and a lace from x -60 to x 60 on which one piece 120 wide fits; candy on the top
    // one.
    private static GameObject KebabsPrefab()
    {
        GameObject root = InactiveObject("Kebabs");
        Visual(root, 300f);
        GameObject skewers = Child(root, "Skewers", Vector3.zero);
        GameObject top = Child(skewers, "TopSkewer", new Vector3(0f, 100f, 0f));
        GameObject bottom = Child(skewers, "BottomSkewer", new Vector3(0f, -100f, 0f));
        Anchor(top, "SkewerTop", Vector3.zero);
        Anchor(bottom, "SkewerBottom", Vector3.zero);
        foreach (GameObject skewer in new[] { top, bottom })
        {
            // Each skewer gets its own lace, child Start and End markers 120 apart at local x -60
            // and 60. A piece 120 wide fills a lace, so a second piece has no room.
            GameObject lace = Child(skewer, "Lace", Vector3.zero);
            lace.AddComponent<ThreadingLace>();
            Child(lace, "Start", new Vector3(-60f, 0f, 0f));
            Child(lace, "End", new Vector3(60f, 0f, 0f));
        }
        // The candy starts on its separated anchor at local y 200 and is assembled at y 20. The
        // candy tests trace their drags between these two numbers.
        GameObject candy = Child(top, "Candy", new Vector3(0f, 200f, -5f));
        Assembler<AssembleController>(candy, candy, "Candy", Child(top, "CandySeparated", new Vector3(0f, 200f, -5f)), Child(top, "CandyAssembled", new Vector3(0f, 20f, -5f)));
        Kebabs kebabs = root.AddComponent<Kebabs>();
        SetField(kebabs, "m_TopSkewer", top.transform);
        SetField(kebabs, "m_BottomSkewer", bottom.transform);
        SetField(kebabs, "m_Skewers", skewers.transform);
        // Both threading controllers sit on the dessert root, and the threading tests read
        // ThreadingLaces from the ThreadController found there.
        root.AddComponent<ThreadController>();
        root.AddComponent<KebabThreadingController>();
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Kebabs", root);
        return root;
    }

    // The kebabs' cutting screen the flow passes through: its board, all anchors at its origin.
    private void CuttingScene()
    {
        IngredientCuttingSceneSetup cutting = SceneSetupOf<IngredientCuttingSceneSetup>("CutAndCutoutStepView");
        cutting.m_CuttingBoard = Child(cutting.gameObject, "CuttingBoard", Vector3.zero).AddComponent<RecipeItem>();
        // The chained assignment points all four anchors at the setup's own transform, so
        // everything on the cutting screen is placed at that screen's origin.
        cutting.m_CuttingBoardAnchor = cutting.m_BowlAnchor = cutting.m_ToolAnchor = cutting.m_IngredientAnchor = cutting.transform;
    }

    // ---------- AddToAnchors ----------
    // The plate screen: the sandwich (its plate anchor at (0, 100)) comes in at (0, 120).
    private UIButton PlateScene()
    {
        // The sandwich has to be registered before the step opens. Its plate anchor at local (0,
        // -20) then lands at world (0, 100) when the sandwich comes in at (0, 120).
        SandwichPrefab();
        AddToAnchorsSceneSetup setup = SceneSetupOf<AddToAnchorsSceneSetup>("AddToAnchorsStepView");
        setup.m_AnchorContainerAnchor = Child(setup.gameObject, "SandwichAnchor", new Vector3(0f, 120f, 0f)).transform;
        return NextButton("AddToAnchorsStepView");
    }

    [Fact]
    public void TappingAPlateFillsThePlateAnchorAndNextMovesOn()
    {
        // Next starts hidden and only appears once the plate anchor holds an item.
        UIButton next = PlateScene();
        AddToAnchorsRecipeStep step = OpenStep<AddToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();
        Assert.False(next.gameObject.activeSelf);

        // The clone named Plate2(Clone) shows the tray tap instantiated a new plate object on the
        // anchor. The anchor records both the item id and that object.
        Tap(TrayItem(tray, "Plate2"));

        RecipeItemAnchor anchor = AnchorsOf("PlateAnchor").Single();
        Assert.Equal("Plate2", anchor.ItemId);
        Assert.Equal("Plate2(Clone)", ((GameObject)anchor.Item).name);
        Assert.True(next.gameObject.activeSelf);
        // The step sends GO_TO_BREAD_ADD_TO_ANCHOR_RECIPE_STEP when Next is tapped, and the plate
        // tapped once is counted as 1.
        Tap(next.transform.position);
        Assert.Equal("GO_TO_BREAD_ADD_TO_ANCHOR_RECIPE_STEP", Actions.Last());
        Assert.Equal(1f, step.AddedItems["Plate2"]);
    }

    [Fact]
    public void TapsFillTheFreeAnchorsFirstThenReplaceTheirItemsInTurn()
    {
        UIButton next = PlateScene();
        // Adds a second PlateAnchor on a separate object at (300, 200). Because it is created
        // before the step opens, the step sees two plate anchors.
        Anchor(new GameObject("Table"), "PlateAnchor", new Vector3(300f, 200f, 0f));
        AddToAnchorsRecipeStep step = OpenStep<AddToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();

        // The first tap fills one anchor and leaves exactly one free. Next stays hidden while any
        // plate anchor is empty.
        Tap(TrayItem(tray, "Plate1"));
        Assert.Single(AnchorsOf("PlateAnchor"), a => a.IsAvailable);
        Assert.False(next.gameObject.activeSelf);
        Tap(TrayItem(tray, "Plate2"));
        Assert.True(next.gameObject.activeSelf);
        // With both anchors full, a repeated Plate2 replaces the Plate1 already placed, so both
        // anchors now hold Plate2.
        Tap(TrayItem(tray, "Plate2"));
        Assert.All(AnchorsOf("PlateAnchor"), a => Assert.Equal("Plate2", a.ItemId));
        // The next tap replaces the other anchor in turn. That leaves one of each id, and only two
        // plate objects are still parented to anchors, so each replaced object is gone.
        Tap(TrayItem(tray, "Plate1"));

        // Sorted so the check does not depend on the order FindObjectsOfType returns the anchors
        // in.
        Assert.Equal(new[] { "Plate1", "Plate2" }, AnchorsOf("PlateAnchor").Select(a => a.ItemId).OrderBy(id => id));
        Assert.Equal(2, Object.FindObjectsOfType<GameObject>().Count(go => go.name.StartsWith("Plate") && go.transform.parent != null && go.transform.parent.GetComponent<RecipeItemAnchor>() != null));
        // Replacing an item does not add to its count: each id stays at 1 after being placed
        // twice.
        Assert.Equal(1f, step.AddedItems["Plate1"]);
        Assert.Equal(1f, step.AddedItems["Plate2"]);
    }

    /// <summary>
    /// x 0 drops Plate2 at (0, 100), the anchor's centre. x 300 drops it well past the anchor's
    /// box, which reaches x 50.
    /// </summary>
    [Theory]
    [InlineData(0f, true)]
    [InlineData(300f, false)]
    public void ATrayItemDroppedOnAnAnchorFillsItAndElsewhereNothing(float x, bool placed)
    {
        UIButton next = PlateScene();
        OpenStep<AddToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(2f);

        Drag(TrayItem(Tray(), "Plate2"), new Vector3(x, 100f, 0f));

        // On a miss the anchor stays empty (ItemId null) and Next stays hidden.
        Assert.Equal(placed ? "Plate2" : null, AnchorsOf("PlateAnchor").Single().ItemId);
        Assert.Equal(placed, next.gameObject.activeSelf);
    }

    // ---------- BreadAddToAnchor ----------
    [Fact]
    public void TappingABreadPutsItUnderTheSandwichAndReskinsItsBottomSlice()
    {
        SandwichPrefab();
        GameObject bread = InactiveObject("WhiteBread");
        BreadSlice slice = bread.AddComponent<BreadSlice>();
        // The bread carries three masks, numbered 1 to 3 as GetBreadMask reads them.
        SetField(slice, "m_Masks", Enumerable.Range(1, 3).Select(i => Child(bread, "Mask" + i, Vector3.zero).AddComponent<BudgeSprite>()).ToArray());
        EngineHost.AddResource("Prefabs/GameScene/AnchorItems/Breads/WhiteBread", bread);
        AddToAnchorsSceneSetup setup = SceneSetupOf<AddToAnchorsSceneSetup>("BreadAddToAnchorStepView");
        setup.m_AnchorContainerAnchor = Child(setup.gameObject, "SandwichAnchor", new Vector3(0f, 120f, 0f)).transform;
        UIButton next = NextButton("BreadAddToAnchorStepView");
        SandwichFillingScene();

        OpenStep<BreadAddToAnchorRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "WhiteBread"));

        RecipeItemAnchor anchor = AnchorsOf("BottomBreadAnchor").Single();
        BreadSlice placed = ((GameObject)anchor.Item).GetComponent<BreadSlice>();
        // After the tap, mask 3 is off and mask 1 is on for the bread placed on the bottom anchor.
        // The test relies on this reskinning.
        Assert.False(placed.GetBreadMask(3).activeSelf);
        Assert.True(placed.GetBreadMask(1).activeSelf);
        Assert.True(next.gameObject.activeSelf);
        Tap(next.transform.position);
        Assert.Equal("GO_TO_DRAG_TO_ANCHORS_RECIPE_STEP", Actions.Last());
    }

    // ---------- DragToAnchors ----------
    [Fact]
    public void DraggingTheFillingIntoTheSandwichZoneMovesOn()
    {
        // Only the sandwich and the filling screen are needed. The step places the filling at the
        // single start anchor.
        SandwichPrefab();
        SandwichFillingScene();

        OpenStep<DragToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(1f);
        RecipeItem filling = RecipeManager.Instance.GetRecipeItem("SandwichFilling");
        // The filling appears at the start anchor (-300, -200) before any input.
        Assert.Equal(new Vector3(-300f, -200f, 0f), filling.transform.position);

        // The drop at (0, 100) is the centre of the 200 x 200 zone. One second of advance lets the
        // step move on.
        Drag(filling.transform.position, new Vector3(0f, 100f, 0f));
        EngineHost.Advance(1f);

        Assert.Equal("GO_TO_BREAD_ASSEMBLING_RECIPE_STEP", Actions.Last());
        // Once the filling is placed it loses its DraggableItem, so it can no longer be dragged
        // away.
        Assert.Null(filling.GetComponent<DraggableItem>());
    }

    [Fact]
    public void TheFillingDroppedOutsideTheZoneGoesBackAndTheStepWaits()
    {
        SandwichPrefab();
        SandwichFillingScene();
        OpenStep<DragToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(1f);
        RecipeItem filling = RecipeManager.Instance.GetRecipeItem("SandwichFilling");

        // The point (300, -100) is outside the zone's x range of -100 to 100.
        Drag(filling.transform.position, new Vector3(300f, -100f, 0f));
        EngineHost.Advance(1f);

        // The filling is back on its start anchor, still draggable, and the last action is still
        // this step's own.
        Assert.Equal(new Vector3(-300f, -200f, 0f), filling.transform.position);
        Assert.NotNull(filling.GetComponent<DraggableItem>());
        Assert.Equal("GO_TO_DRAG_TO_ANCHORS_RECIPE_STEP", Actions.Last());
    }

    // ---------- BreadAssembling ----------
    // The assembling screen, the sandwich at (0, -50), open: gives the sandwich's top slice.
    private Transform OpenBreadAssembling()
    {
        SandwichPrefab();
        SandwichFillingScene();
        AssembleSceneSetup setup = SceneSetupOf<AssembleSceneSetup>("BreadAssemblingStepView");
        // The dessert anchor at (0, -50) is where the sandwich sits on this screen. The slice's
        // local y values do not depend on it.
        setup.m_DessertAnchor = Child(setup.gameObject, "DessertAnchor", new Vector3(0f, -50f, 0f)).transform;
        OpenStep<BreadAssemblingRecipeStep>("Sandwich");
        // Three seconds are allowed for the screen to bring in the sandwich and its separated top
        // slice before the tests read the slice.
        EngineHost.Advance(3f);
        return ((Sandwich)RecipeManager.Instance.GetRecipeItem("Sandwich")).TopBreadSlice.transform;
    }

    [Fact]
    public void SwipingTheTopSliceDownAssemblesTheSandwichAndMovesOn()
    {
        Transform top = OpenBreadAssembling();
        Assert.True(top.gameObject.activeInHierarchy);
        // The slice starts separated at local y 270. xUnit's precision argument compares after
        // rounding to one decimal place.
        Assert.Equal(270f, top.localPosition.y, 1);

        // Dragging 200 down from 270 reaches the assembled anchor's 60, and the test expects the
        // slice to settle exactly there.
        Drag(top.position, top.position + new Vector3(0f, -200f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(60f, top.localPosition.y, 1);
        Assert.Equal("GO_TO_ADD_TO_ANCHORS_AND_ASSEMBLE_RECIPE_STEP", Actions.Last());
    }

    /// <summary>
    /// +200 swipes in the wrong direction, and -8 is a downward swipe too short to count. In both
    /// cases the slice stays at 270 and no new step is sent.
    /// </summary>
    [Theory]
    [InlineData(200f)]
    [InlineData(-8f)]
    public void ASwipeUpOrTooShortLeavesTheTopSliceApart(float dy)
    {
        Transform top = OpenBreadAssembling();

        Drag(top.position, top.position + new Vector3(0f, dy, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(270f, top.localPosition.y, 1);
        Assert.Equal("GO_TO_BREAD_ASSEMBLING_RECIPE_STEP", Actions.Last());
    }

    // ---------- AddToAnchorsAndAssemble ----------
    [Fact]
    public void APickTappedOntoItsAnchorIsSwipedIntoTheSandwichAndTheStepFinishes()
    {
        SandwichPrefab();
        SandwichFillingScene();
        AddToAnchorsSceneSetup setup = SceneSetupOf<AddToAnchorsSceneSetup>("AddToAnchorsAndAssembleStepView");
        // Placing the sandwich at (0, -50) is enough for this step. A slicing screen is also set
        // up, since finishing this step leads to GO_TO_SLICING_RECIPE_STEP.
        setup.m_AnchorContainerAnchor = Child(setup.gameObject, "SandwichAnchor", new Vector3(0f, -50f, 0f)).transform;
        SlicingSceneSetup slicing = SceneSetupOf<SlicingSceneSetup>("SlicingStepView");
        SetField(slicing, "m_DessertAnchor", slicing.transform);

        AddToAnchorsAndAssembleRecipeStep step = OpenStep<AddToAnchorsAndAssembleRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "CocktailPick2"));
        RecipeItemAnchor anchor = AnchorsOf("CocktailPickAnchor").Single();
        Assert.Equal("CocktailPick2", anchor.ItemId);
        // Tapping a tray pick both fills the pick anchor and records it as the step's selected
        // item, yet the step does not finish on the tap alone.
        Assert.Equal("CocktailPick2", step.SelectedItem);
        Assert.DoesNotContain("GO_TO_SLICING_RECIPE_STEP", Actions);

        // The pick anchor is itself the dragged layer. A drag of 150 down from local y 200 would
        // pass y 50, and the assertion expects it to end on the assembled 60.
        Drag(anchor.transform.position, anchor.transform.position + new Vector3(0f, -150f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(60f, anchor.transform.localPosition.y, 1);
        Assert.Equal("GO_TO_SLICING_RECIPE_STEP", Actions.Last());
    }

    // ---------- KebabAddToAnchors ----------
    [Fact]
    public void TappingASkewerPutsItOnBothSkewerAnchorsTheBottomOneFlipped()
    {
        // A flipped variant of Skewer2 is registered under the Flipped path and marked with a
        // FlippedMark child, so the test can tell which copy went to which anchor.
        KebabsPrefab();
        GameObject flipped = InactiveObject("Skewer2");
        Child(flipped, "FlippedMark", Vector3.zero);
        EngineHost.AddResource("Prefabs/GameScene/AnchorItems/Skewers/Flipped/Skewer2", flipped);
        AddToAnchorsSceneSetup setup = SceneSetupOf<AddToAnchorsSceneSetup>("KebabAddToAnchorsStepView");
        setup.m_AnchorContainerAnchor = Child(setup.gameObject, "KebabsAnchor", new Vector3(0f, 50f, 0f)).transform;
        UIButton next = NextButton("KebabAddToAnchorsStepView");
        CuttingScene();

        KebabAddToAnchorsRecipeStep step = OpenStep<KebabAddToAnchorsRecipeStep>("Kebabs");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "Skewer2"));

        RecipeItemAnchor[] anchors = Object.FindObjectsOfType<RecipeItemAnchor>();
        GameObject onTop = (GameObject)anchors.Single(a => a.AnchorType == "SkewerTop").Item;
        GameObject onBottom = (GameObject)anchors.Single(a => a.AnchorType == "SkewerBottom").Item;
        // The top anchor holds the plain skewer and the bottom anchor holds the flipped one, both
        // from a single tap.
        Assert.Null(onTop.transform.Find("FlippedMark"));
        Assert.NotNull(onBottom.transform.Find("FlippedMark"));
        Assert.Equal("Skewer2", step.SelectedItem);
        Assert.True(next.gameObject.activeSelf);
        Tap(next.transform.position);
        Assert.Equal("GO_TO_CUT_AND_CUTOUT_RECIPE_STEP", Actions.Last());
    }

    // ---------- Threading ----------
    // The threading screen: the kebabs at (0, 50) (top lace at y 150, bottom lace at y -50), its
    // tray of fruit pieces 120 wide (a kebab list).
    private UIButton ThreadingScene()
    {
        // The cutting screen is built as well, because the kebabs flow passes through it and the
        // tray test reads the cutting step.
        KebabsPrefab();
        CuttingScene();
        GameObject item = InactiveObject("FruitScrollDataItem");
        DraggableScrollDataItem dataItem = item.AddComponent<DraggableScrollDataItem>();
        GameObject piece = Child(item, "Piece", Vector3.zero);
        piece.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 1f);
        // Each piece is 120 wide both in its collider and in SmallerColliderSize, which matches
        // the 120 length of a lace.
        piece.AddComponent<KebabThreadableObject>().SmallerColliderSize = new Vector2(120f, 120f);
        dataItem.m_ToBeDisplayed = piece;
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollDataItem/FruitScrollDataItem", item);
        GameObject list = InactiveObject("KebabScrollData");
        list.AddComponent<KebabScrollData>();
        EngineHost.AddResource("Prefabs/GameScene/Tray/ScrollData/KebabScrollData", list);
        ThreadingSceneSetup setup = SceneSetupOf<ThreadingSceneSetup>("ThreadingStepView");
        // With the kebabs at (0, 50), the top skewer's lace is at world y 150 (50 + 100) and the
        // bottom one at y -50 (50 - 100). The drags aim at these values.
        SetField(setup, "m_SkewerAnchor", Child(setup.gameObject, "SkewerAnchor", new Vector3(0f, 50f, 0f)).transform);
        return NextButton("ThreadingStepView");
    }

    [Fact]
    public void FruitDraggedOntoBothSkewersFillsThemAndShowsNext()
    {
        UIButton next = ThreadingScene();
        ThreadingRecipeStep step = OpenStep<ThreadingRecipeStep>("Kebabs");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();

        // One threaded skewer is not enough: Next stays hidden until both laces hold a piece.
        Drag(TrayItem(tray, "Strawberry"), new Vector3(0f, 150f, 0f));
        Assert.False(next.gameObject.activeSelf);
        Drag(TrayItem(tray, "Banana"), new Vector3(0f, -50f, 0f));

        ThreadController thread = RecipeManager.Instance.GetRecipeItem("Kebabs").GetComponent<ThreadController>();
        // The laces come back top then bottom, each holding its single piece, and the strawberry
        // is counted as 1.
        Assert.Equal(new[] { "Strawberry", "Banana" }, thread.ThreadingLaces.Select(l => l.ThreadableObjects.Single().ItemId));
        Assert.Equal(1f, step.AddedItems["Strawberry"]);
        Assert.True(next.gameObject.activeSelf);
        Tap(next.transform.position);
        Assert.Equal("GO_TO_DIPPING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void AFullSkewerTakesNoMorePiecesAndAPieceDraggedOffLeavesIt()
    {
        UIButton next = ThreadingScene();
        ThreadingRecipeStep step = OpenStep<ThreadingRecipeStep>("Kebabs");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();
        ThreadingLace[] laces = RecipeManager.Instance.GetRecipeItem("Kebabs").GetComponent<ThreadController>().ThreadingLaces.ToArray();

        Drag(TrayItem(tray, "Strawberry"), new Vector3(0f, 150f, 0f));
        // A second piece dropped at (20, 150) lands on the already full top lace. The lace refuses
        // it, and the bottom lace stays empty too.
        Drag(TrayItem(tray, "Banana"), new Vector3(20f, 150f, 0f));
        Assert.Single(laces[0].ThreadableObjects);
        Assert.Empty(laces[1].ThreadableObjects);
        // Only one threadable piece has a threading controller, so the refused banana is not
        // attached anywhere.
        Assert.Single(Object.FindObjectsOfType<KebabThreadableObject>(), k => k.ThreadingController != null);
        Drag(TrayItem(tray, "Banana"), new Vector3(0f, -50f, 0f));
        Assert.True(next.gameObject.activeSelf);

        // Dragging the threaded strawberry off to (350, 250) unthreads it, which empties the top
        // lace and hides Next again.
        Drag(laces[0].ThreadableObjects[0].transform.position, new Vector3(350f, 250f, 0f));

        Assert.Empty(laces[0].ThreadableObjects);
        Assert.False(next.gameObject.activeSelf);
        // Removing the strawberry takes its count to 0 or deletes the key; the test accepts either
        // one.
        Assert.Equal(0f, step.AddedItems.ContainsKey("Strawberry") ? step.AddedItems["Strawberry"] : 0f);
        Assert.Equal(1f, step.AddedItems["Banana"]);
    }

    [Fact]
    public void TheThreadingTrayHoldsOnlyTheFruitsCutBefore()
    {
        ThreadingScene();
        // The recipe is loaded first so the cutting step exists to receive a cut banana before the
        // flow continues to threading.
        RecipeManager.Instance.LoadRecipe("Kebabs");
        ((IngredientCuttingRecipeStep)RecipeManager.Instance.Recipe.GetRecipeStep("Cutting")).AddIngredientsForStep("Banana", 1f, BakingEnums.eIngredientUnit.UNIT);

        ContinueTo<ThreadingRecipeStep>();

        // The threading tray is built from the cutting step's ingredients, so it lists only
        // Banana.
        Assert.Equal(new[] { "Banana" }, Object.FindObjectOfType<KebabScrollData>().m_ComponentList.Select(item => item.m_ItemId));
    }

    // ---------- Assembling ----------
    [Fact]
    public void SwipingTheCandyOntoTheFrozenKebabAssemblesItAndMovesOn()
    {
        ThreadingScene();
        // The dipping, sprinkles and freezing screens are plain views with no setup, so the flow
        // can pass through them.
        PlainViews("DippingStepView", "DipAndRevealStepView", "SprinklesStepView", "FreezeStepView");
        AssembleSceneSetup setup = SceneSetupOf<AssembleSceneSetup>("AssemblingStepView");
        setup.m_DessertAnchor = Child(setup.gameObject, "DessertAnchor", new Vector3(0f, -100f, 0f)).transform;

        OpenStep<AssemblingRecipeStep>("Kebabs");
        Kebabs kebabs = (Kebabs)RecipeManager.Instance.GetRecipeItem("Kebabs");
        Transform candy = kebabs.transform.Find("Skewers/TopSkewer/Candy");
        // The candy's collider is disabled while the kebab has not reached the stage that allows
        // assembling.
        Assert.False(candy.GetComponent<BoxCollider>().enabled);
        // The stage changes the bare dipping, sprinkles and freezing screens make as they open.
        for (int i = 0; i < 3; i++)
        {
            kebabs.UpdateState();
        }
        EngineHost.Advance(2f);
        // After the three state updates and the advance, the candy's collider is enabled, so it
        // can now be touched.
        Assert.True(candy.GetComponent<BoxCollider>().enabled);

        // A 200 down drag from local y 200 reaches the assembled 20. The last action then moves on
        // to the payoff step.
        Drag(candy.position, candy.position + new Vector3(0f, -200f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(20f, candy.localPosition.y, 1);
        Assert.Equal("GO_TO_REVEAL_PAYOFF_RECIPE_STEP", Actions.Last());
    }

    // The assembling screen of the kebabs, its candy set up as given, open and playable: gives the candy.
    private Transform OpenCandyAssembling(Action<GameObject> candySetup)
    {
        // Same flow as the candy assembling test above, except that candySetup edits the loaded
        // prefab's candy before the step opens. The test relies on those edits reaching the candy
        // it gets back.
        ThreadingScene();
        // Resources.Load returns the object registered by KebabsPrefab under this path, and Find
        // walks down the Skewers, TopSkewer and Candy children.
        candySetup(Resources.Load<GameObject>("Prefabs/GameScene/Dessert/Kebabs").transform.Find("Skewers/TopSkewer/Candy").gameObject);
        PlainViews("DippingStepView", "DipAndRevealStepView", "SprinklesStepView", "FreezeStepView");
        AssembleSceneSetup setup = SceneSetupOf<AssembleSceneSetup>("AssemblingStepView");
        setup.m_DessertAnchor = Child(setup.gameObject, "DessertAnchor", new Vector3(0f, -100f, 0f)).transform;
        OpenStep<AssemblingRecipeStep>("Kebabs");
        Kebabs kebabs = (Kebabs)RecipeManager.Instance.GetRecipeItem("Kebabs");
        for (int i = 0; i < 3; i++)
        {
            kebabs.UpdateState();
        }
        EngineHost.Advance(2f);
        return kebabs.transform.Find("Skewers/TopSkewer/Candy");
    }

    /// <summary>
    /// Parses a value of a non-public enum nested in AssembleController. Enum.Parse throws on an
    /// unknown type or name, so a misspelling fails the test at once.
    /// </summary>
    private static object NestedEnum(string type, string name)
    {
        return Enum.Parse(typeof(AssembleController).GetNestedType(type, BindingFlags.NonPublic), name);
    }

    // A candy moved by drag follows the finger only: let go short of the kebab, it stays there.
    [Fact]
    public void ACandyDraggedShortOfTheKebabStaysThereUntilDraggedOntoIt()
    {
        // Switching the candy to DRAG makes it follow the finger rather than finishing a swipe.
        Transform candy = OpenCandyAssembling(c => SetField(c.GetComponent<AssembleController>(), "m_MoveType", NestedEnum("eMoveType", "DRAG")));

        Drag(candy.position, candy.position + new Vector3(0f, -60f, 0f));
        EngineHost.Advance(2f);

        // The candy stopped at 140, which is 200 minus 60, and the step is still assembling.
        Assert.Equal(140f, candy.localPosition.y, 1);
        Assert.Equal("GO_TO_ASSEMBLING_RECIPE_STEP", Actions.Last());

        // From 140, a further 150 down would reach -10, past the assembled 20. The assertion
        // expects it to end on 20.
        Drag(candy.position, candy.position + new Vector3(0f, -150f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(20f, candy.localPosition.y, 1);
        Assert.Equal("GO_TO_REVEAL_PAYOFF_RECIPE_STEP", Actions.Last());
    }

    // A snapping candy set to go up, from below the kebab, is dragged up onto it.
    [Fact]
    public void ASnappingCandyDraggedUpOntoTheKebabAssemblesItAndMovesOn()
    {
        Transform candy = OpenCandyAssembling(c =>
        {
            GameObject skewer = c.transform.parent.gameObject;
            // DestroyImmediate removes the old controller and touchable at once, so Assembler then
            // adds a fresh touchable and a snapping controller to the same object.
            Object.DestroyImmediate(c.GetComponent<AssembleController>());
            Object.DestroyImmediate(c.GetComponent<BakingTouchableObject>());
            // The candy starts at local y -150, under the kebab, on a new separated anchor. It
            // reuses the existing assembled anchor at y 20.
            c.transform.localPosition = new Vector3(0f, -150f, -5f);
            SnapToAnchorAssembleController controller = Assembler<SnapToAnchorAssembleController>(c, c, "Candy",
                Child(skewer, "CandyBelow", new Vector3(0f, -150f, -5f)), skewer.transform.Find("CandyAssembled").gameObject);
            SetField(controller, "m_MoveType", NestedEnum("eMoveType", "DRAG"));
            // UP reverses the direction: this candy assembles when dragged upward.
            SetField(controller, "m_MoveDirection", NestedEnum("eMoveDirection", "UP"));
        });
        Assert.Equal(-150f, candy.localPosition.y, 1);

        // 200 up from -150 would reach 50, above the assembled 20. The candy snaps to 20 and the
        // step moves on.
        Drag(candy.position, candy.position + new Vector3(0f, 200f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(20f, candy.localPosition.y, 1);
        Assert.Equal("GO_TO_REVEAL_PAYOFF_RECIPE_STEP", Actions.Last());
    }

    // ---------- AddOneToManyAnchors ----------
    // The muffin plate at (-100, 100) with its two holes at x -160 and -40, and a set of two cups
    // (for each tray item) that comes in at (300, -100), the top cup nearest.
    private void MuffinScene()
    {
        // All views except the intro and this step's screen are plain, so only this screen has a
        // setup.
        PlainViewsExcept("IntroStepView", "AddOneToManyAnchorsStepView");
        GameObject plate = InactiveObject("MuffinPlate");
        Visual(plate, 250f);
        MuffinPlate muffinPlate = plate.AddComponent<MuffinPlate>();
        // The plate is given one bowl content. The finishing test expects every placed cup to end
        // up parented under that content.
        plate.GetComponent<BowlContentController>().m_BowlContents.Add(Child(plate, "Content", Vector3.zero).AddComponent<BowlContent>());
        foreach (float x in new[] { -60f, 60f })
        {
            // Holes are at local x -60 and 60, so with the plate at (-100, 100) they sit at world
            // x -160 and -40. Each hole is an 80 x 80 target.
            Child(plate, "Hole", new Vector3(x, 0f, 0f)).AddComponent<BoxCollider2D>().size = new Vector2(80f, 80f);
        }
        SetField(muffinPlate, "m_SideView", Child(plate, "SideView", Vector3.zero));
        SetField(muffinPlate, "m_TopView", Child(plate, "TopView", Vector3.zero));
        SetField(muffinPlate, "m_SideViewCupsFront", new System.Collections.Generic.List<BudgeSprite>());
        SetField(muffinPlate, "m_SideViewCupsBack", new System.Collections.Generic.List<BudgeSprite>());
        EngineHost.AddResource("Prefabs/GameScene/Bowl/MuffinPlate", plate);

        foreach (string id in new[] { "MuffinCup1", "MuffinCup2" })
        {
            GameObject cups = InactiveObject(id);
            Visual(cups, 100f);
            cups.AddComponent<RecipeItem>();
            cups.AddComponent<MuffinCupDraggableItemManager>();
            for (int i = 0; i < 2; i++)
            {
                // Each set stacks two cups, the second 10 higher and at z -1, one step nearer the
                // camera than the first.
                GameObject cup = Child(cups, "Cup" + i, new Vector3(0f, 10f * i, -i));
                cup.AddComponent<BoxCollider2D>().size = new Vector2(80f, 80f);
                cup.AddComponent<MuffinCupDraggableItem>();
            }
            EngineHost.AddResource("Prefabs/GameScene/AnchorItems/MuffinCups/" + id, cups);
        }

        AddOneToManyAnchorsSceneSetup setup = SceneSetupOf<AddOneToManyAnchorsSceneSetup>("AddOneToManyAnchorsStepView");
        // The plate comes in at (-100, 100) and the cups at (300, -100). The hole positions and
        // the off-target drop points are measured from these.
        setup.m_MuffPlateLocation = Child(setup.gameObject, "PlateAnchor", new Vector3(-100f, 100f, 0f)).transform;
        setup.m_MuffinCupsStartLocation = Child(setup.gameObject, "CupsAnchor", new Vector3(300f, -100f, 0f)).transform;
    }

    [Fact]
    public void MuffinCupsDraggedIntoEveryHoleOfThePlateFinishTheStep()
    {
        MuffinScene();
        AddOneToManyAnchorsRecipeStep step = OpenStep<AddOneToManyAnchorsRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "MuffinCup2"));
        EngineHost.Advance(2f);
        MuffinPlate plate = (MuffinPlate)RecipeManager.Instance.GetRecipeItem("MuffinPlate");
        Assert.Equal("MuffinCup2", plate.MuffinCupPrefix);
        // Sorting by z puts the nearer, top cup first.
        MuffinCupDraggableItem[] cups = Object.FindObjectsOfType<MuffinCupDraggableItem>().OrderBy(c => c.transform.position.z).ToArray();
        Assert.Equal(2, cups.Length);

        // The top cup goes into the left hole at x -160. With one hole still empty, the step must
        // not finish yet.
        Drag(cups[0].transform.position, new Vector3(-160f, 100f, 0f));
        EngineHost.Advance(2f);
        Assert.DoesNotContain("GO_TO_BOWL_TRANSFER_RECIPE_STEP", Actions);
        Drag(cups[1].transform.position, new Vector3(-40f, 100f, 0f));
        EngineHost.Advance(2f);

        // Both cups are reparented under the plate's current content, which is why they moved with
        // it when it left the screen.
        Assert.All(cups, c => Assert.Same(plate.BowlContentController.CurrentBowlContent.transform, c.transform.parent));
        // Each cup sits in its own hole (the plate has left the screen with them since).
        Assert.Equal(2, cups.Select(c => c.CupHole).Distinct().Count());
        // Each cup is centred on its own hole's x and the hole is disabled, so the same hole
        // cannot take a second cup.
        Assert.All(cups, c => Assert.Equal(c.CupHole.transform.position.x, c.transform.position.x, 1));
        Assert.All(cups, c => Assert.False(c.CupHole.enabled));
        Assert.Equal(1f, step.AddedItems["MuffinCup2"]);
        Assert.Equal("GO_TO_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void ACupDroppedOutsideTheHolesGoesBackToTheStack()
    {
        MuffinScene();
        OpenStep<AddOneToManyAnchorsRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "MuffinCup1"));
        EngineHost.Advance(2f);
        // Only the top cup is tried. Its start position is saved to check that it comes back.
        MuffinCupDraggableItem cup = Object.FindObjectsOfType<MuffinCupDraggableItem>().OrderBy(c => c.transform.position.z).First();
        Vector3 start = cup.transform.position;

        Drag(start, new Vector3(300f, 250f, 0f));
        EngineHost.Advance(1f);

        // The missed drop returns the cup to its start, with no hole assigned and still listed in
        // its manager's cups.
        Assert.Equal(start, cup.transform.position);
        Assert.Null(cup.CupHole);
        Assert.Contains(cup, cup.GetComponentInParent<MuffinCupDraggableItemManager>().Cups);
    }

    [Fact]
    public void TappingTheCupsAlreadyShownKeepsThem()
    {
        MuffinScene();
        OpenStep<AddOneToManyAnchorsRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "MuffinCup1"));
        EngineHost.Advance(2f);
        MuffinCupDraggableItemManager cups = Object.FindObjectOfType<MuffinCupDraggableItemManager>();

        // Tapping the same cup set a second time keeps the existing manager object rather than
        // making a new one.
        Tap(TrayItem(Tray(), "MuffinCup1"));
        EngineHost.Advance(2f);

        // The explicit != null test uses Unity's overloaded comparison, which also reports a
        // destroyed object as null.
        Assert.True(cups != null);
        Assert.Same(cups, Object.FindObjectOfType<MuffinCupDraggableItemManager>());
    }

    // ---------- Decorating ----------
    // The cupcake at (0, 50) and the stage of stickers over it; a tapped sticker goes to (0, 100).
    private UIButton DecoratingScene()
    {
        PlainViewsExcept("IntroStepView", "DecoratingStepView");
        GameObject root = InactiveObject("Cupcake");
        Visual(root, 200f);
        Cupcake cupcake = root.AddComponent<Cupcake>();
        foreach (string part in new[] { "Icing", "Sprinkles" })
        {
            GameObject canvasObject = Child(root, part, Vector3.zero);
            // Icing and Sprinkles each get their own canvas type, and each canvas is stored in the
            // cupcake field named m_ followed by the part name.
            Canvas canvas = part == "Icing" ? (Canvas)canvasObject.AddComponent<IcingCanvas>() : canvasObject.AddComponent<SprinklesCanvas>();
            canvas.m_CanvasSize = 8;
            canvas.m_Renderer = canvasObject.AddComponent<MeshRenderer>();
            SetField(cupcake, "m_" + part, canvas);
        }
        SetField(cupcake, "m_CupcakeSprites", Child(root, "Sprites", Vector3.zero));
        cupcake.DecorativeAnchor = Child(root, "DecorativeAnchor", Vector3.zero);
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Cupcake", root);

        DecoratingSceneSetup setup = SceneSetupOf<DecoratingSceneSetup>("DecoratingStepView");
        setup.m_DessertAnchor = Child(setup.gameObject, "DessertAnchor", new Vector3(0f, 50f, 0f)).transform;
        setup.m_ButtonAnchor = Child(setup.gameObject, "ButtonAnchor", new Vector3(400f, 0f, 0f)).transform;
        // A tapped sticker is placed near (0, 100). The test allows y 70 to 130 around it rather
        // than an exact value.
        setup.m_DefaultStickerPosition = Child(setup.gameObject, "StickerPosition", new Vector3(0f, 100f, 0f)).transform;
        setup.m_OnStageManager = Child(setup.gameObject, "Stage", new Vector3(0f, 50f, 0f)).AddComponent<DecoratingStickerOnStageManager>();
        return NextButton("DecoratingStepView");
    }

    [Fact]
    public void StickersTappedAndDroppedFromTheTrayDecorateTheCupcakeAndGoWithItOnNext()
    {
        UIButton next = DecoratingScene();
        DecoratingRecipeStep step = OpenStep<DecoratingRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();
        StickerOnStageManager stage = CurrentView<DecoratingStepView>().GetComponentInChildren<StickerOnStageManager>();
        Assert.False(next.gameObject.activeSelf);

        // A single tapped sticker is enough to show Next.
        Tap(TrayItem(tray, "Cherry"));
        Assert.True(next.gameObject.activeSelf);
        // The Star is dropped at (80, 20). It lands at x 54 instead of 80 because the drag grabbed
        // the tray item off its centre.
        Drag(TrayItem(tray, "Star"), new Vector3(80f, 20f, 0f));

        // Stage order puts the dropped Star before the tapped Cherry.
        Assert.Equal(new[] { "Star", "Cherry" }, stage.StickersOnStage.Select(st => st.GetComponent<DroppedItem>().ItemId));
        // The dropped one stays where the dragged tray item was let go (the finger holds it off centre).
        Assert.Equal(54f, stage.StickersOnStage[0].transform.position.x, 1);
        Assert.InRange(stage.StickersOnStage[1].transform.position.y, 70f, 130f);
        Assert.Equal(1f, step.AddedItems["Star"]);
        Tap(next.transform.position);
        Assert.Equal("GO_TO_ADD_TO_ANCHORS_RECIPE_STEP", Actions.Last());
        Transform anchor = RecipeManager.Instance.GetRecipeItem("Cupcake").DecorativeAnchor.transform;
        // On Next, both stickers end up under the cupcake's decorative anchor, so they travel with
        // the dessert to the next step.
        Assert.Equal(2, anchor.GetComponentsInChildren<DroppedItem>().Length);
    }

    [Fact]
    public void ComingBackToDecoratingOffersNextAtOnceAndCountsEachStickerOnce()
    {
        UIButton next = DecoratingScene();
        DecoratingRecipeStep step = OpenStep<DecoratingRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), "Cherry"));
        Tap(next.transform.position);
        EngineHost.Advance(2f);

        // Going back reopens decorating with its sticker still on stage, and Next is shown at
        // once.
        RecipeManager.Instance.GoToPreviousStep();
        EngineHost.Advance(2f);
        StickerOnStageManager stage = CurrentView<DecoratingStepView>().GetComponentInChildren<StickerOnStageManager>();
        Assert.True(next.gameObject.activeSelf);
        Assert.Single(stage.StickersOnStage);
        Tap(TrayItem(Tray(), "Cherry"));
        // Tapping Cherry again and then removing a sticker still leaves Cherry counted as 1.
        stage.RemoveSticker(stage.StickersOnStage[0]);

        Assert.Equal(1f, step.AddedItems["Cherry"]);
    }

    // ---------- LunchBoxDragToAnchors ----------
    // The lunchbox (shape Lunchbox1, latch below it) and a snack: the screen's zone at (200, 0),
    // the snack's start at (-300, -200), the full-size lunchbox at the origin.
    private LunchboxManager LunchboxScene()
    {
        // Only the intro and this step's screen are real views, and the lunchbox manager carries
        // its shape, drawing, background and sticker layers.
        PlainViewsExcept("IntroStepView", "LunchBoxDragToAnchorsStepView");
        GameObject root = InactiveObject("LunchBoxManager");
        LunchboxManager manager = root.AddComponent<LunchboxManager>();
        SetField(manager, "m_ShapeLayer", Child(root, "ShapeLayer", Vector3.zero).AddComponent<ShapeLayer>());
        DrawingLayer drawing = Child(root, "DrawingLayer", Vector3.zero).AddComponent<DrawingLayer>();
        foreach (string canvasField in new[] { "m_Canvas", "m_GlitterMaskCanvas" })
        {
            GameObject canvasObject = Child(drawing.gameObject, canvasField, Vector3.zero);
            LunchboxCanvas canvas = canvasObject.AddComponent<LunchboxCanvas>();
            canvas.m_Renderer = canvasObject.AddComponent<MeshRenderer>();
            canvas.m_CanvasSize = 8;
            SetField(drawing, canvasField, canvas);
        }
        SetField(manager, "m_DrawingLayer", drawing);
        BackgroundLayer background = Child(root, "BackgroundLayer", Vector3.zero).AddComponent<BackgroundLayer>();
        SetField(background, "m_BackgroundMeshRenderer", Child(background.gameObject, "Pattern", Vector3.zero).AddComponent<MeshRenderer>());
        SetField(manager, "m_BackgroundLayer", background);
        StickerLayer stickers = Child(root, "StickerLayer", Vector3.zero).AddComponent<StickerLayer>();
        SetField(stickers, "m_WorldSpaceMaskAnchor", stickers.transform);
        SetField(manager, "m_StickerLayer", stickers);
        EngineHost.AddResource("Prefabs/GameScene/RecipeItem/LunchBoxManager", root);

        GameObject shapeRoot = InactiveObject("Lunchbox1");
        LunchboxShape shape = shapeRoot.AddComponent<LunchboxShape>();
        Animation lid = Child(shapeRoot, "Lid", Vector3.zero).AddComponent<Animation>();
        // The lid has Open and Close clips, each 0.5 long, so an advance of one second covers
        // either one.
        AddClip(lid, "Open", 0.5f);
        AddClip(lid, "Close", 0.5f);
        SetField(shape, "m_LunchboxAnimation", lid);
        // The latch sits 250 below the shape with an 80 x 60 box. The test taps its world position
        // to close the lid.
        GameObject latch = Child(shapeRoot, "Latch", new Vector3(0f, -250f, -5f));
        latch.AddComponent<BoxCollider>().size = new Vector3(80f, 60f, 1f);
        SetField(shape, "m_LatchButton", latch.AddComponent<UIButton>());
        LunchboxLineHintArrow hint = Child(shapeRoot, "LatchHint", Vector3.zero).AddComponent<LunchboxLineHintArrow>();
        SetField(hint, "m_Arrow", Child(hint.gameObject, "Arrow", Vector3.zero).transform);
        SetField(hint, "m_ArrowTail", Child(hint.gameObject, "Tail", Vector3.zero).transform);
        SetField(hint, "m_EndPosition", Child(hint.gameObject, "End", new Vector3(0f, -60f, 0f)).transform);
        SetField(shape, "m_LatchHint", hint);
        SetField(shape, "m_MaskScalingTransform", shapeRoot.transform);
        EngineHost.AddResource("Prefabs/LunchboxCustomization/LunchboxShapes/Lunchbox1", shapeRoot);

        GameObject snack = InactiveObject("LunchBoxSnack");
        Visual(snack, 100f);
        snack.AddComponent<RecipeItem>();
        EngineHost.AddResource("Prefabs/GameScene/RecipeItem/LunchBoxSnack", snack);

        GameObject view = Views["LunchBoxDragToAnchorsStepView"].gameObject;
        DragToAnchorsSceneSetup setup = SceneSetupOf<DragToAnchorsSceneSetup>("LunchBoxDragToAnchorsStepView");
        GameObject to = Child(setup.gameObject, "ToAnchor", new Vector3(200f, 0f, 0f));
        // Scaled by 0.5, the 400 x 300 collider covers 200 x 150 around (200, 0), which is x 100
        // to 300 and y -75 to 75.
        to.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        to.AddComponent<BoxCollider2D>().size = new Vector2(400f, 300f);
        SetField(setup, "m_ToAnchor", to.transform);
        SetField(setup, "m_FromAnchors", new System.Collections.Generic.List<Transform> { Child(setup.gameObject, "FromAnchor", new Vector3(-300f, -200f, 0f)).transform });
        SetField(Views["LunchBoxDragToAnchorsStepView"], "m_FullSizedLunchBox", Child(view, "FullSize", Vector3.zero).transform);
        SetField(Views["LunchBoxDragToAnchorsStepView"], "m_CurveHint", Child(view, "CurveHint", Vector3.zero).AddComponent<CurveHint>());

        // The lunchbox the shape screen left: its shape picked as that screen's tray does.
        RecipeManager.Instance.LoadRecipe("Sandwich");
        LunchboxManager lunchbox = (LunchboxManager)RecipeManager.Instance.GetRecipeItem("LunchBoxManager");
        // The shape is switched on the loaded recipe's lunchbox before the step opens, so the step
        // starts with Lunchbox1 and its latch.
        lunchbox.ShapeLayer.SwitchLunchboxShape("Lunchbox1");
        return lunchbox;
    }

    [Fact]
    public void TheSnackDraggedIntoTheLunchboxGrowsItAndTheLatchClosesItAndMovesOn()
    {
        LunchboxManager lunchbox = LunchboxScene();
        OpenStep<LunchBoxDragToAnchorsRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        RecipeItem snack = RecipeManager.Instance.GetRecipeItem("LunchBoxSnack");
        // The lunchbox starts at half scale, the same 0.5 as the zone.
        Assert.Equal(new Vector3(0.5f, 0.5f, 1f), lunchbox.transform.localScale);

        // The drop at (200, 20) falls inside the scaled zone.
        Drag(snack.transform.position, new Vector3(200f, 20f, 0f));
        EngineHost.Advance(2f);

        Assert.Equal(Vector3.one, lunchbox.transform.localScale);
        // After the drop the lunchbox is full size at (0, 50), and the snack is reparented to the
        // RecipeManager.
        Assert.Equal(new Vector3(0f, 50f, 0f), lunchbox.transform.position);
        Assert.Same(RecipeManager.Instance.transform, snack.transform.parent);
        Assert.Equal("GO_TO_LUNCH_BOX_DRAG_TO_ANCHORS_RECIPE_STEP", Actions.Last());
        // The last action is still this step until the latch is tapped. The lid then closes and
        // the step moves on to food transfer.
        Tap(lunchbox.ShapeLayer.LunchboxShape.transform.Find("Latch").position);
        EngineHost.Advance(1f);
        Assert.Equal("GO_TO_LUNCH_BOX_FOOD_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    /// <summary>
    /// Both caps are constants on DecoratingStepView, one for low-end devices and one for the rest.
    /// </summary>
    [Theory]
    [InlineData(true, DecoratingStepView.MAX_DECORATIVE_ITEM_LOW_END)]
    [InlineData(false, DecoratingStepView.MAX_DECORATIVE_ITEM)]
    public void TheStickerCapFollowsTheLowEndFlag(bool lowEnd, int cap)
    {
        // The low-end flag is set before the scene is built, so the stage takes its cap from the
        // flag as it starts.
        HardwareManager.Instance.SetLowEndDeviceForTest(lowEnd);
        DecoratingScene();
        OpenStep<DecoratingRecipeStep>("Cupcake");
        EngineHost.Advance(2f);
        BakingTrayController tray = Tray();
        StickerOnStageManager stage = CurrentView<DecoratingStepView>().GetComponentInChildren<StickerOnStageManager>();

        // The loop taps cap + 1 times, one tap more than the cap allows. The stage must turn the
        // last one away and hold exactly cap stickers.
        for (int i = 0; i <= cap; i++)
        {
            Tap(TrayItem(tray, "Star"));
        }

        Assert.Equal(cap, stage.m_MaxNbSticker);
        Assert.Equal(cap, stage.StickersOnStage.Count);
    }
}
