/*
 * Writes localisation CSV files into the Session's persistent data folder and reloads TextManager
 * to check how it parses fields, how TextFallbackMode picks among the selected language, English
 * and the raw key, and how custom tags are rewritten.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TextManagerTests
{
    private static void Texts(Session s, string code, string rows)
    {
        Directory.CreateDirectory(s.Data("Localisation"));
        // A header row and a language-code row are prepended, and every line break becomes CRLF,
        // so callers write rows with plain newlines.
        File.WriteAllText(s.Data("Localisation/Localisations_" + code + ".txt"), ("KEY,TEXT\nLANGUAGECODE_" + code + ",x\n" + rows).Replace("\n", "\r\n"));
        PlayerPrefs.SetInt("TextManagerLiveUpdate", 1);
        TextManager.Reload();
    }

    [Fact]
    public void CsvFieldsKeepQuotesCommasAndLineBreaks()
    {
        using (var s = new Session())
        {
            // Row D shows an extra column being dropped, and row E shows empty text giving back
            // the key, as a missing key does.
            Texts(s, "EN", "A,\"one, two\"\nB,\"say \"\"hi\"\"\"\nC,\"line 1\nline 2\"\nD,plain,extra column\nE,\n");
            Assert.Equal("one, two", TextManager.GetText("A"));
            Assert.Equal("say \"hi\"", TextManager.GetText("B"));
            Assert.Equal("line 1\nline 2", TextManager.GetText("C"));
            Assert.Equal("plain", TextManager.GetText("D"));
            Assert.Equal("E", TextManager.GetText("E"));
            Assert.Equal("NO_SUCH_KEY", TextManager.GetText("NO_SUCH_KEY"));
        }
    }

    [Fact]
    public void FallbackModesChooseLocalisedEnglishOrKey()
    {
        using (var s = new Session())
        {
            Texts(s, "EN", "A,English A\nB,English B\n");
            Texts(s, "PT", "A,Portuguese A\n");
            // The lowercase code selects the PT file, as "Portuguese A" in the expected texts
            // shows.
            PlayerPrefs.SetString("SelectedLanguage", "pt");
            // Mode 0 fills B, which PT lacks, from English; mode 1 shows the key for B; mode 2
            // shows keys for both.
            string[] expected = { "Portuguese A|English B", "Portuguese A|B", "A|B" };
            for (int mode = 0; mode < 3; mode++)
            {
                UIManager.TextFallbackMode = mode;
                TextManager.Reload();
                Assert.Equal(expected[mode], TextManager.GetText("A") + "|" + TextManager.GetText("B"));
            }
        }
    }

    [Fact]
    public void CustomTagsBecomeLinksUnderlinesAndHighlights()
    {
        using (var s = new Session())
        {
            Texts(s, "EN", "T,\"<link=\"\"MODULE2\"\">go</link>, <tooltip=TIP>this</tooltip> and <h>that</h>\"\n");
            Assert.Equal("<link=\"MODULE2\"><u>go</u></link>, <link=\"TOOLTIP:TIP\"><u>this</u></link> and <b>that</b>", TextManager.GetText("T"));
            // With true and "Mark", highlights become that named style instead of bold.
            Assert.Equal("<link=\"MODULE2\"><u>go</u></link>, <link=\"TOOLTIP:TIP\"><u>this</u></link> and <style=\"Mark\">that</style>", TextManager.GetText("T", true, "Mark"));
            // Running the rewrite twice gives the same text, so an underlined link is not wrapped
            // again.
            Assert.Equal("<link=\"X\"><u>once</u></link>", TextManager.ReplaceCustomTags(TextManager.ReplaceCustomTags("<link=\"X\">once</link>")));
        }
    }
}
