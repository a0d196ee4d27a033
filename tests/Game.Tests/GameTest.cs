using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh engine, a save folder of its own and the main camera a scene would have.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Actions = new List<string>();
    // One save folder for the run (the game keeps paths under it in statics), emptied before each test.
    private static readonly string s_SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.PersistentDataPath = s_SaveFolder;
        EngineHost.Reset();
        DeleteSaveFolder();
        ResetGameStatics();
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5f;
        FlowManager.Instance.ActionTriggered += (action, parameters) => Actions.Add(action);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        DeleteSaveFolder();
    }

    private static void DeleteSaveFolder()
    {
        if (Directory.Exists(s_SaveFolder))
        {
            Directory.Delete(s_SaveFolder, true);
        }
    }

    // The game's own statics, and what the stand-ins recorded, outlive the engine's reset: each test starts
    // with none loaded, as a new install.
    private static void ResetGameStatics()
    {
        foreach (Type singleton in new[] { typeof(GalleryItemManager), typeof(RecipeGallerySaver), typeof(BakingPhotoManager), typeof(SpecialOrderManager), typeof(DynamicOrderManager), typeof(InactivityManager) })
        {
            FieldInfo instance = singleton.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static);
            object old = instance.GetValue(null);
            if (old != null)
            {
                // Their finalizers clear the static: a dropped manager must not clear a later test's one.
                GC.SuppressFinalize(old);
            }
            instance.SetValue(null, null);
        }
        SpecialOrder.MaxRequests = (int)typeof(SpecialOrder).GetField("MAX_NB_REQUESTS", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
        RecipeManager.m_GalleryItemIndex = 0;
        RecipeManager.m_LastRewardEarned = RecipeManager.NO_REWARD_EARNED;
        RecipeManager.m_StickerHintHasPlayed = false;
        Telemetry.Events.Clear();
        NativeMessageBox.Shown.Clear();
        CBWrapper.RequestedInterstitials.Clear();
        SalePopupView.SetSaleForTest(false);
    }

    protected static Dictionary<string, object> LastParameters
    {
        get { return FlowManager.Instance.LastParameters; }
    }

    // Replaces the settings file for this test: the shipped one with these keys set to these JSON values.
    protected static void Configure(string key, string jsonValue)
    {
        string json = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Configuration.json"));
        json = Regex.Replace(json, "\"" + key + "\"\\s*:\\s*[^,\\n}]+", "\"" + key + "\": " + jsonValue);
        EngineHost.AddResource("Configuration", new TextAsset(json));
    }

    // A file of special orders in place of the shipped one, which holds none (the challenges are the game's
    // orders): Sandwich_1 unlocks the locked Sandwich_2, which asks for brown bread; one order for each other recipe.
    protected static void FileOrders()
    {
        EngineHost.AddResource("XML/Recipes/SpecialOrders", new TextAsset("<orders>"
            + "<order name=\"Sandwich_1\" recipe=\"Sandwich\" friend=\"Friend1\"><unlockOrder name=\"Sandwich_2\"/>"
            + "<request type=\"Recipe\" value=\"Sandwich\" iconPath=\"RecipeIcons\"/></order>"
            + "<order name=\"Sandwich_2\" recipe=\"Sandwich\" friend=\"Friend2\" locked=\"true\">"
            + "<request type=\"Recipe\" value=\"Sandwich\" iconPath=\"RecipeIcons\"/><request type=\"Bread\" value=\"BrownBread\" iconPath=\"BreadIcons\"/></order>"
            + "<order name=\"Kebabs_1\" recipe=\"Kebabs\" friend=\"Friend1\"><request type=\"Recipe\" value=\"Kebabs\" iconPath=\"RecipeIcons\"/></order>"
            + "<order name=\"Soup_1\" recipe=\"Soup\" friend=\"Friend2\"><request type=\"Recipe\" value=\"Soup\" iconPath=\"RecipeIcons\"/></order>"
            + "<order name=\"Cupcake_1\" recipe=\"Cupcake\" friend=\"Friend1\"><request type=\"Recipe\" value=\"Cupcake\" iconPath=\"RecipeIcons\"/></order>"
            + "</orders>"));
    }

    // ---------- scene objects, as the editor would have made and wired them ----------

    // Sets a field the editor would have wired on a scene object or a prefab (private ones and those of
    // base classes included), as the start's scenes do.
    protected static void SetField(object target, string name, object value)
    {
        SceneWiring.SetField(target, name, value);
    }

    // A child object of parent at that local position, carrying these components.
    protected static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3), params Type[] components)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        foreach (Type type in components)
        {
            child.AddComponent(type);
        }
        return child;
    }

    protected static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3), params Type[] components)
    {
        return Child(parent.gameObject, name, localPosition, components);
    }

    // An object built inactive, as a prefab asset is: nothing of it wakes up before its fields are given.
    protected static GameObject InactiveObject(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Adds to the animation a clip of that name and length.
    protected static AnimationClip AddClip(Animation animation, string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        animation.AddClip(clip, name);
        return clip;
    }

    // ---------- touches, given in world coordinates through the main camera ----------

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
