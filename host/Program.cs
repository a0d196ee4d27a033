// The start: does the engine's part and opens the game as its first scene would (the managers, the views a scene
// holds, the flow's first action, the frame loop). Given a recipe name it loads that recipe and walks its steps,
// printing each flow action and the view that answers it.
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

    public static int Main(string[] args)
    {
        EngineHost.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LunchboxGame");
        EngineHost.Reset();
        BuildScene();
        FlowManager flow = FlowManager.Instance;
        flow.ActionTriggered += (action, parameters) => Console.WriteLine(Describe(action, parameters, flow));

        try
        {
            if (args.Length > 0)
            {
                WalkRecipe(args[0]);
            }
            else
            {
                flow.TriggerAction("GO_TO_SCHOOL_YARD");
                EngineHost.Advance(30f);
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
