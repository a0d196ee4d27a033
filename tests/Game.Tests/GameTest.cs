using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh engine, a save folder of its own and the main camera a scene would have.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Actions = new List<string>();
    private readonly string m_SaveFolder;

    protected GameTest()
    {
        m_SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        EngineHost.PersistentDataPath = m_SaveFolder;
        EngineHost.Reset();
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
        if (Directory.Exists(m_SaveFolder))
        {
            Directory.Delete(m_SaveFolder, true);
        }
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
