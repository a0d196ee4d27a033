using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The appliance steps played through their screens: mixing, blending, baking, freezing and boiling.
public class ApplianceStepTests : StepTest
{
    public ApplianceStepTests()
    {
        CameraInScreenPoints();

        // The appliance menu's button prefabs, the plain and the enhanced one: boxes 150 wide.
        foreach (string prefab in new[] { "ApplianceButton", "ApplianceButtonEnhanced" })
        {
            GameObject root = InactiveObject(prefab);
            root.AddComponent<BoxCollider>().size = new Vector3(150f, 150f, 1f);
            root.AddComponent<ApplianceButton>();
            EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + prefab, root);
        }
    }

    // ---- Mixing

    [Fact]
    public void MixingStirringTheToolAroundTheBowlMixesAndTheToolLeavingMovesOn()
    {
        MixingTool tool = OpenMixing(explodes: false);

        Stir(tool, 10.5f); // ten turns complete the mixing

        Assert.Equal(1f, tool.MixedRatio);
        Assert.Equal("GO_TO_BOWL_COPY_RECIPE_STEP", Actions.Last());
        EngineHost.Advance(2f);
        Assert.True(tool == null);
    }

    [Fact]
    public void MixingLetGoShortOfTheTurnsStaysOnTheStepAndTheTurnsAddUp()
    {
        MixingTool tool = OpenMixing(explodes: false);

        Stir(tool, 5f);
        EngineHost.Advance(1f);
        Assert.InRange(tool.MixedRatio, 0.45f, 0.55f);
        Assert.Equal("GO_TO_MIXING_RECIPE_STEP", Actions.Last());

        Stir(tool, 5.5f);
        Assert.Equal("GO_TO_BOWL_COPY_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void MixingPastTheExtraTurnsSpillsTheBowlAndTheMixingStartsOver()
    {
        MixingTool tool = OpenMixing(explodes: true);
        EventRecorder events = Child(Views["MixingStepView"].gameObject, "Listener").AddComponent<EventRecorder>();

        Stir(tool, 17f); // ten turns mix, six more spill
        Assert.Contains(MixingStepView.EVENT_MIXING_FAIL, events.Events);
        EngineHost.Advance(3f);
        Assert.Equal(0f, tool.TotalAngle);
        Assert.True(tool.IsInsideBowl);
        Assert.Equal("GO_TO_MIXING_RECIPE_STEP", Actions.Last());

        Stir(tool, 10.5f);
        Assert.Equal("GO_TO_BOWL_COPY_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void MixingPastTheExtraTurnsInABowlWithoutASpillAnimationStartsOver()
    {
        MixingTool tool = OpenMixing(explodes: true, spillAnimation: false);

        Stir(tool, 17f); // ten turns mix, six more spill
        EngineHost.Advance(3f);
        Assert.Equal(0f, tool.TotalAngle);
        Assert.True(tool.IsInsideBowl);

        Stir(tool, 10.5f);
        Assert.Equal("GO_TO_BOWL_COPY_RECIPE_STEP", Actions.Last());
    }

    // ---- Mixing helpers

    // Opens the cupcake's mixing step with the hand mixer; the tool is brought into the bowl.
    private MixingTool OpenMixing(bool explodes, bool spillAnimation = true)
    {
        MixingBowl(explodes, spillAnimation);
        MixingToolPrefab();
        GameObject view = Views["MixingStepView"].gameObject;
        MixingSceneSetup setup = Child(view, "SceneSetup").AddComponent<MixingSceneSetup>();
        setup.m_BowlAnchor = Child(view, "BowlAnchor", new Vector3(0f, -100f, 0f)).transform;
        setup.m_MixToolStartAnchor = Child(view, "ToolStart", new Vector3(300f, 200f, 0f)).transform;
        setup.m_MixToolFadeAnchor = Child(view, "ToolFade").transform;
        Open<MixingRecipeStep>("Cupcake");
        EngineHost.Advance(3f);
        MixingTool tool = CurrentView<MixingStepView>().MixingToolController.MixingTool;
        Assert.True(tool.IsInsideBowl);
        return tool;
    }

    // The player's finger takes the tool in the bowl, stirs it around the mixture for that many
    // turns (counter-clockwise, a tenth of a turn each frame) and lets go.
    private void Stir(MixingTool tool, float turns)
    {
        Vector3 centre = CurrentView<MixingStepView>().MixingToolController.ScalableMixture.m_LiquidVolume.m_Volume.position;
        Vector3 at = tool.transform.position;
        EngineHost.Touch(Screen(at), TouchPhase.Began);
        EngineHost.Frame();
        for (int step = 0; step <= turns * 36; step++)
        {
            at = centre + Quaternion.Euler(0f, 0f, step * 10f) * new Vector3(100f, 0f, 0f);
            EngineHost.Touch(Screen(at), TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.Touch(Screen(at), TouchPhase.Ended);
        EngineHost.RunFrames(2);
    }

    // The cupcake's mixing bowl: its mixture (liquid, powder and mixed powder volumes) and the
    // controller that runs the mixing tool in it; when it explodes, its spill animation and flash.
    private static void MixingBowl(bool explodes, bool spillAnimation)
    {
        GameObject root = InactiveObject("MixingBowl");
        Sprite(root, new Vector3(400f, 200f, 1f));
        Bowl bowl = root.AddComponent<Bowl>();
        bowl.m_AddIngredientAnchor = Child(root, "AddIngredientAnchor", new Vector3(0f, 150f, 0f)).transform;
        GameObject mixture = Child(root, "Mixture");
        ScalableMixture scalable = mixture.AddComponent<ScalableMixture>();
        scalable.m_LiquidVolume = MixtureVolume(mixture, "Liquid");
        scalable.m_PowderVolume = MixtureVolume(mixture, "Powder");
        scalable.m_MixedPowderVolume = MixtureVolume(mixture, "MixedPowder");
        root.GetComponent<BowlContentController>().m_BowlContents.Add(scalable);
        MixingToolController controller = root.AddComponent<MixingToolController>();
        controller.m_ExplosionOnFail = explodes;
        controller.m_ExplosionAnimation = spillAnimation ? Child(root, "Explosion").AddComponent<Animation>() : null;
        controller.m_FlashAnimation = Child(root, "Flash").AddComponent<BakingFlash>();
        EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + "Bowl/MixingBowl", root);
    }

    // A volume of the mixture, 300 wide, as full when empty (the batter is in the bowl).
    private static Volume MixtureVolume(GameObject mixture, string name)
    {
        GameObject holder = Child(mixture, name);
        Volume volume = holder.AddComponent<Volume>();
        volume.m_Volume = Child(holder, "Volume").transform;
        volume.m_Volume.localScale = new Vector3(300f, 100f, 1f);
        volume.m_Volume.gameObject.AddComponent<MeshRenderer>();
        volume.m_Full = Child(holder, "Full").transform;
        volume.m_Full.localScale = volume.m_Volume.localScale;
        volume.m_Empty = Child(holder, "Empty").transform;
        volume.m_Empty.localScale = volume.m_Volume.localScale;
        volume.m_EmptyTransfer = volume.m_Empty;
        return volume;
    }

    // The hand mixer: the finger drags it by a handle around its tip.
    private static void MixingToolPrefab()
    {
        GameObject root = InactiveObject("MixingTool");
        GameObject sprite = Sprite(root, new Vector3(40f, 200f, 1f));
        MixingTool tool = root.AddComponent<MixingTool>();
        tool.m_ToolSprite = sprite.AddComponent<BudgeSprite>();
        tool.m_FadingStartAnchor = Child(root, "FadingStart", new Vector3(0f, 50f, 0f)).transform;
        root.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
        tool.m_TouchableObject = root.AddComponent<BakingTouchableObject>();
        SetField(tool, "m_SubjectsList", new List<Subject> { tool.m_TouchableObject });
        tool.m_UseFading = false; // its picture is not clipped into the batter
        EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + "MixingTool", root);
    }

    // ---- Bake

    [Fact]
    public void BakeHoldingTheOvenButtonIntoTheOkBandBakesAndMovesOn()
    {
        Vector3 button = PushButtonAppliance<Oven>("Oven");
        Open<BakeRecipeStep>("Cupcake");
        ChooseAppliance("Oven");

        Hold(button, 2.4f);
        EngineHost.Advance(0.5f);

        Assert.Equal("GO_TO_REVEALING_RECIPE_STEP", Actions.Last());
    }

    [Theory]
    [InlineData(3.2f, true)] // released in the failing band above the OK band
    [InlineData(4.5f, true)] // still held when the meter fills up
    [InlineData(3.2f, false)] // without a flash animation the oven is reset at once
    public void BakeHeldPastTheOkBandFailsAndTheOvenIsResetForAnotherTry(float seconds, bool flash)
    {
        Vector3 button = PushButtonAppliance<Oven>("Oven");
        Open<BakeRecipeStep>("Cupcake");
        ChooseAppliance("Oven");
        BakeStepView view = CurrentView<BakeStepView>();
        if (flash)
        {
            view.m_FlashAnimation = view.gameObject.AddComponent<BakingFlash>();
        }
        UIButton ovenButton = view.SelectedOven.GetComponentInChildren<UIButton>();

        Hold(button, 1f); // released under the OK band: the meter only drains
        EngineHost.Advance(1f);
        Assert.True(ovenButton.m_IsEnabled);

        Hold(button, seconds);
        Assert.False(ovenButton.m_IsEnabled);
        EngineHost.Advance(2f);
        Assert.True(ovenButton.m_IsEnabled);
        Assert.Equal("CLOSE", Actions.Last());

        Hold(button, 2.4f);
        EngineHost.Advance(0.5f);
        Assert.Equal("GO_TO_REVEALING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BakeALockedOvenTappedInTheMenuIsNotChosenAndTheMenuStaysOpen()
    {
        PushButtonAppliance<ImprovedOven>("ImprovedOven");
        Open<BakeRecipeStep>("Cupcake");

        TapInApplianceMenu("ImprovedOven"); // not bought

        Assert.Equal(RecipeStepView<RecipeStep>.APPLIANCE_MENU_ACTION, FlowManager.Instance.LastAction);
        Assert.IsType<ApplianceMenu>(FlowManager.Instance.CurrentView);
        Assert.False(RecipeManager.Instance.Recipe.SelectedAppliances.ContainsKey("Oven"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<Oven>());
    }

    // ---- Freeze

    [Fact]
    public void FreezeTappingToKeepTheMeterInTheOkBandFreezesAndMovesOn()
    {
        Vector3 button = PushButtonAppliance<Freezer>("Freezer", tap: true);
        Open<FreezeRecipeStep>("Kebabs");
        Transform needle = CurrentView<FreezeStepView>().SelectedFreezer.transform.Find("Meter/Needle");

        // The player taps again whenever the needle (0 to 100) nears the bottom of the OK band (50).
        for (float t = 0f; t < 4f && Actions.Last() == "GO_TO_FREEZE_RECIPE_STEP"; t += EngineHost.DefaultDeltaTime)
        {
            if (needle.position.y < 45f)
            {
                Tap(button);
            }
            EngineHost.Frame();
        }

        Assert.Equal("GO_TO_ASSEMBLING_RECIPE_STEP", Actions.Last());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)] // without a flash animation the freezer is reset at once
    public void FreezeTappingTooFastOverfreezesAndTheFreezerIsReset(bool flash)
    {
        Vector3 button = PushButtonAppliance<Freezer>("Freezer", tap: true);
        Open<FreezeRecipeStep>("Kebabs");
        FreezeStepView view = CurrentView<FreezeStepView>();
        if (flash)
        {
            view.m_FlashAnimation = view.gameObject.AddComponent<BakingFlash>();
        }
        UIButton freezerButton = view.SelectedFreezer.GetComponentInChildren<UIButton>();

        for (int i = 0; i < 10; i++)
        {
            Tap(button); // ten taps in half a second fill the meter
        }
        EngineHost.Advance(0.5f);

        Assert.False(freezerButton.m_IsEnabled);
        EngineHost.Advance(2f);
        Assert.True(freezerButton.m_IsEnabled);
        Assert.Equal("GO_TO_FREEZE_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void FreezeTappingJustPastTheOkBandDrainsBackInsteadOfFailingAtOnce()
    {
        Vector3 button = PushButtonAppliance<Freezer>("Freezer", tap: true);
        Open<FreezeRecipeStep>("Kebabs");
        UIButton freezerButton = CurrentView<FreezeStepView>().SelectedFreezer.GetComponentInChildren<UIButton>();

        for (int i = 0; i < 4; i++)
        {
            Tap(button); // four quick taps: about 0.9, in the failing band but short of full
        }
        EngineHost.Advance(1f);

        Assert.True(freezerButton.m_IsEnabled);
        Assert.Equal("GO_TO_FREEZE_RECIPE_STEP", Actions.Last());
    }

    // ---- Boiling

    [Fact]
    public void BoilingHoldingTheBoilerButtonIntoItsOkBandBoilsAndMovesOn()
    {
        Vector3 button = PushButtonAppliance<Boiler>("Boiler");
        Open<BoilingRecipeStep>("Soup");

        Hold(button, 2.8f);
        EngineHost.Advance(0.5f);

        Assert.Equal("GO_TO_BLEND_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BoilingHasAHigherOkBandAndFailingResetsTheBoilerASecondLater()
    {
        Vector3 button = PushButtonAppliance<Boiler>("Boiler");
        Open<BoilingRecipeStep>("Soup");
        UIButton boilerButton = CurrentView<BoilingStepView>().Boiler.GetComponentInChildren<UIButton>();

        Hold(button, 2.2f); // 0.55: in the oven's OK band, under the boiler's
        EngineHost.Advance(3f);
        Assert.True(boilerButton.m_IsEnabled);

        Hold(button, 3.4f); // 0.85: past the boiler's OK band
        Assert.False(boilerButton.m_IsEnabled);
        EngineHost.Advance(1.2f);
        Assert.True(boilerButton.m_IsEnabled);
        Assert.Equal("GO_TO_BOILING_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BoilingHeldPastTheOkBandTellsTheListenersOfAFailNotASuccess()
    {
        Vector3 button = PushButtonAppliance<Boiler>("Boiler");
        Open<BoilingRecipeStep>("Soup");
        EventRecorder events = Child(Views["BoilingStepView"].gameObject, "Listener").AddComponent<EventRecorder>();

        Hold(button, 3.4f); // 0.85: past the boiler's OK band

        Assert.Contains(BoilingStepView.EVENT_BOILER_FAIL, events.Events);
        Assert.DoesNotContain(BoilingStepView.EVENT_BOILER_SUCCESS, events.Events);
    }

    [Fact]
    public void BoilingTakesTheBoughtBoilerChosenInTheSelectionStep()
    {
        InAppStore.Instance.SetPurchasedForTest("UnlockAllKitchenTools"); // the improved boiler is bought
        PushButtonAppliance<Boiler>("Boiler");
        PushButtonAppliance<Boiler>("ImprovedBoiler");
        PlainViewsExcept("LunchboxApplianceSelectionStepView", "BoilingStepView", "ApplianceMenu");
        OpenStep<LunchboxApplianceSelectionRecipeStep>("Soup");

        TapInApplianceMenu("ImprovedBoiler");
        EngineHost.RunFrames(3);

        Assert.Equal("GO_TO_BOILING_RECIPE_STEP", Actions.Last());
        Assert.Equal("ImprovedBoiler", CurrentView<BoilingStepView>().Boiler.ItemID);
    }

    // ---- Blend

    [Fact]
    public void BlendCrankingTheManualBlenderLongEnoughBlendsAndFinishes()
    {
        ManualBlender blender = OpenBlend<ManualBlender>();

        Crank(blender, 8f); // the manual blender blends in 7 seconds of full-speed cranking

        EngineHost.Advance(0.5f);
        Assert.Equal("GO_TO_THERMOS_SELECTION_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BlendHoldingTheAutomaticBlenderButtonLongEnoughBlendsAndFinishes()
    {
        InAppStore.Instance.SetPurchasedForTest("UnlockAllKitchenTools"); // the automatic blender is bought
        AutomaticBlender blender = OpenBlend<AutomaticBlender>();

        Hold(blender.m_BlendingButton.transform.position, 5.5f); // 4.5 seconds at full speed

        EngineHost.Advance(0.5f);
        Assert.Equal("GO_TO_THERMOS_SELECTION_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BlendStoppedEarlyWaitsAndBlendingPastTheTimeOutFailsAndStartsOver()
    {
        InAppStore.Instance.SetPurchasedForTest("UnlockAllKitchenTools");
        AutomaticBlender blender = OpenBlend<AutomaticBlender>();
        EventRecorder events = Child(Views["BlendStepView"].gameObject, "Listener").AddComponent<EventRecorder>();
        Vector3 button = blender.m_BlendingButton.transform.position;

        Hold(button, 2f); // short of its 4.5 seconds: stopped, the blend time kept
        Assert.Equal(BlenderBase.eState.STOPPED, blender.CurrentState);
        Assert.True(blender.m_BlendTimer > 1f);

        Hold(button, 8f); // past the 8 seconds of blending the automatic blender allows
        Assert.Contains(BlendStepView.BLEND_FAILED_EVENT, events.Events);
        Assert.Equal(BlenderBase.eState.STOPPED, blender.CurrentState);
        Assert.True(blender.m_BlendTimer < 2f);
        Assert.Equal("CLOSE", Actions.Last());

        Hold(button, 5.5f);
        EngineHost.Advance(0.5f);
        Assert.Equal(BlenderBase.eState.SUCCESS, blender.CurrentState);
        Assert.Contains(BlendStepView.BLEND_SUCCESS_EVENT, events.Events);
        Assert.Equal("GO_TO_THERMOS_SELECTION_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    [Fact]
    public void BlendWithAJugThatHasOnlyAStartClipBlendsAndFinishes()
    {
        ManualBlender blender = OpenBlend<ManualBlender>(jug =>
        {
            Animation animation = Child(jug.gameObject, "Blades").AddComponent<Animation>();
            AddClip(animation, "Start", 0.5f);
            SetField(jug, "m_BlenderAnimation", animation);
            SetField(jug, "m_BlenderStartAnimationName", "Start");
        });

        Crank(blender, 8f);

        EngineHost.Advance(0.5f);
        Assert.Equal("GO_TO_THERMOS_SELECTION_BOWL_TRANSFER_RECIPE_STEP", Actions.Last());
    }

    // Opens the soup's blend step with that blender picked; the jug and lid are mounted on it.
    private T OpenBlend<T>(Action<BlenderContentController> jug = null) where T : BlenderBase
    {
        BlenderContentController controller = Blender();
        if (jug != null)
        {
            jug(controller);
        }
        BlenderBasePrefab<T>(typeof(T).Name);
        GameObject view = Views["BlendStepView"].gameObject;
        SetField(Child(view, "SceneSetup").AddComponent<BlendSceneSetup>(), "m_BowlAnchor", Child(view, "BowlAnchor", new Vector3(-300f, 0f, 0f)).transform);
        SetField(view.GetComponent<BlendStepView>(), "m_BlenderBaseAnchor", Child(view, "BaseAnchor", new Vector3(0f, -150f, 0f)).transform);
        Open<BlendRecipeStep>("Soup");
        ChooseAppliance(typeof(T).Name);
        EngineHost.Advance(4f); // the base slides in, the jug and then the lid go onto it
        T blender = UnityEngine.Object.FindObjectOfType<T>();
        Assert.True(blender.IsEnabled);
        return blender;
    }

    // A finger put on the crank's handle, turned clockwise around its centre (two turns a second)
    // for that long, and lifted.
    private static void Crank(ManualBlender blender, float seconds)
    {
        Vector3 centre = blender.m_CrankingBehaviour.m_CenterPositionAnchor.position;
        Vector3 arm = blender.m_CrankingBehaviour.transform.position - centre;
        Vector3 at = centre + arm;
        EngineHost.Touch(Screen(at), TouchPhase.Began);
        EngineHost.Frame();
        for (float t = 0f; t < seconds; t += EngineHost.DefaultDeltaTime)
        {
            at = centre + Quaternion.Euler(0f, 0f, -720f * t) * arm;
            EngineHost.Touch(Screen(at), TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.Touch(Screen(at), TouchPhase.Ended);
        EngineHost.RunFrames(2);
    }

    // The soup's blender jug: a bowl whose content controller drives the blend.
    private static BlenderContentController Blender()
    {
        GameObject root = InactiveObject("Blender");
        Sprite(root, new Vector3(150f, 200f, 1f));
        BlenderContentController controller = root.AddComponent<BlenderContentController>();
        SetField(controller, "m_BlenderLayerController", root.AddComponent<BlenderLayerController>());
        controller.m_BowlContents.Add(Child(root, "Content").AddComponent<BowlContent>());
        EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + "Bowl/Blender", root);
        return controller;
    }

    // A blender base: the anchors the jug and its lid go to, and its control (the crank's handle, or
    // the button) with a collider.
    private static void BlenderBasePrefab<T>(string name) where T : BlenderBase
    {
        GameObject root = InactiveObject(name);
        T blender = root.AddComponent<T>();
        Sprite(root, new Vector3(250f, 200f, 1f));
        blender.m_BlenderAnchor = Child(root, "BlenderAnchor", new Vector3(0f, 100f, 0f)).transform;
        blender.m_CapAnchor = Child(root, "CapAnchor", new Vector3(0f, 250f, 0f)).transform;
        blender.m_BlenderCap = Child(root, "Cap");
        GameObject control = Child(root, "Control", new Vector3(150f, 0f, 0f));
        control.AddComponent<BoxCollider>().size = new Vector3(60f, 60f, 1f);
        ManualBlender manual = blender as ManualBlender;
        if (manual != null)
        {
            manual.m_CrankingBehaviour = control.AddComponent<CrankingBehaviour>();
            manual.m_CrankingBehaviour.m_CenterPositionAnchor = root.transform;
            SetField(manual, "m_SubjectsList", new List<Subject> { manual.m_CrankingBehaviour });
        }
        AutomaticBlender automatic = blender as AutomaticBlender;
        if (automatic != null)
        {
            automatic.m_BlendingButton = control.AddComponent<UIButton>();
        }
        EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + name, root);
    }

    // ---- helpers

    // Walks the recipe to the step through the flow; the screens of the steps before it are passed
    // with plain views (they are played by their own tests). The step's screen and the appliance
    // menu stay.
    private TStep Open<TStep>(string recipe) where TStep : RecipeStep
    {
        Dictionary<string, string> flow = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(EngineHost.ResourcesRoot, "Flow.xml")).Root
            .Elements("action").Where(a => a.Attribute("view") != null).ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("view"));
        string[] keep = { flow["GO_TO_" + BakingEnums.AssetNameToEnum(typeof(TStep).Name)], flow[RecipeStepView<RecipeStep>.APPLIANCE_MENU_ACTION] };
        PlainViewsExcept(keep);
        return OpenStep<TStep>(recipe);
    }

    // Picks that appliance in the appliance menu the step opens once its items are in: a tap on its
    // button.
    private static void ChooseAppliance(string appliance)
    {
        TapInApplianceMenu(appliance);
        Assert.Equal("CLOSE", FlowManager.Instance.LastAction);
    }

    // Taps that appliance's button in the appliance menu, once the step has opened it.
    private static void TapInApplianceMenu(string appliance)
    {
        for (int i = 0; i < 300 && FlowManager.Instance.LastAction != RecipeStepView<RecipeStep>.APPLIANCE_MENU_ACTION; i++)
        {
            EngineHost.Frame();
        }
        ApplianceButton button = UnityEngine.Object.FindObjectsOfType<ApplianceButton>().Single(b => b.m_ApplianceName == appliance);
        Tap(button.transform.position);
    }

    // A finger on the world point for that long, then lifted there.
    private static void Hold(Vector3 world, float seconds)
    {
        EngineHost.Touch(Screen(world), TouchPhase.Began);
        EngineHost.Advance(seconds);
        EngineHost.Touch(Screen(world), TouchPhase.Ended);
        EngineHost.RunFrames(2);
    }

    // The push-button appliance prefab (oven, freezer, boiler): its meter, its button (a collider at
    // the returned world point), and the space and anchor the food sits on.
    private static Vector3 PushButtonAppliance<T>(string name, bool tap = false) where T : PushButtonApplianceTool
    {
        GameObject root = InactiveObject(name);
        T tool = root.AddComponent<T>();
        Type mechanic = typeof(PushButtonApplianceTool).GetField("m_Mechanic", BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
        SetField(tool, "m_Mechanic", Enum.Parse(mechanic, tap ? "TAP" : "HOLD"));
        GameObject meterObject = Child(root, "Meter");
        PushButtonApplianceToolMeter meter = meterObject.AddComponent<PushButtonApplianceToolMeter>();
        SetField(meter, "m_Needle", Child(meterObject, "Needle").transform);
        SetField(meter, "m_MinAnchor", Child(meterObject, "Min").transform);
        SetField(meter, "m_MaxAnchor", Child(meterObject, "Max", new Vector3(0f, 100f, 0f)).transform);
        GameObject buttonObject = Child(root, "Button", new Vector3(300f, -200f, 0f));
        buttonObject.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        UIButton button = buttonObject.AddComponent<UIButton>();
        BoxCollider space = Child(root, "DessertSpace").AddComponent<BoxCollider>();
        space.size = new Vector3(400f, 300f, 1f);
        SetField(tool, "m_Meter", meter);
        SetField(tool, "m_ActivationButton", button);
        SetField(tool, "m_DessertSpace", space);
        SetField(tool, "m_DessertAnchor", Child(root, "DessertAnchor").transform);
        if (tool is Boiler)
        {
            SetField(tool, "m_Hint", Child(root, "Hint").AddComponent<HintAnimation>());
        }
        EngineHost.AddResource(RecipeAssetsLoader.PREFAB_ROOT + name, root);
        return buttonObject.transform.position;
    }

    // A step listener on the screen: the events the step sends.
    private class EventRecorder : RecipeStepListener
    {
        public readonly List<string> Events = new List<string>();

        public override void OnRecipeStepEvent<T>(RecipeStepView<T> stepView, T recipeStep, string eventName, object parameter = null)
        {
            Events.Add(eventName);
        }
    }

    // ---- prefab building: what the editor saves with a prefab

    // The item's picture: a renderer of that size on a child.
    private static GameObject Sprite(GameObject item, Vector3 size)
    {
        GameObject sprite = Child(item, "Sprite");
        sprite.transform.localScale = size;
        sprite.AddComponent<MeshRenderer>();
        return sprite;
    }
}
