// The scenes of the game's opening, built in code as the editor wires them (scenes are engine assets: their objects
// are not written): the school yard and the cafeteria. The start opens them; the tests of the school yard and the
// cafeteria play them and look at their parts. Clips have the lengths the states wait on; there is no art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static SceneWiring;

// The school yard (view key SCHOOL_YARD): the view, its context with the yard's characters and scenery, and
// the states under it.
public sealed class SchoolYardScene
{
    public SchoolYardContext Context;
    public Animation NorleRia;
    public Animation Bus;
    public Animation Bell;
    public GameObject JoeyRat;
    public Transform Clock;
    public Renderer Sky;
    public Transform Hand;
    public GameObject Bench;
    public GameObject Overlay;
    // The states begun, in order.
    public readonly List<string> States = new List<string>();

    public string StateId
    {
        get { return Context.CurrentState == null ? null : Context.CurrentState.StateId; }
    }

    public static SchoolYardScene Build()
    {
        SchoolYardScene y = new SchoolYardScene();
        // The intro plays its music once, then loops the menu music.
        AudioClip intro = new AudioClip();
        intro.length = 12f;
        EngineHost.AddResource("Audio/Music/SELNEREN_Music_Intro", intro);
        EngineHost.AddResource("Audio/Music/Music_MM_Music", new AudioClip());

        GameObject root = new GameObject("SCHOOL_YARD");
        root.SetActive(false);
        SchoolYardView view = root.AddComponent<SchoolYardView>();
        SceneLoader.Add(view, scene => Load(y, scene, view));
        Load(y, root, view);
        root.SetActive(true);
        FlowManager.Instance.RegisterView("SCHOOL_YARD", view);
        return y;
    }

    // The yard's objects under root (not active: nothing wakes up before it is wired), wired to the view.
    private static void Load(SchoolYardScene y, GameObject root, SchoolYardView view)
    {
        GameObject context = Child(root, "Context", Vector3.zero);
        y.Context = context.AddComponent<SchoolYardContext>();
        SetField(view, "m_Context", y.Context);
        y.Context.StateBegun += state => y.States.Add(state.StateId);

        HKAnimator norleRia = Animator<HKAnimator>(Child(context, "NorleRia", Vector3.zero), Clip("HKenterSchool", 2f), Clip("sit on bench with lunchbox", 2f));
        y.NorleRia = norleRia.GetComponent<Animation>();
        SetField(y.Context, "m_NorleRia", norleRia);
        y.Hand = Child(norleRia.gameObject, "Hand", new Vector3(-2f, 1f, 0f)).transform;
        SetField(y.Context, "m_LunchBoxHandAnchor", y.Hand);
        HKAnimator joey = Animator<HKAnimator>(Child(context, "JoeyRat", Vector3.zero));
        y.JoeyRat = joey.gameObject;
        SetField(y.Context, "m_JoeyRatAnimation", joey);
        SchoolYardContext.SchoolBus bus = Animator<SchoolYardContext.SchoolBus>(Child(context, "Bus", Vector3.zero), Clip("bus", 3f));
        y.Bus = bus.GetComponent<Animation>();
        SetField(y.Context, "m_Bus", bus);
        // The clock's minute hand turns a full circle in a second.
        SchoolYardContext.SchoolClock clock = Child(context, "MinuteHand", Vector3.zero).AddComponent<SchoolYardContext.SchoolClock>();
        SetField(clock, "m_RotationAngle", 360f);
        SetField(clock, "m_UseFixedTime", true);
        SetField(clock, "m_AnimationTime", 1f);
        y.Clock = clock.transform;
        SetField(y.Context, "m_Clock", clock);
        GameObject sky = Child(context, "Sky", Vector3.zero);
        y.Sky = sky.AddComponent<MeshRenderer>();
        SetField(y.Context, "m_SkyRenderer", sky);
        SetField(y.Context, "m_FirstSkyLevel", Child(sky, "Clouds1", new Vector3(0f, 100f, 0f)));
        SetField(y.Context, "m_SecondSkyLevel", Child(sky, "Clouds2", new Vector3(0f, 200f, 0f)));
        y.Overlay = Child(context, "EatingOverlay", Vector3.zero);
        y.Overlay.AddComponent<MeshRenderer>();
        y.Overlay.SetActive(false);
        SetField(y.Context, "m_EatingBackgroundOverlay", y.Overlay);
        y.Bench = Child(context, "Bench", new Vector3(3f, -2f, 0f));
        SetField(y.Context, "m_LunchBoxBenchAnchor", y.Bench);
        SetField(y.Context, "m_LunchBoxShapeAnchor", Child(context, "LunchboxZoom", Vector3.zero).transform);

        State<SchoolYardEnterState>(context, eSchoolYardStateId.ENTER_STATE);
        State<SchoolYardIntroState>(context, eSchoolYardStateId.INTRO_STATE);
        SchoolYardEnterSchoolState enterSchool = State<SchoolYardEnterSchoolState>(context, eSchoolYardStateId.ENTERSCHOOL_STATE);
        HKAnimator bell = Animator<HKAnimator>(Child(context, "Bell", Vector3.zero), Clip("ring", 2f));
        y.Bell = bell.GetComponent<Animation>();
        SetField(enterSchool, "m_Bell", bell);
        SchoolYardLunchboxOpeningState opening = State<SchoolYardLunchboxOpeningState>(context, eSchoolYardStateId.LUNCHBOXOPENING_STATE);
        SetField(opening, "m_AnimationEventName", "sit on bench with lunchbox");
        SetField(opening, "m_AnimationEventFireTime", 1f);
        State<SchoolYardEatingState>(context, eSchoolYardStateId.EATING_STATE);
    }

