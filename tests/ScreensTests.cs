/*
 * Checks screens and small components. It opens each additional-content page from its link, covers
 * the intro and step videos and how they follow the language, and tests link hover, tooltips and
 * targets, plus cursor, colour and scale details. Clip reads the name of the clip on the scene's
 * video player, and Colour picks the colour line out of inspect output.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

public class ScreensTests
{
    private static string Clip() => Object.FindObjectOfType<VideoPlayer>().clip.name;

    private static string Colour(string inspected) => inspected.Split('\n').First(l => l.Trim().StartsWith("colour:"));

    [Fact]
    public void EveryAdditionalContentPageOpensFromItsLink()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go", "click Header/AdditionalContent");
            // Skip(1) leaves out the first enum name. Each link is AC_ plus the page name, except
            // DATASET_DETAILS, which is reached from AC_DATASETS. Clicking Side/ADDITIONALCONTENT
            // returns to the content page before the next link.
            foreach (string page in Enum.GetNames(typeof(AdditionalContentScreen.AC_PAGES)).Skip(1))
            {
                string shown = s.Run("click CONTENT/Body " + (page == "DATASET_DETAILS" ? "AC_DATASETS" : "AC_" + page), "show", "click Side/ADDITIONALCONTENT");
                Assert.Contains("AdditionalContent/Pages/" + page + "/Title", shown);
                Assert.DoesNotContain("Pages/CONTENT", shown);
            }
            string cells = s.Run("click CONTENT/Body AC_TABLE7", "inspect TABLE7/Table/YES", "inspect TABLE7/Table/NO", "inspect TABLE7/Table/DEPENDS", "inspect TABLE7/Table/RESISTANCE");
            // The four cells of table 7 are expected in green, red, cyan and blue, in inspect
            // order.
            Assert.Equal(new[] { Color.green, Color.red, Color.cyan, Color.blue }.Select(c => "colour: " + c), cells.Split('\n').Where(l => l.Contains("colour:")).Select(l => l.Trim()));
        }
    }

    [Fact]
    public void IntroAndStepVideosOpenFromLinksAndBack()
    {
        using (var s = new Session())
        {
            // The 3-second intro: paused it keeps Skip, played to its end it offers Continue.
            Assert.Contains("Onboarding/Go/Label: Skip", s.Run("click Onboarding/PlayPause", "wait 4", "show"));
            Assert.Contains("Onboarding/Go/Label: Continue", s.Run("click Onboarding/PlayPause", "wait 3", "show"));
            Assert.DoesNotContain("Onboarding", s.Run("click Onboarding/Go", "show"));
            Assert.Contains("Onboarding/Go/Label: Close", s.Run("click Header/Video", "show"));
            Assert.Equal("Intro", Clip());
            // Module1/Back on the first module page opens the step 1 video.
            Assert.Contains("Onboarding/Go/Label: Close", s.Run("click Onboarding/Go", "click Module1/Back", "show"));
            Assert.Equal("Step1", Clip());
            s.Run("click Onboarding/Go", "click Header/AdditionalContent");
            // Steps 2 to 4 open from VIDEO_STEP_N links on the content page, and each video is
            // closed before the next.
            for (int i = 2; i <= 4; i++)
            {
                s.Run("click CONTENT/Body VIDEO_STEP_" + i);
                Assert.Equal("Step" + i, Clip());
                s.Run("click Onboarding/Go");
            }
            // Once the intro has been passed, onboarding is not shown after Start.
            s.Start();
            Assert.DoesNotContain("Onboarding", s.Run("show"));
        }
    }

    [Fact]
    public void VideosFollowTheLanguageWithEnglishForFrench()
    {
        using (var s = new Session())
        {
            // Portuguese has its own intro clip, and French, chosen next, gets the English one.
            s.Run("click Onboarding/Go", "click Header/Language", "click GenericDialog/Panel/Button2", "click Header/Video");
            Assert.Equal("Intro_PT", Clip());
            s.Run("click Onboarding/Go", "click Header/Language", "click GenericDialog/Panel/Button3", "click Header/Video");
            Assert.Equal("Intro", Clip());
        }
    }

    [Fact]
    public void TextLinksHoverShowTooltipsAndGoWhereTheySay()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go", "click Header/AdditionalContent");
            // Pointing at a TOOLTIP: link shows its text, while a page link only switches to the
            // pointer cursor.
            Assert.Contains("tooltip: Each table rates the <style=\"c1\">methods</style> for one indicator.", s.Run("point CONTENT/Body TOOLTIP:AC_TOOLTIP", "show"));
            string shown = s.Run("point CONTENT/Body AC_TABLE3", "show");
            Assert.Contains("cursor: pointer", shown);
            Assert.DoesNotContain("tooltip:", shown);
            // A hovered link takes the green colour, and pointing elsewhere restores white.
            Assert.Contains("link AC_TABLE3: RGBA(0.102, 0.451, 0.298, 1.000)", s.Run("inspect CONTENT/Body"));
            Assert.Contains("link AC_TABLE3: RGBA(1.000, 1.000, 1.000, 1.000)", s.Run("point CONTENT/Title", "inspect CONTENT/Body"));

            s.Run("click CONTENT/Body https://example.org/surveys", "click CONTENT/Body ESPT_PDF", "wait 1");
            Assert.Contains("https://example.org/surveys", s.Opened);
            Assert.Contains(".pdf", s.Opened);
            Assert.Contains("DecisionTrees/Pages/DT_INDEX/Title", s.Run("click CONTENT/Body DECISIONTREES", "show"));
            // A module page key opens that exact page, so closing additional content shows the
            // question page and not the objectives page.
            shown = s.Run("click DecisionTrees/Close", "click CONTENT/Body MODULE1_QUESTION", "click AdditionalContent/Close", "show");
            Assert.Contains("Module1/Pages/MODULE1_QUESTION/Title", shown);
            Assert.DoesNotContain("MODULE1_OBJECTIVES/Title", shown);
        }
    }

    [Fact]
    public void SmallComponentsDoWhatTheirCodeSays()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go");
            Assert.Contains("cursor: pointer", s.Run("point Module1Accordion/Module1", "show"));
            Assert.Contains("cursor: default", s.Run("point Module2Accordion/Module2", "show"));
            // ToggleCopy takes on Toggle's colour, which here is not plain white.
            string copy = Colour(s.Run("inspect Module2Accordion/ToggleCopy"));
            Assert.Equal(Colour(s.Run("inspect Module2Accordion/Toggle")), copy);
            Assert.NotEqual("colour: " + Color.white, copy.Trim());
            // The canvas scaler matches height fully.
            Assert.Equal(1f, Object.FindObjectOfType<CanvasScaler>().matchWidthOrHeight);

            string shown = s.Run("click Header/DecisionTrees", "show");
            Assert.Contains("DT_INDEX/Title: Decision trees", shown);
            Assert.Contains("Answer the <style=\"c1\">questions</style> to reveal", shown);
            // The figure is 600 wide where 800 is preferred.
            Assert.Contains("scale: (0.75, 0.75, 1)", s.Run("click DecisionTrees/Close", "click Header/AdditionalContent", "click CONTENT/Body AC_FIGURE2", "inspect FIGURE2/Figure"));
        }
    }
}
