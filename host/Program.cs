// The start: does the engine's part and opens the game as its first scene would (the managers, the views a scene
// holds, the flow's first action, the frame loop). Given a recipe name it loads that recipe and walks its steps,
// printing each flow action and the view that answers it. With none, it runs the opening flow (the school yard,
// then the cafeteria) until the main menu waits for a recipe card, printing each flow action and each state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

public static class Program
{
    // Game time a step may wait for the player before the start plays "Next" for them.
    private const float PLAYER_WAIT = 3f;

    // The opening flow's frame time, and the game time it may take to reach the main menu.
    private const float FRAME = 1f / 30f;
    private const float OPENING_TIME_LIMIT = 60f;

    public static int Main(string[] args)
    {
        EngineHost.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LunchboxGame");
        EngineHost.Reset();
        BuildScene();
        // The game's start creates each recipe's dynamic order (challenge).
        DynamicOrderManager.Instance.Initialize();
        FlowManager flow = FlowManager.Instance;
        flow.ActionTriggered += (action, parameters) => Console.WriteLine(Describe(action, parameters, flow));

        try
        {
            if (args.Length > 0)
            {
                WalkRecipe(args[0]);
            }
            else if (!RunOpeningFlow())
            {
                return 1;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("stops: " + e.GetType().Name + ": " + e.Message);
            Console.WriteLine("  " + e.StackTrace.Split('\n')[0].Trim());
            return 1;
        }
        return 0;
    }

    // The main camera and one object per view of the flow table, as the scenes would hold them.
    private static void BuildScene()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5f;

        XDocument table = XDocument.Load(Path.Combine(EngineHost.ResourcesRoot, "Flow.xml"));
        HashSet<string> keys = new HashSet<string>(table.Root.Elements("action").Select(a => (string)a.Attribute("view")).Where(k => k != null));
        foreach (string key in keys)
        {
            Type type = typeof(RecipeManager).Assembly.GetType(key);
            if (type != null && typeof(View).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(key);
                go.SetActive(false);
                FlowManager.Instance.RegisterView(key, (View)go.AddComponent(type));
            }
        }
    }

