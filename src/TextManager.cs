/*
 * Resolves a text id to localised text for the language stored in PlayerPrefs. It loads one CSV
 * per language on first use and caches both the parsed tables and each finished string. GetText
 * tries the current language, may also try English depending on UIManager.TextFallbackMode, and
 * otherwise falls back to the id itself; it then turns custom tags into rich-text link, style and
 * bold markup. Both caches are dropped when play mode starts or stops, and by Reload, which also
 * refreshes every TextLocalisation and ColorPanelLocalisation, inactive ones included.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TextManager
{
    /// <summary>
    /// The lookahead skips links whose text already opens with &lt;u&gt;, so running
    /// ReplaceCustomTags a second time does not underline twice.
    /// </summary>
    private static readonly Regex _linkRegex = new Regex("<link=\"([^\"]*)\">(?!<u>)(.*?)</link>", RegexOptions.Singleline);
    /// <summary>
    /// Quotes around the tooltip id are optional, so &lt;tooltip=tip&gt;word&lt;/tooltip&gt;
    /// becomes &lt;link="TOOLTIP:tip"&gt;&lt;u&gt;word&lt;/u&gt;&lt;/link&gt;.
    /// </summary>
    private static readonly Regex _tooltipRegex = new Regex("<tooltip=\"?([^\">]*)\"?>(.*?)</tooltip>", RegexOptions.Singleline);

    private static Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>();
    private static Dictionary<(string, string), string> _cache = new Dictionary<(string, string), string>();
    private static bool _playing;

    public static string GetText(string id, bool cacheText = true, string highlighter = null, bool debugMissing = true)
    {
        // Play mode has changed since the last call, so both caches are dropped and texts loaded
        // in edit mode are not reused in play mode.
        if (_playing != Application.isPlaying)
        {
            _playing = Application.isPlaying;
            _languages.Clear();
            _cache.Clear();
        }

        string text;
        if (cacheText && _cache.TryGetValue((id, highlighter), out text))
        {
            return text;
        }

        text = null;
        // Mode 2 skips the lookup and shows the id. Mode 0 also tries English. Any other value
        // shows the id when the current language lacks the text.
        if (UIManager.TextFallbackMode != 2)
        {
            string language = PreHelpers.GetLanguageCode();
            GetTexts(language).TryGetValue(id, out text);
            if (string.IsNullOrEmpty(text) && UIManager.TextFallbackMode == 0)
            {
                GetTexts("en").TryGetValue(id, out text);
            }
            if (string.IsNullOrEmpty(text) && debugMissing)
            {
                Debug.LogWarning("Missing text: " + id + " (" + language.ToUpper() + ")");
            }
        }

        if (string.IsNullOrEmpty(text))
        {
            text = id;
        }

        // With a highlighter, <h> becomes that style here. Without one, ReplaceCustomTags turns
        // <h> into bold.
        if (!string.IsNullOrEmpty(highlighter))
        {
            text = text.Replace("<h>", "<style=\"" + highlighter + "\">").Replace("</h>", "</style>");
        }
        text = ReplaceCustomTags(text);

        if (cacheText)
        {
            // The key pairs the id with the highlighter, so one id is cached once per highlighter,
            // with null counting as one.
            _cache[(id, highlighter)] = text;
        }
        return text;
    }

    public static string ReplaceCustomTags(string text)
    {
        text = _linkRegex.Replace(text, "<link=\"$1\"><u>$2</u></link>");
        text = _tooltipRegex.Replace(text, "<link=\"TOOLTIP:$1\"><u>$2</u></link>");
        return text.Replace("<h>", "<b>").Replace("</h>", "</b>");
    }

    public static void Reload()
    {
        // Cleared first so the refreshes below read the files again.
        _languages.Clear();
        _cache.Clear();

        foreach (var text in Object.FindObjectsOfType<TextLocalisation>(true))
        {
            text.Refresh();
        }

        foreach (var panel in Object.FindObjectsOfType<ColorPanelLocalisation>(true))
        {
            panel.Refresh();
        }
    }

    private static Dictionary<string, string> GetTexts(string language)
    {
        language = language.ToUpper();
        Dictionary<string, string> texts;
        if (!_languages.TryGetValue(language, out texts))
        {
            string file = "/Localisation/Localisations_" + language + ".txt";
            string path = Application.persistentDataPath + file;
            // The persistentDataPath copy is used only when the TextManagerLiveUpdate pref is 1
            // and the file exists; otherwise the streaming assets copy is used. For pt, the file
            // is /Localisation/Localisations_PT.txt.
            if (PlayerPrefs.GetInt("TextManagerLiveUpdate") != 1 || !File.Exists(path))
            {
                path = Application.streamingAssetsPath + file;
            }

            // A missing file caches an empty table, so the disk is not checked again until Reload
            // or a play-mode change.
            texts = File.Exists(path) ? Parse(File.ReadAllText(path)) : new Dictionary<string, string>();
            _languages[language] = texts;
        }
        return texts;
    }

    /// <summary>
    /// CSV with a header row: quoted fields may hold commas, doubled quotes and line breaks.
    /// Only the first two columns (key, text) are kept.
    /// </summary>
    private static Dictionary<string, string> Parse(string csv)
    {
        var texts = new Dictionary<string, string>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        bool header = true;
        // Carriage returns are dropped and a final newline is added, so the last row is flushed
        // like the others.
        csv = csv.Replace("\r", "") + "\n";

        for (int i = 0; i < csv.Length; i++)
        {
            char c = csv[i];
            if (quoted)
            {
                if (c != '"')
                {
                    field.Append(c);
                }
                else if (i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    // A doubled quote inside quotes yields one quote, so "a ""b""" reads as a "b".
                    field.Append(c);
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"' && field.Length == 0)
            {
                // A quote opens a quoted field only as the field's first character. Elsewhere it
                // is kept as text, and text after a closing quote is appended too, so "ab"c reads
                // as abc.
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                if (c == '\n')
                {
                    // The first line, whatever it holds, is taken as the header. Rows with a
                    // single field or a blank key are skipped. The key is trimmed but the text is
                    // not, and a later duplicate key replaces the earlier one.
                    if (!header && row.Count > 1 && row[0].Trim().Length > 0)
                    {
                        texts[row[0].Trim()] = row[1];
                    }
                    header = false;
                    row.Clear();
                }
            }
            else
            {
                field.Append(c);
            }
        }
        return texts;
    }
}
