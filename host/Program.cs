// The start: does the engine's part and opens the game as its first scene would (the managers, the views a scene
// holds, the flow's first action, the frame loop). Given a recipe name it loads that recipe and walks its steps,
// printing each flow action and the view that answers it. With none, it runs the opening flow (the school yard,
// then the cafeteria) until the main menu waits for a recipe card, printing each flow action and each state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        Context yard = SchoolYardScene.Build().Context;
        Context cafeteria = CafeteriaScene.Build().Context;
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
