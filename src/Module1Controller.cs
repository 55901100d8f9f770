/*
 * Drives the module 1 pages: the learner enters a question, ticks objectives, writes objectives in
 * their own words and sees a review built from those answers. Each answer is stored in
 * DataManager. RefreshPageContent fills the widgets from the stored data, and the input callbacks
 * save edits and then call UpdatePageButtons. GetNextBackButtons and GetCustomUnlock enable the
 * next button and unlock pages only once the relevant answer exists. Finishing the review marks
 * the module completed and opens module 2.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Module1Controller : ModuleController
{
    [Header("Module 1")]
    [SerializeField] TMP_InputField _questionInput;

    /// <summary>
    /// Indexed by objective number minus one, so it needs at least DataManager.OBJECTIVES_COUNT
    /// entries; both the refresh loop and OnObjectivesTogglesChanged index it directly.
    /// </summary>
    [SerializeField] Toggle[] _objectivesToggles;
    [SerializeField] TMP_InputField _objectivesInput;

    /// <summary>
    /// The review template is split at a #BREAK# marker: the text before it goes to _reviewText and
    /// the text after it goes to _reviewText2.
    /// </summary>
    [SerializeField] TextMeshProUGUI _reviewText, _reviewText2;
    /// <summary>
    /// Shown only when the free-text objectives are not blank, so an empty answer leaves no empty
    /// box between the two review texts.
    /// </summary>
    [SerializeField] GameObject _reviewObjectivesTextPanel;
    [SerializeField] TextMeshProUGUI _reviewObjectivesText;

    protected override int MODULE => 1;
    /// <summary>
    /// The review page index, which is the page a fully progressed module resumes at.
    /// </summary>
    protected override int MAX_PROGRESS => GetPageIndex("MODULE1_REVIEW");

    protected override void RefreshPageContent()
    {
        switch (CurrentPage)
        {
            case "MODULE1_QUESTION":
                _questionInput.text = DataManager.Instance.GetM1Question();
                break;
            case "MODULE1_SELECTOBJECTIVES":
                // DataManager numbers objectives from 1, while the toggle array starts at 0.
                for (int i = 0; i < DataManager.OBJECTIVES_COUNT; i++)
                    _objectivesToggles[i].isOn = DataManager.Instance.GetM1Objective(i + 1);
                break;
            case "MODULE1_FORMULATEOBJECTIVES":
                _objectivesInput.text = DataManager.Instance.GetM1ObjectivesText();
                break;
            case "MODULE1_REVIEW":
                {
                    string objectives = "";
                    int count = 0;
                    // Builds one TextMeshPro bullet per selected objective, using that objective's
                    // label text. count++ inserts a newline before every bullet except the first.
                    // With objectives 2 and 4 selected this gives two bullet lines; with none
                    // selected, #OBJECTIVES# becomes empty.
                    for (int i = 1; i <= DataManager.OBJECTIVES_COUNT; i++)
                        if (DataManager.Instance.GetM1Objective(i))
                            objectives += (count++ > 0 ? "\n" : "") + "•<indent=1em>" + TextManager.GetText($"MODULE1_SELECTOBJECTIVES_{i}") + "</indent>";

                    string objectivesText = DataManager.Instance.GetM1ObjectivesText();
                    _reviewObjectivesTextPanel.SetActive(!string.IsNullOrWhiteSpace(objectivesText));
                    _reviewObjectivesText.text = objectivesText;
                    // The free text is shown in its own panel, so the #OBJECTIVESTEXT# placeholder
                    // is replaced by the marker at which the review is split around that panel.
                    objectivesText = "#BREAK#";

                    // If the text has no CustomHighlight component, the ?. operator passes a null
                    // style.
                    _reviewText.text = TextManager.GetText("MODULE1_REVIEW_TEXT", highlighter: _reviewText.GetComponent<CustomHighlight>()?.Style)
                        .Replace("#QUESTION#", DataManager.Instance.GetM1Question())
                        .Replace("#OBJECTIVES#", objectives)
                        .Replace("#OBJECTIVESTEXT#", objectivesText);

                    if (objectivesText == "#BREAK#")
                    {
                        string text = _reviewText.text;
                        // Splits at the first marker only. If the template has no #OBJECTIVESTEXT#
                        // placeholder, the marker is absent and the whole review stays in
                        // _reviewText.
                        int index = text.IndexOf("#BREAK#");
                        if (index >= 0)
                        {
                            _reviewText.text = text.Substring(0, index).Trim();
                            text = text.Substring(index + "#BREAK#".Length);
                            _reviewText2.text = text.TrimStart();
                        }
                    }
                    else
                        _reviewText2.text = "";
                }
                break;
        }
    }

    protected override void GetNextBackButtons(ref string nextButtonText, ref string backButtonText)
    {
        // Only the default case uses the stored progress.
        int progress = DataManager.Instance.GetModuleProgress(MODULE);
        switch (CurrentPage)
        {
            case "MODULE1_QUESTION":
                // The stored question is saved only on end edit, so OnQuestionTextChanged enables
                // the button live while the learner types.
                _nextButton.interactable = DataManager.Instance.AnyM1QuestionSet();
                nextButtonText = TextManager.GetText("MODULE1_SELECTOBJECTIVES");
                break;
            case "MODULE1_SELECTOBJECTIVES":
                _nextButton.interactable = DataManager.Instance.AnyM1ObjectivesSelected();
                nextButtonText = TextManager.GetText("MODULE1_FORMULATEOBJECTIVES");
                backButtonText = TextManager.GetText("MODULE1_QUESTION");
                break;
            case "MODULE1_FORMULATEOBJECTIVES":
                _nextButton.interactable = DataManager.Instance.AnyM1ObjectivesTextSet();
                nextButtonText = TextManager.GetText("MODULE1_REVIEW");
                backButtonText = TextManager.GetText("MODULE1_SELECTOBJECTIVES");
                break;
            case "MODULE1_REVIEW":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE2");
                backButtonText = TextManager.GetText("MODULE1_FORMULATEOBJECTIVES");
                break;
            // Any other page labels the next button with the page OnNextButtonPressed would resume
            // at, using the same progress thresholds.
            default:
                _nextButton.interactable = true;
                if (progress <= GetPageIndex("MODULE1_QUESTION"))
                    nextButtonText = TextManager.GetText("MODULE1_QUESTION");
                else if (progress <= GetPageIndex("MODULE1_SELECTOBJECTIVES"))
                    nextButtonText = TextManager.GetText("MODULE1_SELECTOBJECTIVES");
                else if(progress <= GetPageIndex("MODULE1_FORMULATEOBJECTIVES"))
                    nextButtonText = TextManager.GetText("MODULE1_FORMULATEOBJECTIVES");
                else  
                    nextButtonText = TextManager.GetText("MODULE1_REVIEW");
                break;
        }
    }

    protected override bool GetCustomUnlock(int pageIndex)
    {
        // pageIndex is one-based into _pageLinks. A page unlocks when its own answer is stored;
        // the review and any other page return false here.
        switch (_pageLinks[pageIndex - 1])
        {
            case "MODULE1_QUESTION":
                return DataManager.Instance.AnyM1QuestionSet();
            case "MODULE1_SELECTOBJECTIVES":
                return DataManager.Instance.AnyM1ObjectivesSelected();
            case "MODULE1_FORMULATEOBJECTIVES":
                return DataManager.Instance.AnyM1ObjectivesTextSet();
        }
        return false;
    }

    public override void OnNextButtonPressed()
    {
        switch (CurrentPage)
        {
            case "MODULE1_QUESTION":
                GoToPage("MODULE1_SELECTOBJECTIVES");
                break;
            case "MODULE1_SELECTOBJECTIVES":
                GoToPage("MODULE1_FORMULATEOBJECTIVES");
                break;
            case "MODULE1_FORMULATEOBJECTIVES":
                GoToPage("MODULE1_REVIEW");
                break;
            case "MODULE1_REVIEW":
                // Finishing the review completes module 1 and switches to module 2.
                UIManager.Instance.SetModuleCompleted(MODULE);
                UIManager.Instance.ChangeModule(MODULE + 1, false);
                break;
            default:
                int progress = DataManager.Instance.GetModuleProgress(MODULE);
                // Resumes at the first page that may still lack an answer. Progress equal to the
                // select-objectives index lands there, and progress past the formulate page leads
                // to the review via MAX_PROGRESS.
                if (progress <= GetPageIndex("MODULE1_QUESTION"))
                    GoToPage("MODULE1_QUESTION");
                else if (progress <= GetPageIndex("MODULE1_SELECTOBJECTIVES"))
                    GoToPage("MODULE1_SELECTOBJECTIVES");
                else if (progress <= GetPageIndex("MODULE1_FORMULATEOBJECTIVES"))
                    GoToPage("MODULE1_FORMULATEOBJECTIVES");
                else
                    GoToPage(MAX_PROGRESS);
                break;
        }
    }

    public override void OnBackButtonPressed()
    {
        // _currentPage is a page index here. Back steps one page; from the first page it leaves
        // the module for the VIDEO_STEP_1 link.
        if (_currentPage > 0)
            GoToPage(_currentPage - 1);
        else
            UIManager.Instance.GoToLink("VIDEO_STEP_1");
    }

    public void OnQuestionTextChanged(string text)
    {
        // Gives live feedback only; the stored question changes in OnQuestionEndEdit.
        _nextButton.interactable = !string.IsNullOrWhiteSpace(text);
    }

    public void OnQuestionEndEdit(string text)
    {
        // The text is saved even when blank, so the stored question and AnyM1QuestionSet follow
        // what is on screen.
        DataManager.Instance.SetM1Question(text);

        // Reset progress when the text is cleared
        if (string.IsNullOrWhiteSpace(text))
            DataManager.Instance.SetModuleProgress(MODULE, GetPageIndex("MODULE1_QUESTION"));

        // Re-evaluates the buttons from the newly stored answer and progress.
        UpdatePageButtons();
    }

    public void OnObjectivesTogglesChanged(int objective)
    {
        // objective is one-based, matching DataManager; unticking the last objective disables the
        // next button once the buttons refresh.
        DataManager.Instance.SetM1Objective(objective, _objectivesToggles[objective - 1].isOn);

        UpdatePageButtons();
    }

    public void OnObjectivesTextChanged(string text)
    {
        // Same live check as for the question; the stored text changes only in
        // OnObjectivesEndEdit.
        _nextButton.interactable = !string.IsNullOrWhiteSpace(text);
    }

    public void OnObjectivesEndEdit(string text)
    {
        DataManager.Instance.SetM1ObjectivesText(text);

        // Reset progress when the text is cleared
        if (string.IsNullOrWhiteSpace(text))
            DataManager.Instance.SetModuleProgress(MODULE, GetPageIndex("MODULE1_FORMULATEOBJECTIVES"));

        // A cleared text has already dropped progress to the formulate page, so the refresh no
        // longer treats the review as reached.
        UpdatePageButtons();
    }
}
