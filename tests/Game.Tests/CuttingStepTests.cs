/*
 * Plays the cutting recipe steps through their screens by building every prefab they load as a
 * bare GameObject, registering it with EngineHost under its resource path, and parking it under an
 * inactive holder. Each test builds its prefabs and scene first, then replaces every other step's
 * view with a minimal one, and only then opens the step under test, so the step finds everything
 * when it loads. Input is simulated with taps and drags in world units, and EngineHost.Advance
 * moves time on so that movements and hand-offs can finish. Checks read the bowl contents, the
 * current step, the STEP parameter last passed to a view, and the items saved for a step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The cutting steps played through their screens: a tray tap brings an ingredient to the board, the
// knife is dragged along each section of its slicing sequence, and the step moves on by itself or
// through Next. Sizes are in world units of the test camera (13 x 10 on screen); the lists of the
// tray are laid out in pixels as in the game, under a tray scaled down to match.
public class CuttingStepTests : StepTest
{
    // Prefabs sit under an inactive holder: Resources.Load gives them, but they do not run.
    private readonly GameObject m_Prefabs;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own holder and its own set
    /// of prefabs.
    /// </summary>
    public CuttingStepTests()
    {
        m_Prefabs = new GameObject("Prefabs");
        m_Prefabs.SetActive(false);
    }

    // --- the jobs ---------------------------------------------------------------------------

    [Fact]
    public void IngredientCuttingCutsEachPickedVegetableIntoTheSoupPotAndEndsAtTheMaximum()
    {
        // Builds the generic cutting scene, the knife, the soup pot, the tray and five two-cut
        // ingredients, opens the Soup step, and waits a second for the screen to arrive.
        IngredientCuttingRecipeStep step = OpenCuttingStep<IngredientCuttingRecipeStep>("Soup", "IngredientCuttingStepView");
        Bowl pot = (Bowl)RecipeManager.Instance.BowlsInRecipe["SoupPot"];

        PickAndCut("Carrot");
        Assert.True(pot.ContainsIngredient("Carrot"));
        // One vegetable is not enough to end this step, so it is still the current step after the
        // carrot.
        Assert.Same(step, RecipeManager.Instance.GetCurrentRecipeStep());

        PickAndCut("Potato");

        Assert.True(pot.ContainsIngredient("Potato"));
        // The keys come back in the order the vegetables were picked, carrot first.
        Assert.Equal(new[] { "Carrot", "Potato" }, step.AddedIngredients.Keys);
        // The step has moved on by itself: the view that was loaded last received the step that
        // follows this one in the recipe.
        Assert.Same(NextStepAfter(step), LastParameters["STEP"]);
        RecipeManager.Instance.SaveItemsToDisk();
        // This step keeps nothing on disk for its nickname, so the saved list is empty even though
        // both vegetables went into the pot.
        Assert.Empty(RecipeManager.Instance.GetItemsFromStep("SOUP", step.StepNickName));
    }

    [Fact]
    public void DynamicIngredientCuttingKeepsTheCutVegetablesForEating()
    {
        DynamicIngredientCuttingRecipeStep step = OpenCuttingStep<DynamicIngredientCuttingRecipeStep>("Soup", "DynamicIngredientCuttingStepView");

        PickAndCut("Tomato");
        PickAndCut("Carrot");

        Assert.Same(NextStepAfter(step), LastParameters["STEP"]);
        Assert.True(((Bowl)RecipeManager.Instance.BowlsInRecipe["SoupPot"]).ContainsIngredient("Tomato"));
        RecipeManager.Instance.SaveItemsToDisk();
        // The pieces are saved under the VegetableCutting key; sorting makes the check ignore the
        // order in which they were saved.
        Assert.Equal(new[] { "Carrot", "Tomato" }, RecipeManager.Instance.GetItemsFromStep("SOUP", "VegetableCutting").OrderBy(i => i));
    }

    [Fact]
    public void CutAndCutoutCutsEachFruitThenStampsItWithTheCutoutTool()
    {
        // The cutout scene has to exist before OpenCuttingStep runs: that method builds the
        // generic scene only when the view has no SceneSetup yet.
        CutoutScene();
        CutAndCutoutRecipeStep step = OpenCuttingStep<CutAndCutoutRecipeStep>("Kebabs", "CutAndCutoutStepView");

        PickAndCut("Strawberry");
        CuttableFruit strawberry = Object.FindObjectOfType<CuttableFruit>();
        CutAndCutoutTool tool = Object.FindObjectOfType<CutAndCutoutTool>();
        Vector3 home = tool.transform.position;
        // The tool is dragged only 30% of the way to the cutout anchor, too short to stamp, so
        // after a second it is back home and the fruit still shows its whole sprite.
        Drag(home, Vector3.Lerp(home, strawberry.CutoutAnchor.transform.position, 0.3f));
        EngineHost.Advance(1f);
        Assert.Equal(home, tool.transform.position);
        Assert.Equal("StrawberryWhole", strawberry.GetComponent<LandanoSprite>().SpriteName);
        // Stamp overshoots the anchor by 20%, and that switches the fruit to its cut sprite.
        Stamp(strawberry);
        Assert.Equal("StrawberryCut", strawberry.GetComponent<LandanoSprite>().SpriteName);
        // One stamped fruit does not end the step.
        Assert.Same(step, RecipeManager.Instance.GetCurrentRecipeStep());

        PickAndCut("Banana");
        Stamp(Object.FindObjectOfType<CuttableFruit>());

        Assert.Same(NextStepAfter(step), LastParameters["STEP"]);
        RecipeManager.Instance.SaveItemsToDisk();
        Assert.Equal(new[] { "Banana", "Strawberry" }, RecipeManager.Instance.GetItemsFromStep("KEBABS", "Cutting").OrderBy(i => i));
    }

    [Fact]
    public void SlicingDrawsTheKnifeThroughBothCutsOfTheSandwich()
    {
        SandwichPrefab();
        KnifePrefab("RegularKnife");
        // The dessert anchor is placed at (0, -0.5), the same point the sandwich prefab sits at,
        // so the sandwich lands where it already is.
        SlicingSceneSetup setup = Child(Views["SlicingStepView"].gameObject, "SceneSetup", Vector3.zero).AddComponent<SlicingSceneSetup>();
        SetField(setup, "m_DessertAnchor", Child(setup.gameObject, "DessertAnchor", new Vector3(0f, -0.5f, 0f)).transform);
        PassOverEarlierSteps("SlicingStepView");
        SlicingRecipeStep step = OpenStep<SlicingRecipeStep>("Sandwich");
        // Two seconds let the sandwich and the knife come in before the cuts start.
        EngineHost.Advance(2f);
        SlicingSequence sequence = Object.FindObjectOfType<SandwichSlicingSequence>();

        // The sandwich sequence walks the downward cut first and then the one across; CutThrough
        // drags along each in turn.
        CutThrough(sequence);

        Assert.True(sequence.IsSequenceDone);
        Assert.Same(NextStepAfter(step), LastParameters["STEP"]);
    }

    [Fact]
    public void SandwichSplitTakesTheSandwichOutTrimsItAndBringsItBack()
    {
        SandwichPrefab();
        // The off-screen anchor is 12 units to the right, outside the 13-unit-wide view.
        SetField(Views["SandwichSplitStepView"], "m_OffScreenAnchor", Child(Views["SandwichSplitStepView"].gameObject, "OffScreen", new Vector3(12f, 0f, 0f)).transform);
        PassOverEarlierSteps("SandwichSplitStepView");
        SandwichSplitRecipeStep step = OpenStep<SandwichSplitRecipeStep>("Sandwich");
        Sandwich sandwich = (Sandwich)RecipeManager.Instance.GetRecipeItem("Sandwich");

        EngineHost.Advance(1.5f);
        // After 1.5 seconds the sandwich has reached the off-screen anchor (x = 12 to two
        // decimals) while the step is still running.
        Assert.Equal(12f, sandwich.transform.position.x, 2);
        Assert.Same(step, RecipeManager.Instance.GetCurrentRecipeStep());
        EngineHost.Advance(2f);

        // Two seconds later it is back at (0, -0.5), its prefab position, within a thousandth of a
        // unit.
        Assert.True(Vector3.Distance(new Vector3(0f, -0.5f, 0f), sandwich.transform.position) < 0.001f);
        // Trimming removes the top piece of the top bread and the left pick, while the bottom pick
        // stays.
        Assert.True(sandwich.TopBreadSlice.Top == null && sandwich.CocktailPicks.CocktailPickLeft == null);
        Assert.NotNull(sandwich.CocktailPicks.CocktailPickBottom);
        Assert.Same(NextStepAfter(step), LastParameters["STEP"]);
    }

    // --- the rules they rest on -------------------------------------------------------------

    [Fact]
    public void OnlyTheDragAlongTheSectionCutsAndAHalfCutStaysOpen()
    {
        OpenCuttingStep<IngredientCuttingRecipeStep>("Soup", "IngredientCuttingStepView");
        Tap(TrayItem("Carrot"));
        EngineHost.Advance(0.5f);
        SlicingSequence sequence = Object.FindObjectOfType<SlicingSequence>();
        SliceSection first = sequence.CurrentSliceSection;
        CuttingTool knife = Object.FindObjectOfType<CuttingTool>();
        Vector3 start = knife.transform.position;

        // Dragging sideways or upward from the knife's start does not follow a section, which runs
        // downward, so neither drag cuts.
        Drag(start, start + new Vector3(1.5f, 0f, 0f));
        Drag(start, start + new Vector3(0f, 1.5f, 0f));
        EngineHost.Advance(0.5f);
        Assert.Equal(0f, knife.CuttingRatio);

        // Only the downward part of this drag follows the section. One unit down is half of a
        // section that runs from y = +1 to y = -1, which matches the 0.5 ratio checked below.
        Drag(start, start + new Vector3(0.5f, -1f, 0f));
        EngineHost.Advance(0.5f);
        Assert.Equal(0.5f, knife.CuttingRatio, 2);
        // A half-finished cut does not move the sequence on to its next section.
        Assert.Same(first, sequence.CurrentSliceSection);
    }

    [Theory]
    [InlineData("IngredientCuttingStepView", true)]
    [InlineData("DynamicIngredientCuttingStepView", false)]
    public void NextIsOfferedAfterACutOnlyWhenTheCountIsARange(string viewKey, bool offered)
    {
        // The Next button goes to the top right, at (5.5, 4), inside the 13 x 10 view.
        GameObject next = AddNextButton(Views[viewKey], new Vector3(5.5f, 4f, 0f), Vector3.one).gameObject;
        RecipeStep step = viewKey == "IngredientCuttingStepView"
            ? (RecipeStep)OpenCuttingStep<IngredientCuttingRecipeStep>("Soup", viewKey)
            : OpenCuttingStep<DynamicIngredientCuttingRecipeStep>("Soup", viewKey);
        // Next is hidden when the step opens, before anything has been cut.
        Assert.False(next.activeSelf);

        PickAndCut("Carrot");
        Assert.Equal(offered, next.activeSelf);
        // The button is tapped in both cases. When it stayed hidden the tap should change nothing,
        // which the last check confirms.
        Tap(next.transform.position);
        EngineHost.Advance(0.5f);

        // The steps are compared by reference: they are equal only when the tap actually moved the
        // flow on to the next step.
        Assert.Equal(offered, NextStepAfter(step) == LastParameters["STEP"]);
    }

    // --- scene and prefabs ------------------------------------------------------------------

    private TStep OpenCuttingStep<TStep>(string recipe, string viewKey) where TStep : RecipeStep
    {
        // Passing true also finds a SceneSetup on inactive children, so a scene a test built
        // itself, as CutoutScene does, is kept.
        if (Views[viewKey].GetComponentInChildren<SceneSetup>(true) == null)
        {
            BuildCuttingScene<IngredientCuttingSceneSetup>(viewKey);
        }
        KnifePrefab("RegularKnife");
        BowlPrefab("SoupPot");
        TrayPrefab();
        // Every cutting test gets all five ingredients, each with two cuts and a droppable
        // version, whether or not the recipe uses them.
        foreach (string vegetable in new[] { "Carrot", "Potato", "Tomato", "Strawberry", "Banana" })
        {
            CuttablePrefab(vegetable, 2);
            DroppablePrefab(vegetable);
        }
        // The other views are replaced only after all prefabs exist, since the step being opened
        // loads them.
        PassOverEarlierSteps(viewKey);
        TStep step = OpenStep<TStep>(recipe);
        // One second lets the screen finish arriving before the tray is tapped.
        EngineHost.Advance(1f);
        return step;
    }

    // Taps the tray item, cuts every section of the cuttable that comes to the board, and lets the
    // pieces drop and the board come back.
    private void PickAndCut(string ingredient)
    {
        Tap(TrayItem(ingredient));
        EngineHost.Advance(0.5f);
        // Ingredients that were already cut may still be in the scene with finished sequences, so
        // the unfinished one is picked out. Single throws if there is none or more than one.
        CutThrough(Object.FindObjectsOfType<SlicingSequence>().Single(s => !s.IsSequenceDone));
        // Three seconds cover the pieces dropping into the bowl and the board coming back.
        EngineHost.Advance(3f);
    }

    // Drags the knife from where the sequence put it along each section, a little past its end.
    private static void CutThrough(SlicingSequence sequence)
    {
        CuttingTool knife = Object.FindObjectOfType<CuttingTool>();
        // The loop ends only when the sequence reports done, so each drag has to finish the
        // section it follows, or the same section is tried again.
        while (!sequence.IsSequenceDone)
        {
            SliceSection section = sequence.CurrentSliceSection;
            // For a vegetable section from (0, 1) to (0, -1) this is (0, -2), and the drag below
            // covers (0, -2.2), starting from wherever the knife is now.
            Vector3 along = section.m_EndTip.position - section.m_StartTip.position;
            Drag(knife.transform.position, knife.transform.position + along * 1.1f);
            EngineHost.Advance(0.5f);
        }
    }

    private static RecipeStep NextStepAfter(RecipeStep step)
    {
        // Reads the next step straight from the recipe by index, so it can be compared by
        // reference with the step handed to the last view.
        return RecipeManager.Instance.Recipe.GetRecipeStep(step.StepIndex + 1);
    }

    // Drags the cutout tool onto (and a little past) the fruit's cutout anchor, then lets the tool go
    // back and both leave.
    private static void Stamp(CuttableFruit fruit)
    {
        CutAndCutoutTool tool = Object.FindObjectOfType<CutAndCutoutTool>();
        Vector3 from = tool.transform.position;
        // If the tool sits at its anchor (3, 2) and the fruit's anchor is at (-2, 0.5), the offset
        // is (-5, -1.5) and the drag ends at (-3, 0.2), 20% past the anchor.
        Drag(from, from + (fruit.CutoutAnchor.transform.position - from) * 1.2f);
        // Three seconds cover the tool returning and the fruit and tool leaving.
        EngineHost.Advance(3f);
    }

    private static Vector3 TrayItem(string item)
    {
        // Finds the tray entry by its item id, and First throws if the tray has none. The tap goes
        // to that entry's world position.
        return Object.FindObjectsOfType<ItemContainer>().First(c => c.m_ItemId == item).transform.position;
    }

    // The steps before the one under test open as plain screens that only load and show their items
    // and run their start actions; their own screens are played by their own tests.
    private void PassOverEarlierSteps(string keep)
    {
        // The keys are copied before the loop. Every view except the kept one is replaced, the
        // ones for later steps included.
        foreach (string key in Views.Keys.ToList())
        {
            if (key != keep)
            {
                GameObject go = InactiveObject("PassedOver" + key);
                FlowManager.Instance.RegisterView(key, go.AddComponent<PassedOverStepView>());
            }
        }
    }

    /// <summary>
    /// Loads the step's persistent objects, shows every item the step lists as a component, and
    /// runs the update-state actions timed at the start. Other actions are ignored, so later
    /// cutting screens find items in the state these steps leave them.
    /// </summary>
    private class PassedOverStepView : View
    {
        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);
            RecipeStep step = (RecipeStep)parameters["STEP"];
            RecipeManager.Instance.LoadStepPersistantObject();
            foreach (string component in step.StepComponents.Keys)
            {
                RecipeManager.Instance.GetRecipeItem(component).gameObject.SetActive(true);
            }
            foreach (RecipeAction action in step.Actions)
            {
                if (action.ActionTime == RecipeAction.eActionTime.START && action.ActionType == RecipeAction.ACTION_UPDATE_STATE_KEY)
                {
                    RecipeManager.Instance.GetRecipeItem(action.ItemID).UpdateState();
                }
            }
        }
    }

    private GameObject NewPrefab(string path)
    {
        // The object is named after the last segment of its path, while the full path is the key
        // it is registered under.
        GameObject go = new GameObject(System.IO.Path.GetFileName(path));
        // Parenting under the inactive holder keeps the prefab from running while Resources.Load
        // can still return it.
        go.transform.parent = m_Prefabs.transform;
        EngineHost.AddResource(path, go);
        return go;
    }

    // The cutting screen: the board on the left, the bowl on the right, the knife above it.
    private TSetup BuildCuttingScene<TSetup>(string viewKey) where TSetup : IngredientCuttingSceneSetup
    {
        // All anchors are children of the SceneSetup object placed at the view's origin, so the
        // positions below are relative to that origin.
        GameObject setupObject = Child(Views[viewKey].gameObject, "SceneSetup", Vector3.zero);
        TSetup setup = setupObject.AddComponent<TSetup>();
        // The board, its anchor and the ingredient anchor share the point (-2, 0). The bowl anchor
        // is at (3, -1) and the tool anchor at (3, 3).
        setup.m_CuttingBoard = Child(setupObject, "CuttingBoard", new Vector3(-2f, 0f, 0f)).AddComponent<RecipeItem>();
        setup.m_CuttingBoard.gameObject.AddComponent<MeshRenderer>();
        setup.m_CuttingBoardAnchor = Child(setupObject, "BoardAnchor", new Vector3(-2f, 0f, 0f)).transform;
        setup.m_IngredientAnchor = Child(setupObject, "IngredientAnchor", new Vector3(-2f, 0f, 0f)).transform;
        setup.m_BowlAnchor = Child(setupObject, "BowlAnchor", new Vector3(3f, -1f, 0f)).transform;
        setup.m_ToolAnchor = Child(setupObject, "ToolAnchor", new Vector3(3f, 3f, 0f)).transform;
        return setup;
    }

    // The cutout part of the kebab cutting screen: the fruit comes where the board was, the cutout
    // tool waits on the right; the kebab lends the step its bowl.
    private void CutoutScene()
    {
        // The kebab setup keeps the generic board, bowl and knife anchors and adds the cutout
        // ones.
        CutAndCutoutSceneSetup setup = BuildCuttingScene<CutAndCutoutSceneSetup>("CutAndCutoutStepView");
        // The fruit's anchor is also at (-2, 0), where the board was, and the cutout tool waits at
        // (3, 2).
        SetField(setup, "m_CutoutIngredientAnchor", Child(setup.gameObject, "CutoutFruitAnchor", new Vector3(-2f, 0f, 0f)).transform);
        SetField(setup, "m_CutoutToolAnchor", Child(setup.gameObject, "CutoutToolAnchor", new Vector3(3f, 2f, 0f)).transform);
        CutAndCutoutMovementController movement = Child(Views["CutAndCutoutStepView"].gameObject, "Movement", Vector3.zero).AddComponent<CutAndCutoutMovementController>();
        // The step view uses this controller to move things between the cutting part and the
        // cutout part.
        SetField(Views["CutAndCutoutStepView"], "m_MovementController", movement);

        GameObject kebabs = NewPrefab("Prefabs/GameScene/Dessert/Kebabs");
        kebabs.AddComponent<Kebabs>();
        // The kebabs get the same Bowl components as a plain bowl, so the cutting step can drop
        // fruit into them.
        BowlPrefab(kebabs);

        GameObject toolObject = NewPrefab("Prefabs/GameScene/RecipeItem/CutoutTool");
        toolObject.AddComponent<MeshRenderer>();
        toolObject.AddComponent<BoxCollider>();
        TouchController touch = toolObject.AddComponent<TouchController>();
        // The tool gets a collider so it can be touched, and it reads its drags from this
        // TouchController.
        SetField(toolObject.AddComponent<CutAndCutoutTool>(), "m_TouchController", touch);

        foreach (string fruit in new[] { "Strawberry", "Banana" })
        {
            GameObject fruitObject = NewPrefab("Prefabs/GameScene/IngredientObject/Cutout/" + fruit);
            LandanoSprite sprite = fruitObject.AddComponent<LandanoSprite>();
            // The sprite starts on the whole id, which is also the uncut id set below, so the
            // first check sees it whole.
            sprite.SwitchSprite(fruit + "Whole");
            CuttableFruit cuttable = fruitObject.AddComponent<CuttableFruit>();
            SetField(cuttable, "m_Sprite", sprite);
            SetField(cuttable, "m_SpriteIdCut", fruit + "Cut");
            SetField(cuttable, "m_SpriteIdUncut", fruit + "Whole");
            // The cutout anchor is half a unit above the fruit and carries a collider, presumably
            // the target the tool is stamped onto.
            SetField(cuttable, "m_CutoutAnchor", Child(fruitObject, "CutoutAnchor", new Vector3(0f, 0.5f, 0f)).AddComponent<BoxCollider>());
        }
    }

    // The assembled sandwich: top bread and picks in pieces, and two cuts (down, then across) that
    // its slicing sequence walks; the sandwich and the sequence listen as the prefab wires them.
    private void SandwichPrefab()
    {
        GameObject sandwichObject = NewPrefab("Prefabs/GameScene/Dessert/Sandwich");
        // The sandwich sits at (0, -0.5), the point the slicing and split tests expect it to
        // return to.
        sandwichObject.transform.position = new Vector3(0f, -0.5f, 0f);
        sandwichObject.AddComponent<MeshRenderer>();
        BreadSlice topBread = Child(sandwichObject, "TopBread", Vector3.zero).AddComponent<BreadSlice>();
        foreach (string piece in new[] { "Top", "Left", "Right", "Bottom" })
        {
            SetField(topBread, "m_" + piece + "Piece", Child(topBread.gameObject, piece, Vector3.zero).AddComponent<BudgeSprite>());
        }
        // An empty mask array lets the bread slice run with no masks.
        SetField(topBread, "m_Masks", new BudgeSprite[0]);
        SandwichCocktailPicks picks = Child(sandwichObject, "CocktailPicks", Vector3.zero).AddComponent<SandwichCocktailPicks>();
        foreach (string piece in new[] { "Top", "Left", "Right", "Bottom" })
        {
            SetField(picks, "m_CocktailPick" + piece, Child(picks.gameObject, piece, Vector3.zero));
        }
        GameObject slicing = Child(sandwichObject, "Slicing", Vector3.zero);
        SandwichSlicingSequence sequence = slicing.AddComponent<SandwichSlicingSequence>();
        GameObject sections = Child(slicing, "SliceSections", Vector3.zero);
        for (int i = 0; i < 2; i++)
        {
            // The first section is the downward cut from (0, 1.5) to (0, -1.5) and the second runs
            // across from (-1.5, 0) to (1.5, 0), both 3 units long.
            bool across = i == 1;
            GameObject sectionObject = Child(sections, "SliceSection0" + (i + 1), Vector3.zero);
            SandwichSliceSection section = sectionObject.AddComponent<SandwichSliceSection>();
            SetField(section, "m_IsHorizontal", across);
            section.m_StartTip = Child(sectionObject, "Start", across ? new Vector3(-1.5f, 0f, 0f) : new Vector3(0f, 1.5f, 0f)).transform;
            section.m_EndTip = Child(sectionObject, "End", across ? new Vector3(1.5f, 0f, 0f) : new Vector3(0f, -1.5f, 0f)).transform;
            // The knife goes in one unit above the start tip, at (0, 2.5) for the downward cut and
            // (-1.5, 1) for the one across.
            section.m_InsertionAnchor = Child(sectionObject, "Insertion", section.m_StartTip.localPosition + new Vector3(0f, 1f, 0f)).transform;
            section.m_DepthTransform = section.m_StartTip;
            section.m_LineLayer = Child(sectionObject, "Line", Vector3.zero).AddComponent<MeshRenderer>();
            HintPath(section);
            sequence.m_SliceSections.Add(section);
        }
        // The sequence is subscribed to its own sections, and below, the sandwich is subscribed to
        // the sequence.
        SetField(sequence, "m_SubjectsList", sequence.m_SliceSections.Cast<Subject>().ToList());
        Sandwich sandwich = sandwichObject.AddComponent<Sandwich>();
        SetField(sandwich, "m_TopBreadSlice", topBread);
        SetField(sandwich, "m_CocktailPicks", picks);
        SetField(sandwich, "m_Slicing", slicing);
        SetField(sandwich, "m_Spread", Child(sandwichObject, "Spread", Vector3.zero));
        SetField(sandwich, "m_WorldSpaceMaskAnchor", sandwichObject.transform);
        SetField(sandwich, "m_SubjectsList", new List<Subject> { sequence });
    }

    // A knife whose handle takes the touches; the knife listens to it as the prefab wires it.
    private void KnifePrefab(string name)
    {
        GameObject knifeObject = NewPrefab("Prefabs/GameScene/" + name);
        GameObject blade = Child(knifeObject, "Blade", Vector3.zero);
        GameObject handle = Child(blade, "Handle", Vector3.zero);
        handle.AddComponent<BoxCollider>();
        BakingTouchableObject touchable = handle.AddComponent<BakingTouchableObject>();
        // The handle only reports touches; it is not dragged around on its own.
        touchable.IsDraggable = false;
        RegularKnife knife = knifeObject.AddComponent<RegularKnife>();
        knife.m_TouchableObject = touchable;
        knife.m_ToolObject = blade.transform;
        // The blade is the object that moves, offset by 0.05 units to the side.
        knife.m_Displacement = new Vector3(0.05f, 0f, 0f);
        // The knife is subscribed to its handle's touchable, so handle touches reach the knife.
        SetField(knife, "m_SubjectsList", new List<Subject> { touchable });
    }

    private void BowlPrefab(string name)
    {
        // The bowl is registered under its name in the bowl folder; the soup pot is found there as
        // SoupPot.
        BowlPrefab(NewPrefab("Prefabs/GameScene/Bowl/" + name));
    }

    private static void BowlPrefab(GameObject bowlObject)
    {
        bowlObject.AddComponent<Bowl>();
        bowlObject.AddComponent<MeshRenderer>();
        BowlContent content = Child(bowlObject, "Content", Vector3.zero).AddComponent<BowlContent>();
        // GetComponent has to find a BowlContentController on the object, and here only the Bowl
        // added above can have brought one.
        bowlObject.GetComponent<BowlContentController>().m_BowlContents.Add(content);
    }

    // The tray along the bottom of the screen.
    private void TrayPrefab()
    {
        GameObject tray = NewPrefab("Prefabs/GameScene/Tray/DefaultTray");
        tray.AddComponent<BakingTrayController>();
        Child(tray, "List", Vector3.zero).AddComponent<DraggableScrollItemController>();
        // The tray sits near the bottom edge of the 10-unit-high view.
        tray.transform.position = new Vector3(-1f, -4f, 0f);
        // At a scale of 0.01, list positions given in pixels map to world units, for example 100
        // pixels to 1 unit.
        tray.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
    }

    // A cuttable with that many vertical cuts, 2 units long, side by side; the sequence listens to its sections as the prefab wires it.
    private SlicingSequence CuttablePrefab(string ingredient, int cuts)
    {
        GameObject cuttable = NewPrefab("Prefabs/GameScene/IngredientObject/Cuttable/" + ingredient);
        SlicingSequence sequence = cuttable.AddComponent<SlicingSequence>();
        for (int i = 0; i < cuts; i++)
        {
            // With two cuts the sections sit at x = -0.4 and x = 0.4, 0.8 apart, and each runs 2
            // units from y = +1 down to y = -1.
            GameObject sectionObject = Child(cuttable, "Section" + i, new Vector3(i * 0.8f - 0.4f, 0f, 0f));
            SliceSection section = sectionObject.AddComponent<SliceSection>();
            section.m_StartTip = Child(sectionObject, "Start", new Vector3(0f, 1f, 0f)).transform;
            section.m_EndTip = Child(sectionObject, "End", new Vector3(0f, -1f, 0f)).transform;
            section.m_DepthTransform = section.m_StartTip;
            section.m_LineLayer = Child(sectionObject, "Line", Vector3.zero).AddComponent<MeshRenderer>();
            HintPath(section);
            sequence.m_SliceSections.Add(section);
        }
        // The sequence is subscribed to its sections so that it hears when each cut is done.
        SetField(sequence, "m_SubjectsList", sequence.m_SliceSections.Cast<Subject>().ToList());
        return sequence;
    }

    // The path the hint arrow runs along, from the section's start tip to its end tip.
    private void HintPath(SliceSection section)
    {
        // Both nodes are local positions, the same frame as the section's tips, so the path runs
        // from start to end.
        Child(section.gameObject, "HintPath", Vector3.zero).AddComponent<iTweenPath>().nodes = new List<Vector3> { section.m_StartTip.localPosition, section.m_EndTip.localPosition };
        // The arrow prefab is registered once, by whichever section comes first; later sections
        // find it already loadable.
        if (Resources.Load(SliceSection.HINT_ARROW_PREFAB) == null)
        {
            NewPrefab(SliceSection.HINT_ARROW_PREFAB);
        }
    }

    private void DroppablePrefab(string ingredient)
    {
        GameObject droppable = NewPrefab("Prefabs/GameScene/IngredientObject/Droppable/" + ingredient);
        ParticleSystem particles = Child(droppable, "Particles", Vector3.zero).AddComponent<ParticleSystem>();
        // A half-second effect, which fits inside the three seconds PickAndCut waits after the
        // last cut.
        particles.duration = 0.5f;
        droppable.AddComponent<DroppableIngredient>().m_ParticleSystems = new List<ParticleSystem> { particles };
    }
}
