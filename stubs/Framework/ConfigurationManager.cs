// Stand-in for the studio framework's ConfigurationManager: game settings read from Resources/Configuration.json (a JSON object; nested objects come back as Hashtable).
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class ConfigurationManager : ManagerSingleton<ConfigurationManager>
{
    private const string CONFIGURATION_PATH = "Configuration";

    private Hashtable m_Values;

    private Hashtable Values
    {
        get
        {
            if (m_Values == null)
            {
                TextAsset asset = Resources.Load(CONFIGURATION_PATH) as TextAsset;
                m_Values = asset != null ? MiniJSON.jsonDecode(asset.text) as Hashtable : null;
                if (m_Values == null)
                {
                    Debug.LogError("ConfigurationManager: no configuration at Resources/" + CONFIGURATION_PATH);
                    m_Values = new Hashtable();
                }
            }
            return m_Values;
        }
    }

    public object GetObjectValue(string key, object defaultValue = null)
    {
        return key != null && Values.ContainsKey(key) ? Values[key] : defaultValue;
    }

    public bool GetBoolValue(string key, bool defaultValue)
    {
        object value = GetObjectValue(key);
        bool result;
        if (value is bool)
        {
            return (bool)value;
        }
        return value != null && bool.TryParse(value.ToString(), out result) ? result : defaultValue;
    }

    public int GetIntValue(string key, int defaultValue)
    {
        object value = GetObjectValue(key);
        double number;
        return TryGetNumber(value, out number) ? (int)Math.Round(number) : defaultValue;
    }

    public float GetFloatValue(string key, float defaultValue)
    {
        object value = GetObjectValue(key);
        double number;
        return TryGetNumber(value, out number) ? (float)number : defaultValue;
    }

    private static bool TryGetNumber(object value, out double number)
    {
        if (value is double)
        {
            number = (double)value;
            return true;
        }
        number = 0;
        return value != null && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }
}
