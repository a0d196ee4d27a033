using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The painting steps: rubbing, icing, greasing, dipping and sprinkling, played through their screens.
// The world is in screen points, as in the game (camera size 384: the screen spans x -512..512 and
// y -384..384); each painted surface is 300 points wide, over the origin.
public class PaintingStepTests : StepTest
{
    private const float Side = 300f;
    private static readonly Vector3 TrayPosition = new Vector3(-200f, -330f, 0f);
    private static readonly Vector3 NextPosition = new Vector3(450f, -330f, 0f);

    private readonly ITestOutputHelper m_Out;

    public PaintingStepTests(ITestOutputHelper output)
    {
        m_Out = output;
        Camera.main.orthographicSize = 384f;
    }

    [Fact]
    public void Probe()
    {
        BuildScreen<RevealingSceneSetup>("RevealingStepView");
        Tool<RevealingTool>("RevealingTool");
        CupcakePrefab();

        Open<RevealingRecipeStep>("Cupcake");
        EngineHost.Advance(3f);
        m_Out.WriteLine(string.Join(",", Actions));
        RevealingCanvas canvas = UnityEngine.Object.FindObjectsOfType<RevealingCanvas>().First();
        m_Out.WriteLine("canvas " + canvas.transform.position + " " + canvas.m_Renderer.bounds + " enabled " + canvas.IsEnabled);
        Rub(canvas);
        m_Out.WriteLine("pct " + canvas.Evaluation.Percentage + " next " + NextButton.gameObject.activeSelf);
    }

    // ---------- the screens, as the scene holds them ----------

    private UIButton NextButton;
    private BakingTrayController Tray;

    // The screen of that view key (a view of viewType when given, as a scene may hold a subclass under
    // the key): its scene setup with every anchor at the origin, a Next button and, for a step with a
    // tray, its tray along the bottom. The screens of the other steps are plain views, so the steps before are only passed.
    private TSetup BuildScreen<TSetup>(string key, bool tray = false, Type viewType = null) where TSetup : SceneSetup
    {
        foreach (string other in Views.Keys.ToList())
        {
            if (other != key)
            {
                GameObject plain = new GameObject("Plain" + other);
                plain.SetActive(false);
                FlowManager.Instance.RegisterView(other, plain.AddComponent<View>());
            }
        }
        View view = Views[key];
        if (viewType != null)
        {
            GameObject custom = new GameObject(viewType.Name);
            custom.SetActive(false);
            view = (View)custom.AddComponent(viewType);
            FlowManager.Instance.RegisterView(key, view);
        }

        GameObject setupObject = Child(view.transform, "SceneSetup", Vector3.zero);
        TSetup setup = setupObject.AddComponent<TSetup>();
        foreach (FieldInfo field in typeof(TSetup).GetFields())
        {
            if (field.FieldType == typeof(Transform))
            {
                field.SetValue(setup, Child(setupObject.transform, field.Name, Vector3.zero).transform);
            }
            else if (field.FieldType == typeof(BoxCollider))
            {
                field.SetValue(setup, Child(setupObject.transform, field.Name, new Vector3(450f, 0f, 0f)).AddComponent<BoxCollider>());
            }
        }

        GameObject next = Child(view.transform, "NextButton", NextPosition);
        next.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
        NextButton = next.AddComponent<UIButton>();
        SetField(view, "m_NextButton", NextButton);

        if (tray)
        {
            Tray = Child(view.transform, "Tray", TrayPosition).AddComponent<BakingTrayController>();
            Tray.m_TransitionDuration = 0f;
            SetField(view, "m_TrayController", Tray);
        }

        // The scene starts with its screens active: the screen's Start (which names the tag of the
        // item it works on) has run before the flow first opens it.
        view.gameObject.SetActive(true);
        EngineHost.Frame();
        view.gameObject.SetActive(false);
        return setup;
    }

