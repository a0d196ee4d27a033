// Stand-in for the studio framework's SaveManager: typed key/value saves kept in a JSON file under Application.persistentDataPath, read back when the manager starts.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class SaveManager : ManagerSingleton<SaveManager>
{
    private const string FILE_NAME = "SaveData.json";
    private const string COMPLETED_GAME_LOOP_KEY = "CompletedGameLoop";
    private const string VO_SFX_ON_KEY = "IsVOSFXOn";

    // What the file holds: each value in its invariant text form, and the keys registered as encrypted.
    private class SaveFile
    {
        public Dictionary<string, string> Values { get; set; }
        public List<string> EncryptedKeys { get; set; }
    }

    private Dictionary<string, string> m_Values = new Dictionary<string, string>();
    // Keys the game asks to keep encrypted (kept in the file as the others; nothing is encrypted here).
    private List<string> m_EncryptedKeys = new List<string>();

    public static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    // The player has played a whole loop (recipe to eating) once.
    public bool CompletedGameLoop
    {
        get { return Load(COMPLETED_GAME_LOOP_KEY, false); }
        set { Save(COMPLETED_GAME_LOOP_KEY, value); }
    }

    // The voice-over setting of the parents' menu.
    public bool IsVOSFXOn
    {
        get { return Load(VO_SFX_ON_KEY, true); }
        set { Save(VO_SFX_ON_KEY, value); }
    }

    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    public void Save(string key, bool value)
    {
        Set(key, value ? "true" : "false");
    }

    public void Save(string key, int value)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public void Save(string key, float value)
    {
        Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public void Save(string key, string value)
    {
        Set(key, value);
    }

    public bool Load(string key, bool defaultValue)
    {
        string text;
        bool value;
        return m_Values.TryGetValue(key, out text) && bool.TryParse(text, out value) ? value : defaultValue;
    }

    public int Load(string key, int defaultValue)
    {
        string text;
        int value;
        return m_Values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public float Load(string key, float defaultValue)
    {
        string text;
        float value;
        return m_Values.TryGetValue(key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public string Load(string key, string defaultValue)
    {
        string text;
        return m_Values.TryGetValue(key, out text) && text != null ? text : defaultValue;
    }

    public string Load(string key)
    {
        return Load(key, string.Empty);
    }

    public void AddEncryptedKey(string key)
    {
        if (!m_EncryptedKeys.Contains(key))
        {
            m_EncryptedKeys.Add(key);
            Save();
        }
    }

    // Writes every value to the file.
    public void Save()
    {
        SaveFile file = new SaveFile();
        file.Values = m_Values;
        file.EncryptedKeys = m_EncryptedKeys;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
    }

    // Reads the values back from the file (all of them are dropped when there is no file).
    public void Load()
    {
        m_Values = new Dictionary<string, string>();
        m_EncryptedKeys = new List<string>();
        if (!File.Exists(FilePath))
        {
            return;
        }
        SaveFile file = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(FilePath));
        if (file != null && file.Values != null)
        {
            m_Values = file.Values;
        }
        if (file != null && file.EncryptedKeys != null)
        {
            m_EncryptedKeys = file.EncryptedKeys;
        }
    }

    private void Set(string key, string value)
    {
        m_Values[key] = value;
        Save();
    }
}
