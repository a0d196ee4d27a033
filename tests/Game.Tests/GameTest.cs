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

    // The game's own statics outlive the engine's reset: each test starts with none loaded.
    private static void ResetGameStatics()
    {
        foreach (Type singleton in new[] { typeof(GalleryItemManager), typeof(SpecialOrderManager), typeof(DynamicOrderManager), typeof(InactivityManager) })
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
        Telemetry.Events.Clear();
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
}
