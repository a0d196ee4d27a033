using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
                GameObject go = InactiveObject(key);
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

    // Moves on from the current step through the loaded recipe until a step of type TStep is open.
    protected static TStep ContinueTo<TStep>() where TStep : RecipeStep
    {
        RecipeManager manager = RecipeManager.Instance;
        while (!(manager.GetCurrentRecipeStep() is TStep))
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
        GameObject go = InactiveObject(Path.GetFileName(path));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        go.SetActive(true);
        EngineHost.AddResource(path, go);
        return go;
    }

    // The step's tray (built from its XML, no prefab), moved to the bottom left: items 120 apart.
    protected static BakingTrayController Tray()
    {
        BakingTrayController tray = UnityEngine.Object.FindObjectOfType<BakingTrayController>();
        tray.transform.position = new Vector3(-300f, -300f, 0f);
        return tray;
    }

    protected static Vector3 TrayItem(BakingTrayController tray, string itemId)
    {
        return tray.TrayDataController.m_ScrollItemController.ItemContainers
            .Select(c => c.GetComponent<ItemContainer>()).First(c => c.m_ItemId == itemId).transform.position;
    }

    // Plain views take the place of these screens: they only open and close (their steps are played by
    // their own tests).
    protected static void PlainViews(params string[] viewKeys)
    {
        foreach (string key in viewKeys)
        {
            GameObject plain = InactiveObject("Plain" + key);
            FlowManager.Instance.RegisterView(key, plain.AddComponent<View>());
        }
    }

    // Every screen of the flow table but these, as plain views.
    protected void PlainViewsExcept(params string[] keep)
    {
        PlainViews(Views.Keys.Where(key => !keep.Contains(key)).ToArray());
    }

    // A view of that class registered under the key in place of the flow table's one, as a scene may hold
    // a subclass under it.
    protected View ReplaceView(string key, Type viewType)
    {
        Views[key] = (View)InactiveObject(viewType.Name).AddComponent(viewType);
        FlowManager.Instance.RegisterView(key, Views[key]);
        return Views[key];
    }

    // The Next button of a step screen, wired as the scene holds it: a child of the view at that place,
    // touched through a box of that size.
    protected static UIButton AddNextButton(View view, Vector3 localPosition, Vector3 size)
    {
        GameObject go = Child(view.gameObject, "NextButton", localPosition, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = size;
        UIButton button = go.AddComponent<UIButton>();
        SetField(view, "m_NextButton", button);
        return button;
    }

    // The game's scenes are laid out in screen points: a camera of size 384 shows 1024 x 768 world units,
    // one a point, the origin at the centre of the screen (distances such as a drag's threshold or a
    // tool's speed are in those units).
    protected static void CameraInScreenPoints()
    {
        Camera.main.orthographicSize = 384f;
    }
}
