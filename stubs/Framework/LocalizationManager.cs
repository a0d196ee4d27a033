// Stand-in for the studio framework's LocalizationManager: the texts of the current language, read from the CSV file Resources/Localization/<Language> (lines "KEY,text"; a text holding commas or quotes is quoted, "" for a quote).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LocalizationManager : ManagerSingleton<LocalizationManager>
{
    private const string LOCALIZATION_FOLDER = "Localization/";

    private string m_Language = "EN";
    private Dictionary<string, string> m_Strings;

    public string Language
    {
        get { return m_Language; }
    }

    // The text for the key; the key itself when the language has no text for it.
    public string GetLocalizedString(string key)
    {
        if (key == null)
        {
            return string.Empty;
        }
        string text;
        if (Strings.TryGetValue(key, out text))
        {
            return text;
        }
        Debug.LogWarning("LocalizationManager: no " + m_Language + " text for " + key);
        return key;
    }

    private Dictionary<string, string> Strings
    {
        get
        {
            if (m_Strings == null)
            {
                m_Strings = new Dictionary<string, string>();
                TextAsset asset = Resources.Load(LOCALIZATION_FOLDER + m_Language) as TextAsset;
                if (asset == null)
                {
                    Debug.LogError("LocalizationManager: no texts at Resources/" + LOCALIZATION_FOLDER + m_Language);
                }
                else
                {
                    Parse(asset.text, m_Strings);
                }
            }
            return m_Strings;
        }
    }

    private static void Parse(string csv, Dictionary<string, string> strings)
    {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= csv.Length; i++)
        {
            char c = i < csv.Length ? csv[i] : '\n';
            if (quoted)
            {
                if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                fields.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n')
            {
                fields.Add(field.ToString());
                field.Length = 0;
                if (fields.Count >= 2 && fields[0].Trim().Length > 0)
                {
                    strings[fields[0].Trim()] = fields[1];
                }
                fields.Clear();
            }
            else if (c != '\r')
            {
                field.Append(c);
            }
        }
    }
}
