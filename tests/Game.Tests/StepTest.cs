using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

// Base of the tests that play steps through their screens: the step views of the flow table are registered
// as a scene would hold them, and touches are given in world coordinates through the main camera.
public abstract class StepTest : GameTest
{
    protected readonly Dictionary<string, View> Views = new Dictionary<string, View>();

    protected StepTest()
    {
        XDocument flow = XDocument.Load(Path.Combine(EngineHost.ResourcesRoot, "Flow.xml"));
        foreach (XElement action in flow.Root.Elements("action"))
        {
            string key = (string)action.Attribute("view");
            Type type = key == null ? null : typeof(RecipeManager).Assembly.GetType(key);
            if (type != null && typeof(View).IsAssignableFrom(type) && !Views.ContainsKey(key))
            {
                GameObject go = new GameObject(key);
                go.SetActive(false);
                View view = (View)go.AddComponent(type);
                FlowManager.Instance.RegisterView(key, view);
                Views[key] = view;
            }
        }
    }

    // Loads the recipe and moves through its steps until the first step of type TStep is open.
    protected TStep OpenStep<TStep>(string recipe) where TStep : RecipeStep
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(recipe);
        EngineHost.Frame();
        for (int i = 0; i < manager.Recipe.NbRecipeSteps && !(manager.GetCurrentRecipeStep() is TStep); i++)
        {
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        EngineHost.RunFrames(2);
        return (TStep)manager.GetCurrentRecipeStep();
    }

    protected TView CurrentView<TView>() where TView : View
    {
        return (TView)FlowManager.Instance.CurrentView;
    }

    // Makes Resources.Load(path) give an object carrying these components, as a prefab would.
    protected static GameObject Prefab(string path, params Type[] components)
    {
        GameObject go = new GameObject(Path.GetFileName(path));
        go.SetActive(false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        go.SetActive(true);
        EngineHost.AddResource(path, go);
        return go;
    }

    protected static Vector2 Screen(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return new Vector2(screen.x, screen.y);
    }

    protected static void Tap(Vector3 world)
    {
        EngineHost.Touch(Screen(world), TouchPhase.Began);
        EngineHost.Touch(Screen(world), TouchPhase.Ended);
        EngineHost.RunFrames(3);
    }

    // A finger put down at from, moved to to in the given number of frames, and lifted there.
    protected static void Drag(Vector3 from, Vector3 to, int moves = 10, bool lift = true)
    {
        EngineHost.Touch(Screen(from), TouchPhase.Began);
        for (int i = 1; i <= moves; i++)
        {
            EngineHost.Touch(Screen(Vector3.Lerp(from, to, i / (float)moves)), TouchPhase.Moved);
        }
        if (lift)
        {
            EngineHost.Touch(Screen(to), TouchPhase.Ended);
        }
        // One touch of a finger a frame: the moves and the lift take their own frames.
        EngineHost.RunFrames(moves + 2);
    }
}
