/*
 * Checks three start-up paths through a Session: a first run that lands in module one under an
 * onboarding overlay, a restart in the same HOME that offers an unsaved plan recovered from the
 * temp file, and a separate program process that opens a plan passed as its first argument. Each
 * test owns its Session, whose disposal fails it on logged errors.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunOpensModuleOneWithTheIntroVideo()
    {
        using (var s = new Session())
        {
            string shown = s.Run("show");
            Assert.Contains("Module1/Pages/MODULE1_OBJECTIVES/Title: Module objectives", shown);
            Assert.Contains("Onboarding/Go/Label: Skip", shown);
            Assert.DoesNotContain("Onboarding", s.Run("click Onboarding/Go", "show"));
        }
    }

    [Fact]
    public void LaterRunShowsTheOpenScreenAndRecoversAnUnsavedPlan()
    {
        using (var s = new Session())
        {
            // The two Next clicks reach the question page, and typing there writes the temp file
            // checked below without any save.
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Lost question?");
            Assert.True(File.Exists(s.Data("tempfile")));
            s.Start();
            string shown = s.Run("show");
            Assert.Contains("OpenScreen/Title: Open a plan", shown);
            Assert.Contains("Recent/List/RecentFile(Clone)/Name: Recovered001.espt", shown);
            Assert.DoesNotContain("Module1/Pages", shown);
            Assert.Contains("QuestionInput [Lost question?]", s.Run("click RecentFile(Clone)", "click SidePanel/Module1Accordion/Pages/MODULE1_QUESTION", "show"));
        }
    }

    [Fact]
    public void PlanGivenAsFirstArgumentOpensDirectly()
    {
        using (var s = new Session())
        {
            string plan = Path.Combine(s.Home, "Documents", "arg.espt");
            // The path after the ctrl+s key answers the save dialog.
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput From the command line?", "key ctrl+s", plan);
            Assert.True(File.Exists(plan));
            // A separate mono process gets the quoted path as its first argument.
            string output = s.RunProgram("\"" + plan + "\"", "show");
            Assert.Contains("Header/FileName: " + plan, output);
            Assert.DoesNotContain("OpenScreen/Title", output);
        }
    }
}
