/*
 * Walks module 1 from question to review. It checks that Next stays disabled until a non-blank
 * question is typed, and that leaving the review completes the module and opens module 2.
 */
using Xunit;

public class Module1Tests
{
    [Fact]
    public void QuestionObjectivesTextAndReviewCompleteTheModule()
    {
        using (var s = new Session())
        {
            Assert.Contains("Module1/Next (disabled)", s.Run("click Onboarding/Go", "click Module1/Next", "show"));
            Assert.Contains("Module1/Next (button)", s.Run("type QuestionInput Where are the vectors?", "show"));
            // A question made only of whitespace counts as empty, so Next and the objectives page
            // go back to disabled.
            string shown = s.Run("type QuestionInput  ", "show");
            Assert.Contains("Module1/Next (disabled)", shown);
            Assert.Contains("Pages/MODULE1_SELECTOBJECTIVES (disabled)", shown);
            Assert.Equal(1, DataManager.Instance.GetModuleProgress(1));
            s.Run("type QuestionInput Where are the vectors?", "click Module1/Next", "click Objective2", "click Objective5", "click Module1/Next",
                "type ObjectivesInput Find them fast.", "click Module1/Next");
            shown = s.Run("show");
            // The review lists the chosen objectives under the question, in list order. The text
            // holds literal backslash-n sequences, as show prints them.
            Assert.Contains("MODULE1_REVIEW/Review: <style=\"Highlight\">Question</style>\\nWhere are the vectors?\\n\\n<style=\"Highlight\">Objectives</style>\\n•<indent=1em>Detect presence</indent>\\n•<indent=1em>Measure intervention impact</indent>", shown);
            Assert.Contains("MODULE1_REVIEW/ObjectivesTextPanel/Text: Find them fast.", shown);
            Assert.Contains("MODULE1_REVIEW/Review2: Continue to module 2", shown);
            shown = s.Run("click Module1/Next", "show");
            Assert.Contains("Module2/Pages/MODULE2_OBJECTIVES/Title", shown);
            Assert.DoesNotContain("Module1/Pages", shown);
            Assert.True(DataManager.Instance.IsModuleCompleted(1));
        }
    }
}
