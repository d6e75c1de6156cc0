/*
 * Translates UI texts by tag, taking the tag, or the object's name, as the row key and the current
 * language as the column. The TSV is read once into static fields on the first translation and
 * shared by every instance. The language comes from GameManager when it has one, else PlayerPrefs,
 * else the device language.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// Translations: Resources/translations.tsv holds one row per tag and one column per language.
public class UtilsCustom
{
    private static string[] languages;
    private static Dictionary<string, string[]> translations;

    public void setLanguageToTexts(Text[] texts)
    {
        foreach (Text text in texts)
        {
            text.text = translate(text.gameObject.name);
        }
    }

    public void setLanguageToTexts(TextMeshProUGUI[] texts)
    {
        foreach (TextMeshProUGUI text in texts)
        {
            text.text = translate(text.gameObject.name);
        }
    }

    public void setLanguageToTextsByGivenName(Text[] texts, string[] tags)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            // tags must have at least as many entries as texts, matched by index.
            texts[i].text = translate(tags[i]);
        }
    }

    public string[] getLanguageByTagName(string[] tags)
    {
        string[] result = new string[tags.Length];
        for (int i = 0; i < tags.Length; i++)
        {
            result[i] = translate(tags[i]);
        }
        return result;
    }

    public string getDeviceLanguage()
    {
        // Only Spanish and German map to their own names; every other system language gives
        // English.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
                return "Español";
            case SystemLanguage.German:
                return "Deutsch";
            default:
                return "English";
        }
    }

    private string currentLanguage()
    {
        if (GameManager.instance != null && !string.IsNullOrEmpty(GameManager.instance.currentLanguage))
        {
            return GameManager.instance.currentLanguage;
        }
        return PlayerPrefs.GetString("LANGUAGE", getDeviceLanguage());
    }

    // A tag without a row, or a language without a column, comes back as the tag itself.
    private string translate(string tag)
    {
        if (translations == null)
        {
            load();
        }
        // Column 0 holds the tags, so only a later column counts. A language missing from the
        // header gives -1 and the tag comes back untranslated.
        int column = System.Array.IndexOf(languages, currentLanguage());
        string[] row;
        if (column > 0 && translations.TryGetValue(tag, out row))
        {
            // A row with fewer cells than the column index throws rather than falling back to the
            // tag.
            return row[column];
        }
        return tag;
    }

    private static void load()
    {
        translations = new Dictionary<string, string[]>();
        // Removing carriage returns keeps Windows line endings from leaving \r on last-column
        // values. Empty lines are skipped, and a repeated tag replaces the earlier row.
        string[] lines = Resources.Load<TextAsset>("translations").text.Replace("\r", "").Split('\n');
        languages = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length > 0)
            {
                string[] row = lines[i].Split('\t');
                translations[row[0]] = row;
            }
        }
    }
}
