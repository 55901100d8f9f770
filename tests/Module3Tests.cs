/*
 * Checks module 3: the index buttons, which read Go before a section is done and Change after,
 * plus the method, technique, survey and site choices and the decision-tree link. It also checks
 * the design table's rows and extra column, and how the review gathers all of these. Both tests
 * start from Plan.ToModule3 and go back to the index between sections.
 */
using System.Linq;
using Xunit;

public class Module3Tests
{
    private const string Index = "Module3Accordion/Pages/MODULE3_INDEX";

    [Fact]
    public void SectionsChoicesAndReview()
    {
        using (var s = new Session())
        {
            string shown = s.Run(Plan.ToModule3.Concat(new[] { "show" }).ToArray());
            Assert.Contains("MODULE3_INDEX/Methods/Label: Go", shown);
            Assert.Contains("Module3/Next (disabled)", shown);
            shown = s.Run("click MODULE3_INDEX/Methods", "click Module3/Next", "show");
            Assert.Contains("MethodPanel8/Method8 [ ]", shown);
            // Only recommended methods are listed until ShowAll is on. The trailing space makes
            // this check target Method1 itself and not longer names that start with it.
            Assert.DoesNotContain("Method1 ", shown);
            Assert.Contains("MethodPanel1/Method1 [ ]", s.Run("click MODULE3_METHODS_SELECT/ShowAll", "show"));
            // Finishing methods and techniques turns the Methods label to Change and offers
            // Design, while Next stays disabled until the design is done.
            shown = s.Run("click Method8", "click " + Index, "click MODULE3_INDEX/Techniques", "click Module3/Next", "click Technique2", "click " + Index, "show");
            Assert.Contains("MODULE3_INDEX/Methods/Label: Change", shown);
            Assert.Contains("MODULE3_INDEX/Design/Label: Go", shown);
            Assert.Contains("Module3/Next (disabled)", shown);
            // The DecisionTree link opens the trees on a specific page for this survey choice, not
            // on the index.
            shown = s.Run("click MODULE3_INDEX/Design", "click SurveyType2", "click DecisionTree", "show");
            Assert.Contains("DecisionTrees/Pages/DT_1_3/Title", shown);
            s.Run("click DecisionTrees/Close", "click Module3/Next", "click SiteType1");
            // The picked site type panel shows white and the others show the tinted colour.
            Assert.Contains("colour: RGBA(1.000, 1.000, 1.000, 1.000)", s.Run("inspect SiteTypePanel1"));
            Assert.Contains("colour: RGBA(1.000, 0.900, 0.700, 1.000)", s.Run("inspect SiteTypePanel2"));
            s.Run("click Module3/Next", "click Module3/Next", "type SitesInput A\\nB\\nC\\nD\\nE\\nF", "click Module3/Next", "type Row1/Cell1 Village",
                "click " + Index, "click Module3/Next");
            shown = s.Run("show");
            Assert.Contains("Review: <style=\"Highlight\">Methods</style> Susceptibility bioassay\\n<style=\"Highlight\">Techniques</style> PCR species identification"
                + "\\n<style=\"Highlight\">Survey type</style> Longitudinal survey <link=\"DECISIONTREES\"><u>Decision trees</u></link>"
                + "\\n<style=\"Highlight\">Site type</style> Sentinel sites <link=\"MODULE3_DESIGN_SENTINELGUIDANCE\">", shown);
            Assert.Contains("MODULE3_REVIEW/SitesPanel/Text: A\\nB\\nC\\nD\\nE\\nF", shown);
            Assert.Contains("MODULE3_REVIEW/DesignPanel/Table/Row1/Cell1 [Village]", shown);
            // A review link carries a page key and opens that page. Next on that page reads Review
            // and returns to the review before module 4.
            shown = s.Run("click MODULE3_REVIEW/Review MODULE3_DESIGN_SENTINELGUIDANCE", "show");
            Assert.Contains("MODULE3_DESIGN_SENTINELGUIDANCE/Title", shown);
            Assert.Contains("Module3/Next/Label: Review", shown);
            Assert.Contains("MODULE3_REVIEW/Title", s.Run("click Module3/Next", "show"));
            Assert.Contains("Module4/Pages/MODULE4_OBJECTIVES/Title", s.Run("click Module3/Next", "show"));
        }
    }

    [Fact]
    public void DesignTableKeepsTwoRowsAndItsExtraColumn()
    {
        using (var s = new Session())
        {
            string shown = s.Run(Plan.ToModule3.Concat(new[] { "click MODULE3_INDEX/Methods", "click " + Index,
                "click MODULE3_INDEX/Techniques", "click " + Index, "click MODULE3_INDEX/Design", Plan.Page("MODULE3_DESIGN_SAMPLINGDESIGN"), "show" }).ToArray());
            Assert.Contains("Table/Row0/Cell1 [Site]", shown);
            // The table starts with header row 0 and one body row whose Remove is disabled, so it
            // never drops below two rows.
            Assert.Contains("Table/Row1/Remove (disabled)", shown);
            Assert.DoesNotContain("Cell5", shown);
            // Two added rows are clones of Row1. Removing Row1 leaves Row0 and two clones, and the
            // extra column adds Cell5 to all three rows while its toggle label turns to a minus
            // sign.
            shown = s.Run("click AddRow", "click AddRow", "click Row1/Remove", "click ExtraColumn", "type Row0/Cell5 Season", "show");
            Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("/Cell5 [")));
            Assert.Contains("Row1(Clone)/Remove (button)", shown);
            Assert.Contains("ExtraColumn/Label: -", shown);
            shown = s.Run("click " + Index, "click Module3/Next", "show");
            Assert.Contains("DesignPanel/Table/Row0/Cell5 [Season]", shown);
            // The review mirrors the table, so it shows three rows and the typed extra-column
            // header.
            Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("DesignPanel/Table/Row") && l.Contains("/Cell1 [")));
            // Removing one clone brings the table back to two rows, and turning the column off
            // clears Cell5 from the review.
            shown = s.Run(Plan.Page("MODULE3_DESIGN_SAMPLINGDESIGN"), "click Row1(Clone)/Remove", "click ExtraColumn", Plan.Page("MODULE3_REVIEW"), "show");
            Assert.DoesNotContain("Cell5", shown);
            Assert.Equal(2, shown.Split('\n').Count(l => l.Contains("DesignPanel/Table/Row") && l.Contains("/Cell1 [")));
            Assert.Contains("<link=\"MODULE3_METHODS_SELECT\"><u>Select methods</u></link>", shown);
            shown = s.Run(Plan.Page("MODULE3_DESIGN_SAMPLINGDESIGN"), "show");
            Assert.Contains("Row1(Clone)/Remove (disabled)", shown);
            Assert.Contains("ExtraColumn/Label: +", shown);
        }
    }
}