    private static GameObject Child(Transform parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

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

    // Opens the first step of exactly this type (OpenStep stops at subclasses too: Grease, Icing
    // and DipAndReveal are revealing steps).
    private TStep Open<TStep>(string recipe) where TStep : RecipeStep
    {
        OpenStep<TStep>(recipe);
        RecipeManager manager = RecipeManager.Instance;
        for (int i = 0; i < 30 && manager.GetCurrentRecipeStep().GetType() != typeof(TStep); i++)
        {
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        EngineHost.Advance(2f);
        return (TStep)manager.GetCurrentRecipeStep();
    }

    // ---------- prefabs ----------

    // Prefabs are built inactive, as assets: nothing of theirs wakes up before they are instantiated.
    private static GameObject Asset(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // The tool prefab: the tool on its root, its visual a touchable child.
    private static TTool Tool<TTool>(string name) where TTool : RevealingTool
    {
        GameObject root = Asset(name);
        TTool tool = root.AddComponent<TTool>();
        GameObject visual = Child(root.transform, "Visual", Vector3.zero);
        visual.AddComponent<BoxCollider>().size = new Vector3(60f, 60f, 1f);
        tool.m_ToolVisual = visual.transform;
        EngineHost.AddResource("Prefabs/GameScene/" + name, root);
        return tool;
    }

    // The cupcake prefab: the cupcake ("Cupcake", the part zoomed in on) with its icing canvas and,
    // over it, its sprinkles canvas.
    private static GameObject CupcakePrefab()
    {
        GameObject root = Asset("Cupcake");
        Cupcake cupcake = root.AddComponent<Cupcake>();
        GameObject body = Child(root.transform, "Cupcake", Vector3.zero);
        GameObject sprites = Child(body.transform, "Sprites", Vector3.zero);
        IcingCanvas icing = Surface<IcingCanvas>("Icing", body.transform, Vector3.zero, Side);
        SprinklesCanvas sprinkles = Sprinkles<SprinklesCanvas>(body.transform, Vector3.zero);
        SetField(cupcake, "m_Icing", icing);
        SetField(cupcake, "m_Sprinkles", sprinkles);
        SetField(cupcake, "m_CupcakeSprites", sprites);
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Cupcake", root);
        return root;
    }

    // A painting surface under parent, measured by its evaluation when it is a revealing canvas.
    private static TCanvas Surface<TCanvas>(string name, Transform parent, Vector3 position, float height) where TCanvas : Canvas
    {
        GameObject surface = Child(parent, name, position);
        surface.transform.localScale = new Vector3(Side, height, 1f);
        TCanvas canvas = surface.AddComponent<TCanvas>();
        canvas.m_Renderer = surface.AddComponent<MeshRenderer>();
        canvas.m_CanvasSize = 64;
        RevealingCanvas revealing = canvas as RevealingCanvas;
        if (revealing != null)
        {
            CanvasEvaluation evaluation = surface.AddComponent<CanvasEvaluation>();
            evaluation.m_CheckpointsPerSide = 10;
            evaluation.m_HitRadius = 20f;
            revealing.m_Evaluation = evaluation;
        }
        return canvas;
    }

    // A sprinkles canvas, in front of the icing; it waits for its step and shows a hint there.
    private static TCanvas Sprinkles<TCanvas>(Transform parent, Vector3 position) where TCanvas : SprinklesCanvas
    {
        TCanvas sprinkles = Surface<TCanvas>("Sprinkles", parent, position + new Vector3(0f, 0f, -1f), Side);
        sprinkles.m_IsEnabled = false;
        GameObject hint = Child(sprinkles.transform, "Hint", sprinkles.transform.position);
        hint.AddComponent<MeshRenderer>();
        SetField(sprinkles, "m_Hint", hint.AddComponent<RevealCanvasHint>());
        return sprinkles;
    }

    // ---------- touches ----------

    // Rubs the canvas row by row, over the given share of its rows from the bottom.
    private static void Rub(Canvas canvas, float share = 1f)
    {
        Bounds area = canvas.m_Renderer.bounds;
        int rows = 8;
        for (int row = 0; row < rows * share; row++)
        {
            float y = area.min.y + (row + 0.5f) * area.size.y / rows;
            Drag(new Vector3(area.min.x + 5f, y, 0f), new Vector3(area.max.x - 5f, y, 0f), 8);
        }
    }
}
