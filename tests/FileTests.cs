/*
 * Checks saving and opening plans through the menu, the recent list and the documents page, the
 * prompt that appears on New or quit with unsaved changes, and that the temporary file is removed
 * after a save or a discard. Each test drives a Session with text commands, answers save and open
 * dialogs by passing a path as the next command, and reads the show output. Plan files sit in the
 * Documents folder under the session's Home unless a test says otherwise.
 */
using System.IO;
using Xunit;

public class FileTests
{
    /// <summary>
    /// The name may lack .espt: the first test saves "plan1" and expects plan1.espt on disk.
    /// </summary>
    private static string Plan(Session s, string name) => Path.Combine(s.Home, "Documents", name);

    [Fact]
    public void SaveAsNewAndOpenFromTheRecentList()
    {
        using (var s = new Session())
        {
            string plan = Plan(s, "plan1");
            // Gives the plan content: a question typed on the third page and two objectives
            // checked on the next.
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Where?",
                "click Module1/Next", "click Objective2", "click Objective5");
            // Save As with a name that has no extension writes plan1.espt, removes the temporary
            // file and shows the full path in the header.
            Assert.Contains("[save dialog]", s.Run("click Menu", "click MenuPanel/Panel/SaveAs", plan));
            Assert.True(File.Exists(plan + ".espt"));
            Assert.False(File.Exists(s.Data("tempfile")));
            Assert.Contains("Header/FileName: " + plan + ".espt", s.Run("show"));
            // New starts an empty plan: after moving to the question page its input is blank.
            string shown = s.Run("click Menu", "click MenuPanel/Panel/New", "show");
            Assert.Contains("QuestionInput []", s.Run("click Module1/Next", "show"));
            // ctrl+s on the new plan, never saved, asks for a path, here plan2 in Documents.
            s.Run("type QuestionInput Other?", "key ctrl+s", Plan(s, "plan2"));
            // The Open screen lists both plans; #2 picks the second recent entry, which the
            // following asserts show to be plan1 with its two objectives.
            shown = s.Run("click Menu", "click MenuPanel/Panel/Open", "show");
            Assert.Contains("RecentFile(Clone)/Name: plan1.espt", shown);
            shown = s.Run("click RecentFile(Clone)#2", "show");
            Assert.Contains("Objective2 [x]", shown);
            Assert.Contains("Objective5 [x]", shown);
            // Going back one page shows the question saved in plan1.
            Assert.Contains("QuestionInput [Where?]", s.Run("click Module1/Back", "show"));
        }
    }

    [Fact]
    public void UnsavedChangesAskSaveDontSaveOrCancel()
    {
        using (var s = new Session())
        {
            string plan = Plan(s, "asked.espt");
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput First?");
            // New with unsaved text opens the Unsaved changes dialog instead of clearing the plan.
            string shown = s.Run("click Menu", "click MenuPanel/Panel/New", "show");
            Assert.Contains("GenericDialog/Panel/Title: Unsaved changes", shown);
            // Button3 cancels: the dialog closes and the typed question stays.
            Assert.Contains("QuestionInput [First?]", s.Run("click GenericDialog/Panel/Button3", "show"));
            // Button2 discards the changes, so the next New goes ahead and the question is blank.
            Assert.Contains("QuestionInput []", s.Run("click Menu", "click MenuPanel/Panel/New", "click GenericDialog/Panel/Button2", "click Module1/Next", "show"));
            // Button1 saves first, so the save dialog takes the path asked.espt before New goes
            // ahead.
            s.Run("type QuestionInput Second?", "click Menu", "click MenuPanel/Panel/New", "click GenericDialog/Panel/Button1", plan);
            Assert.True(File.Exists(plan));
            Assert.False(File.Exists(s.Data("tempfile")));
            // Reopening the saved plan from the recent list and going to its question page shows
            // the text saved through the dialog.
            Assert.Contains("QuestionInput [Second?]", s.Run("click Menu", "click MenuPanel/Panel/Open", "click RecentFile(Clone)", "click SidePanel/Module1Accordion/Pages/MODULE1_QUESTION", "show"));
        }
    }

    [Fact]
    public void QuitWithUnsavedChangesAsksFirstAndCancelKeepsRunning()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Keep?");
            // Quitting with unsaved changes shows the dialog and does not set the quit request.
            Assert.Contains("GenericDialog/Panel/Title: Unsaved changes", s.Run("quit", "show"));
            Assert.False(UnityEngine.Host.QuitRequested);
            s.Run("click GenericDialog/Panel/Button3");
            Assert.False(UnityEngine.Host.QuitRequested);
            // Button2, don't save, lets the quit through and removes the temporary file.
            s.Run("quit", "click GenericDialog/Panel/Button2");
            Assert.True(UnityEngine.Host.QuitRequested);
            Assert.False(File.Exists(s.Data("tempfile")));
        }
    }

    [Fact]
    public void DocumentsPageListsFoldersAndPlansAndBrowses()
    {
        using (var s = new Session())
        {
            // One plan is saved straight into Home and copied into a subfolder, so the documents
            // page has a folder and a plan to list.
            string plan = Path.Combine(s.Home, "docs.espt");
            string sub = Path.Combine(s.Home, "Sub");
            Directory.CreateDirectory(sub);
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Browse?", "key ctrl+s", plan);
            File.Copy(plan, Path.Combine(sub, "inner.espt"));
            // The commands open the documents page, enter the folder, go back to its parent,
            // browse from there with a relative path, then browse again from the Open screen and
            // answer the dialog with an empty path.
            string shown = s.RunProgram("", "click RecentFile(Clone)", "click Menu", "click MenuPanel/Panel/Open", "click DocumentsPage", "show",
                "click Folder(Clone)", "show", "click Parent", "show", "click BrowseHere", "Sub/inner.espt", "show", "click Menu", "click MenuPanel/Panel/Open", "click Recent/Browse", "", "show");
            // Splitting at "cursor: " gives one piece per show listing, in order, which the
            // asserts index 0 to 4.
            string[] shows = shown.Split(new[] { "cursor: " }, System.StringSplitOptions.None);
            Assert.Contains("Documents/List/Folder(Clone)/Name: Sub", shows[0]);
            Assert.Contains("Documents/List/DocumentFile(Clone)/Name: docs.espt", shows[0]);
            Assert.Contains("OpenScreen/Close (button)", shows[0]);
            // Inside the subfolder the path only has to start with Home and a slash; after Parent,
            // shows[2] must end exactly at Home, marked by the newline.
            Assert.Contains("Documents/Path: " + s.Home + "/", shows[1]);
            Assert.Contains("Documents/Path: " + s.Home + "\n", shows[2]);
            // The open dialog starts in the folder the documents page shows, so the relative
            // answer Sub/inner.espt opens the copy.
            Assert.Contains("[open dialog] Title: Open plan  folder: " + s.Home, shown);
            Assert.Contains("Header/FileName: " + Path.Combine(sub, "inner.espt"), shows[3]);
            // Answering the second dialog with an empty path leaves the Open screen showing.
            Assert.Contains("OpenScreen/Title", shows[4]);
        }
    }
}
