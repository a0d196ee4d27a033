/*
 * Tests that play the step screens through the recipe flow set up by StepTest. A recipe resource
 * is built from a format string whose first Empty step takes extra XML. Bowl, chef-window and
 * pause-panel prefabs are registered as resources, and scene parts are wired into the registered
 * views through SetField. Each test loads a recipe, usually stopping at a chosen step with
 * OpenStep, then advances engine time or frames and taps world positions. It then checks the
 * flow's recorded actions and parameters, which views are active, and manager state. The Empty
 * step's Next button and text, made in the constructor, are shared by both Empty steps and by
 * every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The step screens: RecipeStepView<T> opened by the flow, the steps that need nothing more (Intro,
// Empty, BowlCopy), leaving a step backwards or through the home button, and the pieces every
// screen stands on (pause panel, voice-over queue).
public class StepScreenTests : StepTest
{
    // A recipe of only the screens of this file, with the Cupcake bowls that BowlCopy joins (the
    // mixing bowl goes on to a later step, as in Cupcake).
    private const string WALK = "ScreenWalk";
    /// <summary>
    /// Passed through string.Format, so {0} inside the first Empty element is the only placeholder;
    /// any literal brace added to this XML would have to be doubled or formatting throws.
    /// </summary>
    private const string WALK_XML = @"<?xml version=""1.0"" encoding=""utf-8""?>
<recipe ingredientKey=""CUPCAKE_INGREDIENTS"" instructionKey=""CUPCAKE_INSTRUCTIONS"">
  <Components>
    <Component name=""MixingBowl"" prefabName=""MixingBowl"" type=""BOWL""/>
    <Component name=""TransferCupcakePot"" prefabName=""TransferCupcakePot"" type=""BOWL""/>
  </Components>
  <steps>
    <Intro/>
    <Empty text=""Well done!"">{0}</Empty>
    <BowlCopy>
      <components><component name=""TransferCupcakePot"" tag=""TransferItem""/><component name=""MixingBowl"" tag=""TargetItem""/></components>
    </BowlCopy>
    <Empty text=""Ready to bake!""><components><component name=""MixingBowl"" tag=""Default""/></components></Empty>
  </steps>
</recipe>";

    /// <summary>
    /// One button serves both Empty steps, because both use the single EmptyStepView.
    /// </summary>
    private readonly UIButton m_NextButton;
    private readonly TextMesh m_Text;

    public StepScreenTests()
    {
        // Registers the plain recipe with nothing inside the first Empty step; tests needing a
        // tray or voice-overs register it again under the same path with their own content.
        AddWalkRecipe(string.Empty);
        // These two prefabs match the prefabName values of the recipe's Components, so the recipe
        // can create its bowls from them.
        Prefab("Prefabs/GameScene/Bowl/MixingBowl", typeof(BowlContentController), typeof(Bowl));
        Prefab("Prefabs/GameScene/Bowl/TransferCupcakePot", typeof(BowlContentController), typeof(Bowl));

        // The scene's parts of the screens: the special order popup of the intro, the text and
        // Next button of the empty step.
        AddSpecialOrderPopup();
        View empty = Views["EmptyStepView"];
        // The collider lets a tap at the button's world position reach it; the tests tap exactly
        // that position.
        m_NextButton = Child(empty.transform, "Next", new Vector3(3f, -3f, 0f), typeof(BoxCollider)).AddComponent<UIButton>();
        m_Text = Child(empty.transform, "Text", Vector3.zero, typeof(BoxCollider)).AddComponent<TextMesh>();
        // These private fields are what the view reads for its button and text, normally set in
        // the editor.
        SetField(empty, "m_NextButton", m_NextButton);
        SetField(empty, "m_TextMesh", m_Text);
    }

    [Fact]
    public void ARecipeOfIntroEmptyAndBowlCopyPlaysThroughItsScreensToTheMainMenu()
    {
        // Subscribed before LoadRecipe so that the intro, which starts during loading, is recorded
        // too.
        List<RecipeStep> opened = new List<RecipeStep>();
        RecipeManager.Instance.OnRecipeStepStarted += (step, args) => opened.Add((RecipeStep)step);
        RecipeManager.Instance.LoadRecipe(WALK);
        // Two frames are enough for the intro to open and, with no special order, to pass on to
        // the first Empty step.
        EngineHost.RunFrames(2);

        // No special order for this recipe: the popup closes at once and the intro moves on.
        Assert.Equal("EmptyStepView", FlowManager.Instance.CurrentViewKey);
        // The text attribute of the first Empty step, whose inner content is empty here.
        Assert.Equal("Well done!", m_Text.text);
        Assert.True(m_NextButton.gameObject.activeSelf);

        // The first tap leaves the first Empty step; BowlCopy then moves on by itself within three
        // frames, so the text already belongs to the second Empty step.
        Tap(m_NextButton.transform.position);
        EngineHost.RunFrames(3);
        Assert.Equal("Ready to bake!", m_Text.text);
        // The second tap leaves the last step, which ends the recipe.
        Tap(m_NextButton.transform.position);
        EngineHost.RunFrames(3);

        Assert.Equal(new[] { typeof(IntroRecipeStep), typeof(EmptyRecipeStep), typeof(BowlCopyRecipeStep), typeof(EmptyRecipeStep) }, opened.Select(step => step.GetType()));
        // The first two actions (intro, empty) are recorded nested, the intro moving on while it opens.
        Assert.Equal(new[] { "GO_TO_BOWL_COPY_RECIPE_STEP", "GO_TO_EMPTY_RECIPE_STEP", "GO_TO_MAIN_MENU" }, Actions.Skip(2));
        // FINISHED is the end event of a recipe played to its end, unlike STOPPED from the home
        // button.
        Assert.Equal(RecipeManager.eEndEvents.FINISHED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
        Assert.Null(RecipeManager.Instance.Recipe);
        Assert.False(Views["BowlCopyStepView"].gameObject.activeSelf);
    }

    [Fact]
    public void WithNoSpecialOrderTheIntroPopupStaysShut()
    {
        // The true argument includes inactive children, which matters because the views are
        // created inactive.
        SidePanel panel = Views["IntroStepView"].GetComponentInChildren<SidePanel>(true);
        RecipeManager.Instance.LoadRecipe(WALK);
        EngineHost.Advance(1f);

        Assert.Equal("EmptyStepView", FlowManager.Instance.CurrentViewKey);
        Assert.Equal(SidePanel.eState.CLOSED, panel.m_State);
    }

    [Fact]
    public void ClosingTheSpecialOrderPopupMovesTheIntroOn()
    {
        SidePanel panel = Views["IntroStepView"].GetComponentInChildren<SidePanel>(true);
        UIButton ok = panel.GetComponentInChildren<UIButton>(true);
        // The next screen belongs to another part: a bare screen answers its action here.
        FlowManager.Instance.RegisterView("ChooseIngredientStepView", new GameObject("Next screen").AddComponent<View>());
        // Initialising the order manager gives the Soup recipe a special order, which the
        // assertion below checks, so the popup has something to show.
        DynamicOrderManager.Instance.Initialize();

        OpenStep<IntroRecipeStep>("Soup");
        EngineHost.Advance(1f);
        Assert.NotNull(RecipeManager.Instance.Recipe.CurrentSpecialOrder);
        Assert.Equal(SidePanel.eState.OPENED, panel.m_State);
        // While the popup is open the intro has not moved on, so its own action is still the last
        // one.
        Assert.Equal("GO_TO_INTRO_RECIPE_STEP", Actions.Last());

        // The OK button sits at local (0, -2) under the popup, which is at the intro view's
        // origin.
        Tap(ok.transform.position);
        EngineHost.Advance(1f);

        Assert.Equal(SidePanel.eState.CLOSED, panel.m_State);
        Assert.Equal("GO_TO_CHOOSE_INGREDIENT_RECIPE_STEP", Actions.Last());
        // Closing the popup sends the intro forward with NEXT_STEP, not PREVIOUS_STEP.
        Assert.Equal("NEXT_STEP", LastParameters["STEP_NAVIGATION_KEY"]);
        Assert.False(Views["IntroStepView"].gameObject.activeSelf);
    }

    [Fact]
    public void BowlCopyCopiesTheBowlAndMovesOnByItself()
    {
        // Stops at the first Empty step, so the next tap leads into BowlCopy.
        OpenStep<EmptyRecipeStep>(WALK);
        // What the earlier steps of a recipe leave: the pot filled, the mixing bowl with something else.
        RecipeManager.Instance.AddIngredientToRecipe("Flour", 1f, BakingEnums.eIngredientUnit.UNIT);
        // Both ingredients are added to the recipe before the bowls hold them.
        RecipeManager.Instance.AddIngredientToRecipe("Milk", 1f, BakingEnums.eIngredientUnit.UNIT);
        Bowl pot = (Bowl)RecipeManager.Instance.GetRecipeItem("TransferCupcakePot");
        Bowl mixingBowl = (Bowl)RecipeManager.Instance.GetRecipeItem("MixingBowl");
        pot.AddIngredient("Flour", 1f);
        mixingBowl.AddIngredient("Milk", 1f);
        // A copy is needed because the pot is destroyed by the step and its dictionary would go
        // with it.
        Dictionary<string, float> potContent = new Dictionary<string, float>(pot.CurrentIngredientsInBowl);

        Tap(m_NextButton.transform.position);
        EngineHost.RunFrames(3);

        Assert.Equal(potContent, mixingBowl.CurrentIngredientsInBowl);
        // Milk is gone from the mixing bowl: its content is replaced by the pot's, not merged with
        // it.
        Assert.Equal(new[] { "Flour" }, potContent.Keys);
        // Unity's overloaded == is true for a destroyed object, which Assert.Null would not see.
        Assert.True(pot == null);
        // BowlCopy opened and then handed over to the second Empty step without a tap.
        Assert.Equal(new[] { "GO_TO_BOWL_COPY_RECIPE_STEP", "GO_TO_EMPTY_RECIPE_STEP" }, Actions.Skip(Actions.Count - 2));
    }

    [Fact]
    public void GoingBackAStepReopensThePreviousScreen()
    {
        OpenStep<EmptyRecipeStep>(WALK);
        // Without its popup the intro waits, once reopened.
        RemoveSpecialOrderPopup();

        // The request in the form the home button makes for QUIT_STEP.
        Views["EmptyStepView"].GainFocus(new Dictionary<string, object> { { "STEP_NAVIGATION_KEY", "PREVIOUS_STEP" } });
        // Two frames let the previous step open and the current view close.
        EngineHost.RunFrames(2);

        Assert.Equal("GO_TO_INTRO_RECIPE_STEP", Actions.Last());
        Assert.Equal("PREVIOUS_STEP", LastParameters["STEP_NAVIGATION_KEY"]);
        // The manager's current step moved back along with the screen.
        Assert.IsType<IntroRecipeStep>(RecipeManager.Instance.GetCurrentRecipeStep());
        Assert.False(Views["EmptyStepView"].gameObject.activeSelf);
        Assert.True(Views["IntroStepView"].gameObject.activeSelf);
    }

    [Fact]
    public void TheHomeButtonOfThePausePanelLeavesTheRecipeStopped()
    {
        PausePanel prefab = PausePanelPrefab();
        // The Home button is put on the prefab before the step opens, so the panel the step shows
        // carries it.
        prefab.m_HomeButton = Child(prefab.transform, "Home", new Vector3(-4f, 3f, 0f), typeof(BoxCollider)).AddComponent<HomeButton>();
        OpenStep<EmptyRecipeStep>(WALK);
        PausePanel panel = BakingPausePanelController.Instance.GetComponentInChildren<PausePanel>();
        panel.Open();
        // One second lets the panel finish opening, which pauses the game.
        EngineHost.Advance(1f);
        Assert.True(PauseManager.Instance.IsPaused);

        // No frames follow the tap, so leaving the recipe happens within the tap itself.
        Tap(panel.m_HomeButton.transform.position);

        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        Assert.Equal(RecipeManager.eEndEvents.STOPPED, LastParameters[RecipeManager.RECIPE_END_EVENT_KEY]);
        Assert.Null(RecipeManager.Instance.Recipe);
        // Leaving through Home also lifts the pause.
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.False(Views["EmptyStepView"].gameObject.activeSelf);
    }

    [Fact]
    public void ThePausePanelShowsOnlyOnStepsThatAllowIt()
    {
        PausePanelPrefab();
        RemoveSpecialOrderPopup();

        OpenStep<IntroRecipeStep>(WALK);
        // On the intro the controller is hidden and has not created any panel.
        Assert.True(BakingPausePanelController.Instance.IsHidden());
        Assert.Null(BakingPausePanelController.Instance.GetComponentInChildren<PausePanel>());

        RecipeManager.Instance.GoToNextStep();
        EngineHost.RunFrames(2);
        // The Empty step allows the panel, so moving to it shows the controller and an active
        // panel.
        Assert.False(BakingPausePanelController.Instance.IsHidden());
        Assert.True(BakingPausePanelController.Instance.GetComponentInChildren<PausePanel>().gameObject.activeSelf);
    }

    [Fact]
    public void AStepsTrayIsBuiltFromItsTrayElementAndClosesWhenTheStepIsLeft()
    {
        // The tray XML goes into the first Empty step through the {0} placeholder.
        AddWalkRecipe(@"<Tray><ScrollData name=""Colors""><ScrollItem name=""Red""/><ScrollItem name=""Blue""/></ScrollData></Tray>");
        OpenStep<EmptyRecipeStep>(WALK);
        BakingTrayController tray = Views["EmptyStepView"].GetComponentInChildren<BakingTrayController>();
        // The item ids are sorted because only the set of items is checked, not their order.
        Assert.Equal(new[] { "Blue", "Red" }, tray.TrayDataController.CurrentScrollData.m_ComponentList.Select(item => item.m_ItemId).OrderBy(id => id));
        tray.OpenTray();
        EngineHost.Advance(1f);
        Assert.Equal(BakingTrayController.eTrayState.OPENED, tray.TrayState);

        // Tapping Next leaves the step; one second later the tray has closed with it.
        Tap(m_NextButton.transform.position);
        EngineHost.Advance(1f);

        Assert.Equal(BakingTrayController.eTrayState.CLOSED, tray.TrayState);
    }

    [Fact]
    public void TheStepsVoiceOversPlayOneAfterTheOtherThroughTheChefsWindow()
    {
        // The voice-over block sits inside the first Empty step, so it plays when that step opens.
        AddWalkRecipe(@"<VoiceOvers><IntroVoiceOver>
            <VoiceOver path=""VO/First"" animationType=""TalkFirst""/>
            <VoiceOver path=""VO/Second"" animationType=""TalkSecond""/>
          </IntroVoiceOver></VoiceOvers>");
        AddChefWindowWithTwoLines();
        // The intro stays open until its special order is seen, with the chef's window shown.
        RemoveSpecialOrderPopup();
        OpenStep<IntroRecipeStep>(WALK);
        EngineHost.Advance(1f);
        VOAnimation chef = BakingVOController.Instance.VOAnimation;
        // The chef's window is at rest before any line is queued.
        Assert.False(chef.IsTransiting);

        RecipeManager.Instance.GoToNextStep();
        // Half a second into the first one-second line.
        EngineHost.Advance(0.5f);
        Assert.True(chef.m_Animation.IsPlaying("TalkFirst"));
        Assert.True(AudioManager.Instance.IsVOSFXPlaying());
        // CanPlayVO stays false while the queue is still playing.
        Assert.False(BakingVOController.Instance.CanPlayVO);

        // 1.5 seconds in: the first line has ended and the second is playing.
        EngineHost.Advance(1f);
        Assert.True(chef.m_Animation.IsPlaying("TalkSecond"));

        // Three seconds in, both one-second lines are over and the queue accepts lines again.
        EngineHost.Advance(1.5f);
        Assert.False(AudioManager.Instance.IsVOSFXPlaying());
        Assert.True(BakingVOController.Instance.CanPlayVO);
    }

    [Fact]
    public void ALineListedTwiceWithADoNotPlayTimeIsSaidOnceAndTheNextLineFollows()
    {
        // Two identical lines with a ten-second doNotPlayTime, then a different line.
        AddWalkRecipe(@"<VoiceOvers><IntroVoiceOver>
            <VoiceOver path=""VO/First"" animationType=""TalkFirst"" doNotPlayTime=""10""/>
            <VoiceOver path=""VO/First"" animationType=""TalkFirst"" doNotPlayTime=""10""/>
            <VoiceOver path=""VO/Second"" animationType=""TalkSecond""/>
          </IntroVoiceOver></VoiceOvers>");
        AddChefWindowWithTwoLines();
        RemoveSpecialOrderPopup();
        OpenStep<IntroRecipeStep>(WALK);
        EngineHost.Advance(1f);
        VOAnimation chef = BakingVOController.Instance.VOAnimation;

        RecipeManager.Instance.GoToNextStep();
        EngineHost.Advance(0.5f);
        Assert.True(chef.m_Animation.IsPlaying("TalkFirst"));
        // The second copy is still blocked when its turn comes, and is skipped.
        EngineHost.Advance(1.5f);
        // Two seconds after the step opened, the copy has been passed over and the second line is
        // talking.
        Assert.True(chef.m_Animation.IsPlaying("TalkSecond"));
        Assert.True(AudioManager.Instance.IsVOSFXPlaying());

        // By 3.5 seconds the second line has also ended.
        EngineHost.Advance(1.5f);
        Assert.False(AudioManager.Instance.IsVOSFXPlaying());
        Assert.True(BakingVOController.Instance.CanPlayVO);
    }

    // The lines VO/First and VO/Second, one second each, and the chef's window with a clip for each.
    private static void AddChefWindowWithTwoLines()
    {
        // The one-second clip lengths set every time step in the voice-over tests.
        EngineHost.AddResource("VO/First", new AudioClip { length = 1f });
        EngineHost.AddResource("VO/Second", new AudioClip { length = 1f });
        GameObject window = Prefab("Prefabs/VOController/VOAnimation", typeof(Animation), typeof(VOAnimation));
        Animation mouth = window.GetComponent<Animation>();
        // Each clip is registered under the animationType name the voice-over XML asks for.
        mouth.AddClip(new AnimationClip { length = 1f }, "TalkFirst");
        mouth.AddClip(new AnimationClip { length = 1f }, "TalkSecond");
    }

    private static void AddWalkRecipe(string emptyStepContent)
    {
        // Fills the Empty step's placeholder and registers the result under the recipe's resource
        // path.
        EngineHost.AddResource("XML/Recipes/" + WALK, new TextAsset(string.Format(WALK_XML, emptyStepContent)));
    }

    // The intro's special order popup: a side panel with its OK button and the order's card.
    private void AddSpecialOrderPopup()
    {
        // The collider on the popup object gives the popup a touchable area, and the OK button
        // below gets its own.
        GameObject popupObject = Child(Views["IntroStepView"].transform, "SpecialOrderPopup", Vector3.zero, typeof(BoxCollider));
        SpecialOrderScenePopup popup = popupObject.AddComponent<SpecialOrderScenePopup>();
        SpecialOrderItemPause card = popupObject.AddComponent<SpecialOrderItemPause>();
        // The card is given six reward anchor objects, as the scene would provide.
        SetField(card, "m_ItemRewardAnchors", Enumerable.Range(0, 6).Select(i => new GameObject("Anchors" + i)).ToList());
        // The panel is on the popup object itself, so the tests can find it with
        // GetComponentInChildren<SidePanel>.
        SetField(popup, "m_Panel", popupObject.AddComponent<SidePanel>());
        SetField(popup, "m_OKButton", Child(popupObject.transform, "OK", new Vector3(0f, -2f, 0f), typeof(BoxCollider)).AddComponent<UIButton>());
        SetField(popup, "m_SpecialOrderItem", card);
    }

    // The pause panel prefab, with the card of the special order it shows.
    private static PausePanel PausePanelPrefab()
    {
        PausePanel panel = Prefab("Prefabs/GameScene/PausePanel", typeof(PausePanel)).GetComponent<PausePanel>();
        // The special order card is a child of the panel, with its own reward anchors set below.
        panel.m_SpecialOrderItem = Child(panel.transform, "SpecialOrder", Vector3.zero, typeof(BoxCollider)).AddComponent<SpecialOrderItemPause>();
        SetField(panel.m_SpecialOrderItem, "m_ItemRewardAnchors", Enumerable.Range(0, 6).Select(i => new GameObject("Anchors" + i)).ToList());
        return panel;
    }

    private void RemoveSpecialOrderPopup()
    {
        // Expects the popup the constructor added. DestroyImmediate removes it at once, so a step
        // opened right after this call no longer finds it.
        UnityEngine.Object.DestroyImmediate(Views["IntroStepView"].GetComponentInChildren<SpecialOrderScenePopup>(true).gameObject);
    }
}
