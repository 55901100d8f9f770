/*
 * Checks the module 4 budget: the currency-formatted budget, lines picked from a menu, row totals
 * as count times price, and the total and signed, coloured difference. It also checks the review
 * text and the report dialog. ToModule4 builds a full plan through module 3 with an extra design
 * row, so the second test can check that save, new plan and reopen restore choices across modules.
 */
using System.IO;
using System.Linq;
using Xunit;

public class Module4Tests
{
    private static readonly string[] ToModule4 = Plan.ToModule3.Concat(new[] { "click MODULE3_INDEX/Methods", "click Module3/Next", "click Method8",
        "click Module3Accordion/Pages/MODULE3_INDEX", "click MODULE3_INDEX/Techniques", "click Module3Accordion/Pages/MODULE3_INDEX", "click MODULE3_INDEX/Design",
        "click SurveyType2", Plan.Page("MODULE3_DESIGN_SAMPLINGDESIGN"), "click AddRow", "type Row1(Clone)/Cell1 Town", "click Module3/Next",
        "click Module3/Next", "click Module3/Next", "click Module4/Next", "click Module4/Next" }).ToArray();

    [Fact]
    public void BudgetLinesTotalsAndReport()
    {
        using (var s = new Session())
        {
            string shown = s.Run(ToModule4.Concat(new[] { "type CurrencyInput €", "type BudgetInput 100", "click AddLine", "show" }).ToArray());
            Assert.Contains("BudgetInput [€100.00]", shown);
            Assert.Contains("LineMenu/Item(Clone)/Label: Travel", shown);
            Assert.Contains("Module4/Next (disabled)", shown);
            shown = s.Run("click LineMenu/Item", "type BudgetRow(Clone)/Count 3", "type BudgetRow(Clone)/Price 12.5", Plan.Page("MODULE4_ADVISE"), Plan.Page("MODULE4_BUDGET"), "show");
            Assert.DoesNotContain("LineMenu", shown);
            Assert.Contains("BudgetRow(Clone)/Line [Staff]", shown);
            // 3 × 12.5 gives 37.50, and the budget of 100 minus that total leaves +62.50, shown in
            // green.
            Assert.Contains("BudgetRow(Clone)/Total [€37.50]", shown);
            Assert.Contains("MODULE4_BUDGET/Difference: +€62.50", shown);
            Assert.Contains("RGBA(0.000, 1.000, 0.000, 1.000)", s.Run("inspect MODULE4_BUDGET/Difference"));
            // Of the three lines added, the second gets a typed total of 150 and the third and
            // first are removed. Only that row stays, and its price is taken from the typed total.
            shown = s.Run("click AddLine", "click LineMenu/Item(Clone)#3", "click AddLine", "click LineMenu/Item(Clone)", "type BudgetRow(Clone)/Total#2 150",
                "click BudgetRow(Clone)/Remove#3", "click BudgetRow(Clone)/Remove", "show");
            Assert.DoesNotContain("Staff", shown);
            Assert.DoesNotContain("Travel", shown);
            Assert.Contains("BudgetRow(Clone)/Line [Consumables]", shown);
            Assert.Contains("BudgetRow(Clone)/Price [€150.00]", shown);
            Assert.Contains("MODULE4_BUDGET/Total: €150.00", shown);
            // A total of 150 against a budget of 100 shows the difference of 50 in parentheses and
            // in red.
            Assert.Contains("MODULE4_BUDGET/Difference: (€50.00)", shown);
            Assert.Contains("RGBA(1.000, 0.000, 0.000, 1.000)", s.Run("inspect MODULE4_BUDGET/Difference"));
            // Count 2 times the kept price of 150 gives 300.
            Assert.Contains("BudgetRow(Clone)/Total [€300.00]", s.Run("type BudgetRow(Clone)/Count 2", "show"));
            shown = s.Run("click Module4/Next", "show");
            // The review wraps a negative difference in a red color tag: 100 − 300 shows as
            // (200.00).
            Assert.Contains("MODULE4_REVIEW/Review: <style=\"Highlight\">Budget</style> €100.00\\n<style=\"Highlight\">Total cost</style> €300.00"
                + "\\n<style=\"Highlight\">Difference</style> <color=#FF0000>(€200.00)</color>", shown);
            // The empty answer leaves the report save dialog without a file.
            Assert.Contains("[save dialog] Title: Report", s.Run("click Module4/Next", ""));
            // Showing keys finds no line texts, so the menu shrinks to its first button and grows back.
            shown = s.Run(Plan.Page("MODULE4_BUDGET"), "key ctrl+shift+l", "key ctrl+shift+l", "key ctrl+shift+l", "click AddLine", "show");
            Assert.Contains("LineMenu/Item(Clone)/Label: Other", shown);
        }
    }

    [Fact]
    public void ChoicesSurviveSaveNewAndOpen()
    {
        using (var s = new Session())
        {
            // The plan is saved under Documents in the session home, and after Start the
            // recent-files list offers it.
            string plan = Path.Combine(s.Home, "Documents", "plan.espt");
            s.Run(ToModule4.Concat(new[] { "type CurrencyInput €", "type BudgetInput 80", "click AddLine", "click LineMenu/Item", "type BudgetRow(Clone)/Count 2",
                "type BudgetRow(Clone)/Price 5", Plan.Page("MODULE4_ADVISE"), Plan.Page("MODULE4_BUDGET"), "click Menu", "click MenuPanel/Panel/SaveAs", plan, "click Menu", "click MenuPanel/Panel/New" }).ToArray());
            Assert.Contains("Module1/Pages/MODULE1_OBJECTIVES/Title", s.Run("click Onboarding/Go", "show"));
            s.Start();
            // Reopening from the recent list restores budget 80 and 2 × 5 = 10, which leaves +70,
            // as well as the design row and the choices of modules 2 and 3.
            string shown = s.Run("click RecentFile(Clone)", "show");
            Assert.Contains("BudgetInput [€80.00]", shown);
            Assert.Contains("BudgetRow(Clone)/Line [Staff]", shown);
            Assert.Contains("BudgetRow(Clone)/Total [€10.00]", shown);
            Assert.Contains("MODULE4_BUDGET/Difference: +€70.00", shown);
            Assert.Contains("Table/Row1(Clone)/Cell1 [Town]", s.Run("click Module3Accordion/Module3", Plan.Page("MODULE3_DESIGN_SAMPLINGDESIGN"), "show"));
            shown = s.Run(Plan.Page("MODULE3_REVIEW"), "show");
            Assert.Contains("Susceptibility bioassay", shown);
            Assert.Contains("Longitudinal survey", shown);
            Assert.Contains("DesignPanel/Table/Row1(Clone)/Cell1 [Town]", shown);
            shown = s.Run("click Module2Accordion/Module2", Plan.Page("MODULE2_REVIEW"), "show");
            Assert.Contains("MODULE2_REVIEW/Indicator3_2: Resistance intensity", shown);
        }
    }
}
