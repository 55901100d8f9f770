/*
 * Builds reusable command scripts that reach modules 2 and 3, then checks the indicator choice in
 * module 2. It tests which indicators show for the chosen objectives, when Show all can be turned
 * off and what the review lists. Plan.Module2 splices objective clicks into the module 1 path, and
 * ToModule3 extends ToModule2 with one indicator pick.
 */
using System.Linq;
using Xunit;

/// <summary>Typed lines that bring a new plan to a module, as a user does.</summary>
internal static class Plan
{
    public static readonly string[] ToModule2 = Module2(8);

    /// <summary>
    /// Each objective number becomes a click on ObjectiveN between the question page and the
    /// objectives-text page. The last Next leaves the module 1 review for module 2.
    /// </summary>
    public static string[] Module2(params int[] objectives) => new[] { "click Onboarding/Go", "click Module1/Next", "type QuestionInput Where do they bite?",
        "click Module1/Next" }.Concat(objectives.Select(o => "click Objective" + o)).Concat(new[] { "click Module1/Next", "type ObjectivesInput Resistance",
        "click Module1/Next", "click Module1/Next" }).ToArray();

    public static readonly string[] ToModule3 = ToModule2.Concat(new[] { "click Module2/Next", "click Module2/Next", "click Indicator3_2",
        "click Module2/Next", "click Module2/Next", "click Module2/Next" }).ToArray();

    /// <summary>
    /// page[6] is the module digit. For example, MODULE3_REVIEW gives click
    /// Module3Accordion/Pages/MODULE3_REVIEW.
    /// </summary>
    public static string Page(string page) => "click Module" + page[6] + "Accordion/Pages/" + page;
}

public class Module2Tests
{
    private const string Indicators = "Module2/Pages/MODULE2_INDICATORS/";

    [Fact]
    public void ChosenIndicatorsAreReviewedAndLeadToModule3()
    {
        using (var s = new Session())
        {
            string shown = s.Run(Plan.ToModule2.Concat(new[] { "click Module2/Next", "click Module2/Next", "show" }).ToArray());
            // With objective 8 alone, indicator 1_1 is not recommended and stays hidden until Show
            // all is on.
            Assert.Contains(Indicators + "Panel3_5/Indicator3_5 [ ]", shown);
            Assert.DoesNotContain("Indicator1_1", shown);
            Assert.Contains("Module2/Next (disabled)", shown);
            shown = s.Run("click ShowAll", "click Indicator1_1", "click Indicator3_2", "show");
            // Picking the hidden 1_1 locks Show all on and shows the notice. Both picks then
            // appear in the review in list order.
            Assert.Contains(Indicators + "ShowAll [x] (disabled)", shown);
            Assert.Contains("Show all stays on while a non-recommended indicator is chosen.", shown);
            shown = s.Run("click Module2/Next", "click Module2/Next", "show");
            string[] reviewed = shown.Split('\n').Where(l => l.Contains("MODULE2_REVIEW/Indicator")).ToArray();
            Assert.Equal(new[] { "Species presence", "Resistance intensity" }, reviewed.Select(l => l.Substring(l.IndexOf(": ") + 2)));
            Assert.Contains("Module3/Pages/MODULE3_INDEX/Title: Sections", s.Run("click Module2/Next", "show"));
        }
    }

    [Fact]
    public void ShowAllFollowsTheRecommendationOfTheChosenObjectives()
    {
        using (var s = new Session())
        {
            string shown = s.Run(Plan.Module2(2, 8).Concat(new[] { "click Module2/Next", "click Module2/Next", "show" }).ToArray());
            Assert.Contains("Indicator4_4 [ ]", shown);
            Assert.Contains("Indicator1_1 [ ]", shown);
            Assert.DoesNotContain("Indicator1_3", shown);
            Assert.Contains("Module2Accordion/Pages/MODULE2_THEMES (disabled)", shown);
            // Clicking 1_3 twice picks it and then drops it. No non-recommended choice is left, so
            // Show all stays enabled.
            shown = s.Run("click ShowAll", "click Indicator1_3", "click Indicator1_3", "show");
            Assert.Contains(Indicators + "ShowAll [x]\n", shown.Replace("\r", ""));
            Assert.Contains("Module2Accordion/Pages/MODULE2_THEMES (disabled)", shown);
            // Picking the recommended 4_4 enables the themes page. Show all can then be turned
            // off, which hides 1_3 again.
            shown = s.Run("click Indicator4_4", "click ShowAll", "show");
            Assert.Contains(Indicators + "ShowAll [ ]", shown);
            Assert.Contains("ShowAll/Text: Show all indicators", shown);
            Assert.DoesNotContain("Indicator1_3", shown);
            Assert.Contains("Module2Accordion/Pages/MODULE2_THEMES (button)", shown);
        }
    }
}