    private static T State<T>(GameObject context, eSchoolYardStateId id) where T : SchoolYardState
    {
        return StateObject<T>(context, id.ToString(), state => state.m_SchoolYardStateId = id);
    }
}

// The cafeteria (MAIN_MENU): the view, its context with the states under it, the character's animator, the
// thought bubble, the recipe cards under the card state and the zoom targets.
public sealed class CafeteriaScene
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

    public static CafeteriaScene Build()
    {
        CafeteriaScene c = new CafeteriaScene();
        GameObject root = new GameObject("MAIN_MENU");
        root.SetActive(false);
        c.View = root.AddComponent<CafeteriaView>();
        SceneLoader.Add(c.View, scene => Load(c, scene));
        Load(c, root);
        root.SetActive(true);
        FlowManager.Instance.RegisterView("MAIN_MENU", c.View);
        return c;
    }

    // The cafeteria's objects under root (not active: nothing wakes up before it is wired), wired to the view.
    private static void Load(CafeteriaScene c, GameObject root)
    {
        // The view's locks are those of its scene, which holds none.
        c.View.m_LockedMenuItems.Clear();
        c.Food = Child(root, "FoodObjects", Vector3.zero);
        c.Window = Child(root, "Window", Vector3.zero);
        SetField(c.View, "m_FoodObjects", c.Food);
        SetField(c.View, "m_Window", c.Window);

        GameObject context = Child(root, "Context", Vector3.zero);
        c.Context = context.AddComponent<CafeteriaContext>();
        c.View.m_Context = c.Context;
        c.Context.m_Animation = Animator<HKAnimator>(context, Clip("WalkIn", 1f), Clip("idle_zoom", 1f), Clip("GrabLunchAndGo", 2f));
        c.Character = context.GetComponent<Animation>();
        c.Bubble = Child(context, "ThoughtBubble", Vector3.zero);
        SpecialOrderToughtBubble bubble = c.Bubble.AddComponent<SpecialOrderToughtBubble>();
        // The bubble's layouts for one and for two requests (the orders of SpecialOrders.xml have one or two).
        SetField(bubble, "m_ItemRewardAnchors", new List<GameObject> { Child(c.Bubble, "OneRequest", Vector3.zero), Child(c.Bubble, "TwoRequests", Vector3.zero) });
        SetField(c.Context, "m_ToughtBubble", bubble);

        // The card table: the camera's card zoom looks at it (world origin, size 5: the main camera's view).
        GameObject table = Child(root, "CardTable", Vector3.zero);
        GameObject counter = Child(root, "Counter", new Vector3(0f, -20f, 0f));
        CafeteriaEnterState enter = State<CafeteriaEnterState>(context, eCafeteriaStateId.ENTER_STATE);
        SetField(enter, "m_ZoomLocation", table.transform);
        SetField(enter, "m_Size", 5f);
        State<CafeteriaEnterFromClassroomState>(context, eCafeteriaStateId.ENTERFROMCLASSROOM_STATE);
        CafeteriaZoom zoom = State<CafeteriaZoom>(context, eCafeteriaStateId.ZOOM_STATE);
        Renderer blur = Child(root, "Blur", Vector3.zero).AddComponent<MeshRenderer>();
        zoom.m_ZoomTargets.Add(ZoomTarget("Selection", table.transform, 5f, eCafeteriaStateId.RECIPECARDSELECTION_STATE, blur));
        zoom.m_ZoomTargets.Add(ZoomTarget("Done", counter.transform, 3f, eCafeteriaStateId.REQUIREMENTREVEAL_STATE, blur));

        CafeteriaRecipeCardSelectionState cards = State<CafeteriaRecipeCardSelectionState>(context, eCafeteriaStateId.RECIPECARDSELECTION_STATE);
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
            c.Cards[recipes[i]] = button;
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
    }

    private static T State<T>(GameObject context, eCafeteriaStateId id) where T : CafeteriaState
    {
        return StateObject<T>(context, id.ToString(), state => state.m_CafeteriaStateId = id);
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
}

