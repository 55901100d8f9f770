/*
 * Checks the decision-tree screen end to end by driving a Session with text commands and matching
 * the text that Run returns: answers revealing outcomes, PNG export, undo, redo and reveal all,
 * zoom limits, revealed items kept in a saved plan, and screens reopened after closing. Every test
 * starts from OpenTree, which clicks past onboarding, the header button and the index link to tree
 * DECISIONTREES_1_1, and disposes the session at the end of its using block. The asserts match
 * slash-joined object paths in the text that show prints.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DecisionTreeTests
{
    /// <summary>
    /// Prefix under which the nodes of the first tree appear in the show output; Content is the
    /// inspect command whose output carries the zoom scale.
    /// </summary>
    private const string Tree = "DT_1_1/Tree/Content/DECISIONTREES_1_1_TITLE/";
    private const string Content = "inspect DT_1_1/Tree/Content";

    /// <summary>
    /// Leaves the session on the first tree with only its question and answer buttons revealed,
    /// which the tests below take as their starting point.
    /// </summary>
    private static Session OpenTree()
    {
        var s = new Session();
        s.Run("click Onboarding/Go", "click Header/DecisionTrees", "click DT_INDEX/Body DECISIONTREES_1_1");
        return s;
    }

    /// <summary>
    /// Reads four bytes as a big-endian 32-bit value. A PNG starts with an 8-byte signature and
    /// then the IHDR chunk, so width sits at offset 16 and height at 20. 0x89 shifted left by 24
    /// gives a negative int, hence the uint cast when the signature is compared.
    /// </summary>
    private static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

    [Fact]
    public void TreeFromItsLinkRevealsAnswersAndExportsAPng()
    {
        using (Session s = OpenTree())
        {
            // Before any answer, both answer buttons show and no outcome does, Group1 in the side
            // list is checked and Group2's pages are collapsed.
            string shown = s.Run("show");
            Assert.Contains(Tree + "Question/Text: Is the disease known to be present in the area?", shown);
            Assert.Contains(Tree + "AnswerNo/No (button)", shown);
            Assert.DoesNotContain("Outcome", shown);
            Assert.Contains("Side/Group1 [x]", shown);
            Assert.DoesNotContain("Group2/Pages", shown);
            // Answering Yes reveals its outcome and removes the No button as well, not only the
            // one clicked.
            shown = s.Run("click Yes", "show");
            Assert.Contains(Tree + "OutcomeYes/Text: Use a targeted survey.", shown);
            Assert.DoesNotContain("AnswerNo", shown);
            // The line joining the Yes answer to its outcome is drawn in the colour (0.2, 0.4,
            // 0.8).
            Assert.Contains("RGBA(0.200, 0.400, 0.800, 1.000)", s.Run("inspect Line_AnswerYes_OutcomeYes"));

            // The path given after the click answers the save dialog, and the session then waits
            // before the file is read.
            string png = Path.Combine(s.Home, "tree.png");
            Assert.Contains("[save dialog] Title: Export the decision tree", s.Run("click Export", png, "wait 2"));
            byte[] bytes = File.ReadAllBytes(png);
            Assert.Equal(0x89504E47, (uint)BigEndian(bytes, 0));
            // Question, Yes and its outcome span 900x600 units, fitted at 815/640 (the frame height over the padded
            // height): 1146.1x764.1 pixels, whole-pixel edges, plus a 19-pixel white margin on each side.
            Assert.Equal(new[] { 1185, 803 }, new[] { BigEndian(bytes, 16), BigEndian(bytes, 20) });
            // LoadImage flips the rows, so GetPixel counts y from the bottom: (5, 5) lies in the
            // 19-pixel white margin, and (600, 400), near the middle of 1185x803, is black.
            var image = new Texture2D(2, 2);
            image.LoadImage(bytes);
            Assert.Equal(Color.white, image.GetPixel(5, 5));
            Assert.Equal(Color.black, image.GetPixel(600, 400));
            // The exported file is among the paths the session records as opened.
            Assert.Contains(png, s.Opened);

            // Choosing a tree from Group2 moves the check mark from Group1 to Group2.
            shown = s.Run("click Group2", "click DECISIONTREES_2_3", "show");
            Assert.Contains("Side/Group1 [ ]", shown);
            Assert.Contains("Side/Group2 [x]", shown);
        }
    }

    [Fact]
    public void UndoRedoAndRevealAllKeepTheirSteps()
    {
        using (Session s = OpenTree())
        {
            // Restarting a fresh tree reveals nothing new, so its step is dropped.
            Assert.Contains("Tools/Undo (disabled)", s.Run("click Restart", "show"));
            // Undoing the only step brings back the start: both answers, no outcome, Undo disabled
            // again and Redo now enabled.
            string shown = s.Run("click Yes", "click Undo", "show");
            Assert.Contains(Tree + "AnswerNo/No (button)", shown);
            Assert.DoesNotContain("Outcome", shown);
            Assert.Contains("Tools/Undo (disabled)", shown);
            Assert.Contains("Tools/Redo (button)", shown);
            // Redo restores the outcome and uses up the only redo step.
            shown = s.Run("click Redo", "show");
            Assert.Contains("OutcomeYes", shown);
            Assert.Contains("Tools/Redo (disabled)", shown);
            // A new step empties the redo stack.
            Assert.Contains("Tools/Redo (disabled)", s.Run("click Undo", "click No", "show"));

            // RevealAll shows the outcome of each answer and takes every answer button away.
            shown = s.Run("click RevealAll", "show");
            Assert.Contains(Tree + "OutcomeYes/Text", shown);
            Assert.Contains(Tree + "OutcomeNo/Text", shown);
            Assert.DoesNotContain("Answer", shown);
            // The second reveal all adds nothing: undo goes back to before the first.
            shown = s.Run("click RevealAll", "click Undo", "show");
            Assert.Contains(Tree + "AnswerNo/No (button)", shown);
            Assert.DoesNotContain("OutcomeYes", shown);

            // Restart on a tree that has changed counts as a step, unlike the first Restart, so
            // Undo stays enabled.
            shown = s.Run("click Restart", "show");
            Assert.Contains(Tree + "AnswerYes/Yes (button)", shown);
            Assert.DoesNotContain("Outcome", shown);
            Assert.Contains("Tools/Undo (button)", shown);
        }
    }

    [Fact]
    public void ZoomStaysBetweenTheFittedScaleAndItsMaximum()
    {
        using (Session s = OpenTree())
        {
            // The start items span 1340 padded units: the smallest scale fits them into the 1500-unit frame.
            Assert.Contains("scale: (1.119, 1.119, 1)", s.Run("click ZoomOut", Content));
            // One ZoomIn gives 1.231, which is 1.1 times 1.119.
            Assert.Contains("scale: (1.231, 1.231, 1)", s.Run("click ZoomIn", Content));
            // Three more steps would go past 1.5, so the scale stops at that maximum.
            Assert.Contains("scale: (1.5, 1.5, 1)", s.Run("click ZoomIn", "click ZoomIn", "click ZoomIn", Content));
            // Scrolling down 5 lowers 1.5 to 1.125; the next scroll would go lower still, so it
            // stops at the fitted 1.119.
            Assert.Contains("scale: (1.125, 1.125, 1)", s.Run("scroll Tree -5", Content));
            Assert.Contains("scale: (1.119, 1.119, 1)", s.Run("scroll Tree -5", Content));
        }
    }

    [Fact]
    public void RevealedItemsComeBackFromThePlanFile()
    {
        using (Session s = OpenTree())
        {
            // The path after ctrl+s answers the save dialog, so the revealed Yes outcome is
            // written to plan.espt.
            s.Run("click Yes", "key ctrl+s", Path.Combine(s.Home, "Documents", "plan.espt"));
            s.Start();
            // After Start the tree is reached again by opening the plan from the recent list, so
            // the revealed outcome must come from the file.
            string shown = s.Run("click RecentFile(Clone)", "click Header/DecisionTrees", "click DT_INDEX/Body DECISIONTREES_1_1", "show");
            Assert.Contains(Tree + "OutcomeYes/Text", shown);
            Assert.DoesNotContain("AnswerNo", shown);
            // The second tree was never answered: its No button shows and no outcome does, so
            // reveals are stored per tree.
            shown = s.Run("click DECISIONTREES_1_2", "show");
            Assert.Contains("DT_1_2/Tree/Content/DECISIONTREES_1_2_TITLE/AnswerNo/No (button)", shown);
            Assert.DoesNotContain("Outcome", shown);
        }
    }

    [Fact]
    public void BothScreensOpenAgainAfterCloseWithTheTreeKept()
    {
        using (Session s = OpenTree())
        {
            // Closing the screen and opening the same tree again keeps both the revealed outcome
            // and the undo history.
            string shown = s.Run("click Yes", "click DecisionTrees/Close", "click Header/DecisionTrees", "click DT_INDEX/Body DECISIONTREES_1_1", "show");
            Assert.Contains(Tree + "OutcomeYes/Text", shown);
            Assert.Contains("Tools/Undo (button)", shown);
            // The side-list entry of the open tree is shown in bold and underlined.
            Assert.Contains("font style: Bold, Underline", s.Run("inspect Group1/Pages/DECISIONTREES_1_1/Label"));
            // The AdditionalContent screen reopens on its content page after Close, and its
            // DECISIONTREES link leads back to the decision-tree index.
            shown = s.Run("click DecisionTrees/Close", "click Header/AdditionalContent", "click AdditionalContent/Close", "click Header/AdditionalContent", "show");
            Assert.Contains("AdditionalContent/Pages/CONTENT/Title", shown);
            Assert.Contains("DecisionTrees/Pages/DT_INDEX/Title", s.Run("click CONTENT/Body DECISIONTREES", "show"));
        }
    }
}
