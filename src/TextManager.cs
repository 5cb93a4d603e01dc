using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text table loaded from Resources/Localization (one line a key: key, English, Chinese, split by
/// tabs; "\n" in a text is a line break). Chinese serves cn and tw, every other language reads
/// English, and a key missing from the table is returned as it is.
/// </summary>
public class TextManager : Singleton<TextManager>
{
    public string prefix;
    public string ui_resource_prefix;
    public Font font;
    Dictionary<string, string[]> table = new Dictionary<string, string[]>();

    public override void Init()
    {
        base.Init();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset != null)
        {
            foreach (string line in asset.text.Split('\n'))
            {
                string[] cols = line.TrimEnd('\r').Split('\t');
                if (cols.Length > 1 && cols[0] != string.Empty)
                {
                    table[cols[0]] = cols;
                }
            }
        }
        string saved = Singleton<GameStatus>.GetInstance().language;
        Apply(string.IsNullOrEmpty(saved) ? "en" : saved);
    }

    void Apply(string code)
    {
        prefix = code;
        // Launch_<x> prefabs and LocalImage children exist for the Chinese art and the English one.
        ui_resource_prefix = code == "cn" || code == "tw" ? "cn" : "en";
        font = Resources.Load<Font>("Fonts/" + code);
    }

    public void SetLang(string code)
    {
        Apply(code);
        Singleton<GameStatus>.GetInstance().language = code;
        Singleton<GameStatus>.GetInstance().Save();
    }

    public string GetText(string key)
    {
        string[] cols;
        if (key == null || !table.TryGetValue(key, out cols))
        {
            return key;
        }
        string text = (prefix == "cn" || prefix == "tw") && cols.Length > 2 && cols[2] != string.Empty ? cols[2] : cols[1];
        return text.Replace("\\n", "\n");
    }
}
