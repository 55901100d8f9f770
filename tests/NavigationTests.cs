/*
 * Checks navigation state: which menu entries are enabled and italic, that shortcuts fire only
 * with their exact modifiers, and how the modules navigation and side panel follow module
 * completion. CompleteModule1 is the shared script that finishes module 1 with minimal answers.
 */
using System.IO;
using Xunit;

public class NavigationTests
{
    /// <summary>
    /// Finishes module 1 with one-word answers and one objective. The last Next leaves the review
    /// for module 2.
    /// </summary>
    private static void CompleteModule1(Session s)
    {
        s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Q?", "click Module1/Next", "click Objective3",
            "click Module1/Next", "type ObjectivesInput O.", "click Module1/Next", "click Module1/Next");
    }

    [Fact]
    public void MenuPanelEnablesItsEntriesFromTheDataState()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go");
            s.Start();
            // A new plan from the open screen has nothing to save yet, so Save is disabled with an
            // italic label while Save As and Report stay enabled.
            string shown = s.Run("click OpenScreen/New", "click Menu", "show");
            Assert.Contains("MenuPanel/Panel/Save (disabled)", shown);
            Assert.Contains("MenuPanel/Panel/SaveAs (button)", shown);
            Assert.Contains("MenuPanel/Panel/Report (button)", shown);
            Assert.Contains("font style: Italic", s.Run("inspect MenuPanel/Panel/Save/Label"));
            Assert.DoesNotContain("MenuPanel/Panel", s.Run("click MenuPanel/Close", "show"));
            // One Next click is enough to enable Save, and its label turns back to the normal
            // font.
            Assert.Contains("MenuPanel/Panel/Save (button)", s.Run("click Module1/Next", "click Menu", "show"));
            Assert.Contains("font style: Normal", s.Run("inspect MenuPanel/Panel/Save/Label"));
        }
    }

    [Fact]
    public void ShortcutsNeedExactlyTheirModifiers()
    {
        using (var s = new Session())
        {
            string plan = Path.Combine(s.Home, "keys.espt");
            s.Run("click Onboarding/Go", "click Module1/Next");
            // A bare s and ctrl+alt+s open no dialog, while ctrl+s saves to the typed path.
            // ctrl+shift+s opens the dialog again, and an empty answer closes it.
            Assert.DoesNotContain("[save dialog]", s.Run("key s", "key ctrl+alt+s"));
            Assert.Contains("[save dialog]", s.Run("key ctrl+s", plan));
            Assert.True(File.Exists(plan));
            Assert.Contains("[save dialog]", s.Run("key ctrl+shift+s", ""));
            Assert.Contains("Showing localised texts, fallback to localisation sheet keys", s.Run("key ctrl+shift+l", "show"));
        }
    }

    [Fact]
    public void ModulesNavigationAndSidePanelFollowCompletion()
    {
        using (var s = new Session())
        {
            string shown = s.Run("click Onboarding/Go", "show");
            Assert.DoesNotContain("ModulesNavigation", shown);
            Assert.DoesNotContain("Module2Accordion/Pages", shown);
            Assert.Contains("ModulesNavigation/Module2 (disabled)", s.Run("click Modules", "show"));
            // Locked module 2 shows bold italic text and a button that cannot be clicked. In
            // module 1 the current page is bold underlined and a later page italic underlined.
            shown = s.Run("inspect Module2Accordion/Title", "inspect SidePanel/Module2Accordion/Module2");
            Assert.Contains("font style: Bold, Italic", shown);
            Assert.Contains("interactable: False", shown);
            Assert.Contains("font style: Bold, Underline", s.Run("inspect Module1Accordion/Pages/MODULE1_OBJECTIVES/Label"));
            Assert.Contains("font style: Italic, Underline", s.Run("inspect Module1Accordion/Pages/MODULE1_REVIEW/Label"));
            CompleteModule1(s);
            // Completing module 1 opens the module 2 accordion and removes the italic.
            Assert.Contains("isOn: True", s.Run("inspect Module2Accordion"));
            Assert.Contains("font style: Bold\n", s.Run("inspect Module2Accordion/Title").Replace("\r", ""));
            shown = s.Run("click Modules", "show");
            Assert.Contains("ModulesNavigation/Module2 (button)", shown);
            Assert.Contains("ModulesNavigation/Module3 (disabled)", shown);
            // Choosing module 1 in the navigation lands on its review page and closes the
            // navigation.
            shown = s.Run("click ModulesNavigation/Module1", "show");
            Assert.Contains("Module1/Pages/MODULE1_REVIEW/Title", shown);
            Assert.DoesNotContain("ModulesNavigation", shown);
            Assert.Contains("isOn: True", s.Run("inspect Module1Accordion"));
            Assert.Contains("Module2/Pages/MODULE2_OBJECTIVES/Title", s.Run("click SidePanel/Module2Accordion/Module2", "show"));
        }
    }
}