    private static void WalkRecipe(string recipeName)
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(recipeName);
        if (manager.Recipe == null || manager.Recipe.NbRecipeSteps == 0)
        {
            Console.WriteLine("no recipe named " + recipeName);
            return;
        }
        while (FlowManager.Instance.LastAction != "GO_TO_MAIN_MENU")
        {
            RecipeStep step = manager.GetCurrentRecipeStep();
            EngineHost.Advance(PLAYER_WAIT);
            if (manager.GetCurrentRecipeStep() == step && FlowManager.Instance.LastAction != "GO_TO_MAIN_MENU")
            {
                Console.WriteLine("  (waits for the player; the start presses Next)");
                manager.GoToNextStep();
            }
        }
        EngineHost.Advance(1f);
    }

    // The game as it opens: the school yard (intro, the children enter the school) and then the
    // cafeteria, until the main menu waits for the player to pick a recipe card.
    private static bool RunOpeningFlow()
    {
        Context yard = BuildSchoolYard();
        Context cafeteria = BuildCafeteria();
        float time = 0f;
        foreach (Context context in new[] { yard, cafeteria })
        {
            string scene = context.GetType().Name;
            context.StateBegun += state => Console.WriteLine(string.Format("  {0:0.0}s {1}: {2}", time, scene, state.StateId));
        }

        FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");
        for (; time < OPENING_TIME_LIMIT; time += FRAME)
        {
            EngineHost.Frame(FRAME);
            if (cafeteria.CurrentState != null && cafeteria.CurrentState.StateId == eCafeteriaStateId.RECIPECARDSELECTION_STATE.ToString())
            {
                Console.WriteLine("the main menu waits for a recipe card");
                return true;
            }
        }
        Console.WriteLine("the main menu did not open within " + OPENING_TIME_LIMIT + " s");
        return false;
    }

    // The school yard scene: the view, its context with the yard's characters and scenery, and its
    // states. Clips have the lengths the states wait on; there is no art.
    private static Context BuildSchoolYard()
    {
        // The intro plays its music once, then loops the menu music.
        AudioClip intro = new AudioClip();
        intro.length = 12f;
        EngineHost.AddResource("Audio/Music/SELNEREN_Music_Intro", intro);
        EngineHost.AddResource("Audio/Music/Music_MM_Music", new AudioClip());

        GameObject root = new GameObject("SCHOOL_YARD");
        root.SetActive(false);
        SchoolYardView view = root.AddComponent<SchoolYardView>();
        GameObject context = Child(root, "Context", Vector3.zero);
        SchoolYardContext yard = context.AddComponent<SchoolYardContext>();

        HKAnimator norleRia = Animator<HKAnimator>(Child(context, "NorleRia", Vector3.zero), Clip("HKenterSchool", 2f), Clip("sit on bench with lunchbox", 2f));
        SetField(yard, "m_NorleRia", norleRia);
        SetField(yard, "m_LunchBoxHandAnchor", Child(norleRia.gameObject, "Hand", Vector3.zero).transform);
        SetField(yard, "m_JoeyRatAnimation", Animator<HKAnimator>(Child(context, "JoeyRat", Vector3.zero)));
        SetField(yard, "m_Bus", Animator<SchoolYardContext.SchoolBus>(Child(context, "Bus", Vector3.zero), Clip("bus", 3f)));
        // The clock's minute hand turns a full circle in a second.
        SchoolYardContext.SchoolClock clock = Child(context, "MinuteHand", Vector3.zero).AddComponent<SchoolYardContext.SchoolClock>();
        SetField(clock, "m_RotationAngle", 360f);
        SetField(clock, "m_UseFixedTime", true);
        SetField(clock, "m_AnimationTime", 1f);
        SetField(yard, "m_Clock", clock);
        GameObject sky = Child(context, "Sky", Vector3.zero);
        sky.AddComponent<MeshRenderer>();
        SetField(yard, "m_SkyRenderer", sky);
        SetField(yard, "m_FirstSkyLevel", Child(sky, "Clouds1", Vector3.zero));
        SetField(yard, "m_SecondSkyLevel", Child(sky, "Clouds2", Vector3.zero));
        GameObject overlay = Child(context, "EatingOverlay", Vector3.zero);
        overlay.AddComponent<MeshRenderer>();
        overlay.SetActive(false);
        SetField(yard, "m_EatingBackgroundOverlay", overlay);
        SetField(yard, "m_LunchBoxBenchAnchor", Child(context, "Bench", Vector3.zero));
        SetField(yard, "m_LunchBoxShapeAnchor", Child(context, "LunchboxZoom", Vector3.zero).transform);

        YardState<SchoolYardEnterState>(context, eSchoolYardStateId.ENTER_STATE);
        YardState<SchoolYardIntroState>(context, eSchoolYardStateId.INTRO_STATE);
        SchoolYardEnterSchoolState enterSchool = YardState<SchoolYardEnterSchoolState>(context, eSchoolYardStateId.ENTERSCHOOL_STATE);
        SetField(enterSchool, "m_Bell", Animator<HKAnimator>(Child(context, "Bell", Vector3.zero), Clip("ring", 2f)));
        SchoolYardLunchboxOpeningState opening = YardState<SchoolYardLunchboxOpeningState>(context, eSchoolYardStateId.LUNCHBOXOPENING_STATE);
        SetField(opening, "m_AnimationEventName", "sit on bench with lunchbox");
        SetField(opening, "m_AnimationEventFireTime", 1f);
        YardState<SchoolYardEatingState>(context, eSchoolYardStateId.EATING_STATE);

        root.SetActive(true);
        FlowManager.Instance.RegisterView("SCHOOL_YARD", view);
        return yard;
    }

    // The cafeteria scene (MAIN_MENU): the view, its context with the states under it, the
    // character's animator, the thought bubble, the recipe cards on their table and the zoom targets.
    private static Context BuildCafeteria()
    {
        GameObject root = new GameObject("MAIN_MENU");
        root.SetActive(false);
        CafeteriaView view = root.AddComponent<CafeteriaView>();
        SetField(view, "m_FoodObjects", Child(root, "FoodObjects", Vector3.zero));
        SetField(view, "m_Window", Child(root, "Window", Vector3.zero));

        GameObject context = Child(root, "Context", Vector3.zero);
        CafeteriaContext cafeteria = context.AddComponent<CafeteriaContext>();
        view.m_Context = cafeteria;
        cafeteria.m_Animation = Animator<HKAnimator>(context, Clip("WalkIn", 1f), Clip("idle_zoom", 1f), Clip("GrabLunchAndGo", 2f));
        GameObject bubble = Child(context, "ThoughtBubble", Vector3.zero);
        SpecialOrderToughtBubble thoughtBubble = bubble.AddComponent<SpecialOrderToughtBubble>();
        SetField(thoughtBubble, "m_ItemRewardAnchors", new List<GameObject> { Child(bubble, "OneRequest", Vector3.zero), Child(bubble, "TwoRequests", Vector3.zero) });
        SetField(cafeteria, "m_ToughtBubble", thoughtBubble);

        GameObject table = Child(root, "CardTable", Vector3.zero);
        GameObject counter = Child(root, "Counter", new Vector3(0f, -20f, 0f));
        CafeteriaEnterState enter = CafeteriaState<CafeteriaEnterState>(context, eCafeteriaStateId.ENTER_STATE);
        SetField(enter, "m_ZoomLocation", table.transform);
        SetField(enter, "m_Size", 5f);
        CafeteriaState<CafeteriaEnterFromClassroomState>(context, eCafeteriaStateId.ENTERFROMCLASSROOM_STATE);
        CafeteriaZoom zoom = CafeteriaState<CafeteriaZoom>(context, eCafeteriaStateId.ZOOM_STATE);
        Renderer blur = Child(root, "Blur", Vector3.zero).AddComponent<MeshRenderer>();
        zoom.m_ZoomTargets.Add(ZoomTarget("Selection", table.transform, 5f, eCafeteriaStateId.RECIPECARDSELECTION_STATE, blur));
        zoom.m_ZoomTargets.Add(ZoomTarget("Done", counter.transform, 3f, eCafeteriaStateId.REQUIREMENTREVEAL_STATE, blur));

        CafeteriaRecipeCardSelectionState cards = CafeteriaState<CafeteriaRecipeCardSelectionState>(context, eCafeteriaStateId.RECIPECARDSELECTION_STATE);
        string[] recipes = { GameConstants.SANDWICH_RECIPE_NAME, GameConstants.KEBAB_RECIPE_NAME, GameConstants.CUPCAKE_RECIPE_NAME, GameConstants.SOUP_RECIPE_NAME };
        string[] fields = { "m_SandwichButton", "m_KebabsButton", "m_CupcakeButton", "m_SoupButton" };
        for (int i = 0; i < recipes.Length; i++)
        {
            GameObject card = Child(cards.gameObject, recipes[i] + "Card", new Vector3(-3f + 2f * i, 0f, 0f));
            card.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1f);
            RecipeCardButton button = card.AddComponent<RecipeCardButton>();
            button.m_RecipeName = recipes[i];
            card.AddComponent<RecipeCardButtonTelemetry>();
            Animation plate = Child(card, "Plate", card.transform.position).AddComponent<Animation>();
            plate.AddClip(Clip("Stop", 0.1f), "Stop");
            plate.AddClip(Clip("PlateHover", 1f), "PlateHover");
            SetField(cards, fields[i], button);
        }
        GameObject menu = Child(root, "MainMenuUI", Vector3.zero);
        MainMenuUIController controller = menu.AddComponent<MainMenuUIController>();
        SetField(controller, "m_Panels", new List<UIPanel> { Child(menu, "Panel", Vector3.zero).AddComponent<UIPanel>() });
        SetField(cards, "m_MainMenuUIController", controller);

        CafeteriaState<CafeteriaRequirementRevealState>(context, eCafeteriaStateId.REQUIREMENTREVEAL_STATE);
        CafeteriaState<CafeteriaEmptyState>(context, eCafeteriaStateId.EMPTY_STATE);
        GrabLunchboxState grab = CafeteriaState<GrabLunchboxState>(context, eCafeteriaStateId.GRABLUNCHBOX_STATE);
        GameObject hand = Child(context, "HandAnchor", Vector3.zero);
        SetField(grab, "m_CounterAnchor", Child(counter, "CounterAnchor", Vector3.zero));
        SetField(grab, "m_LunchboxAnchor", hand);
        SetField(grab, "m_ArmAnchor", hand);
        CafeteriaState<CafeteriaExitState>(context, eCafeteriaStateId.EXIT_STATE);

        root.SetActive(true);
        FlowManager.Instance.RegisterView("MAIN_MENU", view);
        return cafeteria;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    private static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    // An animator of the studio's kind on the object, playing an Animation with these clips.
    private static T Animator<T>(GameObject go, params AnimationClip[] clips) where T : HKAnimator
    {
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        foreach (AnimationClip clip in clips)
        {
            animation.AddClip(clip, clip.name);
        }
        T animator = go.AddComponent<T>();
        SetField(animator, "m_Animation", animation);
        return animator;
    }

    private static T YardState<T>(GameObject context, eSchoolYardStateId id) where T : SchoolYardState
    {
        GameObject go = new GameObject(id.ToString());
        go.SetActive(false);
        go.transform.parent = context.transform;
        T state = go.AddComponent<T>();
        state.m_SchoolYardStateId = id;
        go.SetActive(true);
        return state;
    }

    private static T CafeteriaState<T>(GameObject context, eCafeteriaStateId id) where T : CafeteriaState
    {
        GameObject go = new GameObject(id.ToString());
        go.SetActive(false);
        go.transform.parent = context.transform;
        T state = go.AddComponent<T>();
        state.m_CafeteriaStateId = id;
        go.SetActive(true);
        return state;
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

    // Sets a field the scene would have wired in the editor (private ones included).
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

    private static string Describe(string action, Dictionary<string, object> parameters, FlowManager flow)
    {
        string text = action;
        object step;
        if (parameters != null && parameters.TryGetValue("STEP", out step) && step is RecipeStep)
        {
            text += " [" + ((RecipeStep)step).StepNickName + "]";
        }
        foreach (KeyValuePair<string, object> parameter in parameters ?? new Dictionary<string, object>())
        {
            if (parameter.Key != "STEP")
            {
                text += " " + parameter.Key + "=" + parameter.Value;
            }
        }
        View view = flow.CurrentView;
        return text + " -> " + (view != null ? view.GetType().Name : "no view (" + flow.CurrentViewKey + ")");
    }
}