// Unity's scene load, for a view whose scene the start builds in code: each time the flow opens the view again,
// the objects under it go (their OnDestroy runs) and the scene's builder makes them anew, as loading the view's
// scene again would give the game's states fresh objects. It runs as the flow shows the view's object, before
// the view is loaded; the view itself, which the flow holds, stays and is wired to the new objects.
public sealed class SceneLoader : MonoBehaviour
{
    private View m_View;
    private Action<GameObject> m_Load;
    private bool m_Opened;

    // Given the view's object (not active yet) and its scene's builder, which builds under the object it is given.
    public static void Add(View view, Action<GameObject> load)
    {
        SceneLoader loader = view.gameObject.AddComponent<SceneLoader>();
        loader.m_View = view;
        loader.m_Load = load;
    }

    private void OnEnable()
    {
        if (FlowManager.Instance.CurrentView != m_View)
        {
            return;
        }
        if (m_Opened)
        {
            Reload();
        }
        m_Opened = true;
    }

    private void Reload()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        // Built and wired asleep, then woken up under the view.
        GameObject scene = new GameObject(name);
        scene.SetActive(false);
        m_Load(scene);
        while (scene.transform.childCount > 0)
        {
            scene.transform.GetChild(0).parent = transform;
        }
        DestroyImmediate(scene);
    }
}

// What the editor does when it wires a scene.
public static class SceneWiring
{
    // Sets a field the editor would have wired on a scene object or a prefab (private ones and those of base
    // classes included).
    public static void SetField(object target, string name, object value)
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

    // A child object of parent at that world position.
    internal static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    internal static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    // An animator of the studio's kind on the object, playing an Animation with these clips.
    internal static T Animator<T>(GameObject go, params AnimationClip[] clips) where T : HKAnimator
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

    // A state of the context on a child named after its id, given its id before it wakes up.
    public static T StateObject<T>(GameObject context, string name, Action<T> giveId) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = context.transform;
        T state = go.AddComponent<T>();
        giveId(state);
        go.SetActive(true);
        return state;
    }
}
