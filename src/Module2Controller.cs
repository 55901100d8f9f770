/*
 * Runs module 2, where the learner picks indicators from a list filtered by the objectives chosen
 * in module 1. An indicator counts as recommended when one of the objective numbers in its text
 * entry is selected in module 1. Recommended indicators are shown in the regular colour; the
 * others get the highlight colour and are visible only while the show-all toggle is on. Indicators
 * form groups sized by DataManager.INDICATORS_COUNT, and the panel, toggle and review arrays all
 * use a flat position that runs through the groups in order. Selections are stored as they change,
 * and the review page shows a panel for each selected indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Module2Controller : ModuleController
{
    [Header("Module 2")]
    [SerializeField] Color _panelsRegularColor = Color.white;
    [SerializeField] Color _panelsHighlightColor = Color.white;

    /// <summary>
    /// One header per group, turned on when at least one indicator panel in that group is made
    /// visible.
    /// </summary>
    [SerializeField] GameObject[] _indicatorsHeaders;
    /// <summary>
    /// Indexed by flat position. Each child's Image is recoloured, so every child needs an Image
    /// component.
    /// </summary>
    [SerializeField] Transform[] _indicatorsPanels;
    [SerializeField] Toggle _showAllToggle;
    [SerializeField] TextMeshProUGUI _showAllText;
    /// <summary>
    /// Indexed by flat position, like _indicatorsPanels.
    /// </summary>
    [SerializeField] Toggle[] _indicatorsToggles;

    /// <summary>
    /// Indexed by flat position; a panel is active exactly when its indicator is stored as
    /// selected.
    /// </summary>
    [SerializeField] GameObject[] _indicatorsReviewPanels;

    protected override int MODULE => 2;
    /// <summary>
    /// The review page index, used as the resume target once progress reaches it.
    /// </summary>
    protected override int MAX_PROGRESS => GetPageIndex("MODULE2_REVIEW");

    protected override void RefreshPageContent()
    {
        switch (CurrentPage)
        {
            case "MODULE2_INDICATORS":
                // Refresh toggles
                int i = 0;
                // i holds the flat start of group k. With group sizes {3, 4}, group 2 indicator 1
                // sits at position 3.
                for (int k = 0; k < DataManager.INDICATORS_COUNT.Length; k++)
                {
                    for (int j = 0; j < DataManager.INDICATORS_COUNT[k]; j++)
                        _indicatorsToggles[i + j].isOn = DataManager.Instance.GetM2Indicator(k + 1, j + 1);
                    i += DataManager.INDICATORS_COUNT[k];
                }

                // First, reset everything
                i = 0;
                // Becomes true at the first selected non-recommended indicator and stays true for
                // the rest of the loop.
                bool hasHighlight = false;
                for (int k = 0; k < DataManager.INDICATORS_COUNT.Length; k++)
                {
                    _indicatorsHeaders[k].gameObject.SetActive(false);
                    for (int j = 0; j < DataManager.INDICATORS_COUNT[k]; j++)
                    {
                        bool recommended = IsIndicatorRecommended(k + 1, j + 1);
                        if (recommended)
                        {
                            foreach (Transform t in _indicatorsPanels[i + j])
                                t.GetComponent<Image>().color = _panelsRegularColor;
                        }
                        else
                        {
                            if (!hasHighlight && _indicatorsToggles[i + j].isOn)
                                hasHighlight = true;
                            foreach (Transform t in _indicatorsPanels[i + j])
                                t.GetComponent<Image>().color = _panelsHighlightColor;
                        }

                        // Once hasHighlight is set, every later panel is shown. The call below
                        // then reapplies visibility from the final flag.
                        if (recommended || hasHighlight)
                        {
                            _indicatorsPanels[i + j].gameObject.SetActive(true);
                            _indicatorsHeaders[k].gameObject.SetActive(true);
                        }
                        else
                            _indicatorsPanels[i + j].gameObject.SetActive(false);
                    }
                    i += DataManager.INDICATORS_COUNT[k];
                }

                // Refresh show all
                _showAllToggle.isOn = hasHighlight;
                OnShowAllToggleChanged(hasHighlight);
                break;
            case "MODULE2_REVIEW":
                // The review shows exactly the stored selections, walked with the same flat
                // positions.
                i = 0;
                for (int k = 0; k < DataManager.INDICATORS_COUNT.Length; k++)
                {
                    for (int j = 0; j < DataManager.INDICATORS_COUNT[k]; j++)
                        _indicatorsReviewPanels[i + j].SetActive(DataManager.Instance.GetM2Indicator(k + 1, j + 1));
                    i += DataManager.INDICATORS_COUNT[k];
                }
                break;
        }
    }

    protected override void GetNextBackButtons(ref string nextButtonText, ref string backButtonText)
    {
        int progress = DataManager.Instance.GetModuleProgress(MODULE);
        switch (CurrentPage)
        {
            // The objectives and guidance pages always allow moving on.
            case "MODULE2_OBJECTIVES":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULES_GUIDANCE");
                break;
            case "MODULE2_GUIDANCE":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE2_INDICATORS");
                break;
            // The indicators, themes and review pages all require at least one stored indicator.
            case "MODULE2_INDICATORS":
                _nextButton.interactable = DataManager.Instance.AnyM2IndicatorSelected();
                nextButtonText = TextManager.GetText("MODULE2_REVIEW");
                backButtonText = TextManager.GetText("MODULES_GUIDANCE");
                break;
            case "MODULE2_THEMES":
                _nextButton.interactable = DataManager.Instance.AnyM2IndicatorSelected();
                nextButtonText = TextManager.GetText("MODULE2_REVIEW");
                backButtonText = TextManager.GetText("MODULE2_INDICATORS");
                break;
            case "MODULE2_REVIEW":
                _nextButton.interactable = DataManager.Instance.AnyM2IndicatorSelected();
                nextButtonText = TextManager.GetText("MODULE3");
                backButtonText = TextManager.GetText("MODULE2_INDICATORS");
                break;
            default:
                _nextButton.interactable = true;
                // Other pages label the next button with the indicators page until progress
                // reaches the review.
                if (progress < MAX_PROGRESS)
                    nextButtonText = TextManager.GetText("MODULE2_INDICATORS");
                else
                    nextButtonText = TextManager.GetText("MODULE2_REVIEW");
                break;
        }
    }

    protected override bool GetCustomUnlock(int pageIndex)
    {
        // pageIndex is one-based; only the indicators page has a custom unlock, based on any
        // stored selection.
        switch (_pageLinks[pageIndex - 1])
        {
            case "MODULE2_INDICATORS":
                return DataManager.Instance.AnyM2IndicatorSelected();
        }
        return false;
    }

    /// <summary>
    /// When on, every indicator is shown. When off, only recommended ones stay visible, and hidden
    /// ones lose their ticks so no invisible indicator remains ticked. A group header reappears
    /// when any of its panels is visible.
    /// </summary>
    public void OnShowAllToggleChanged(bool isOn)
    {
        int k = 0;
        for (int i = 0; i < DataManager.INDICATORS_COUNT.Length; i++)
        {
            _indicatorsHeaders[i].gameObject.SetActive(false);
            for (int j = 0; j < DataManager.INDICATORS_COUNT[i]; j++)
            {
                if (isOn || IsIndicatorRecommended(i + 1, j + 1))
                {
                    _indicatorsPanels[k + j].gameObject.SetActive(true);
                    _indicatorsHeaders[i].gameObject.SetActive(true);
                }
                else
                {
                    // Only a toggle that is on is switched off.
                    if (_indicatorsToggles[k + j].isOn)
                        _indicatorsToggles[k + j].isOn = false;
                    _indicatorsPanels[k + j].gameObject.SetActive(false);
                }
            }
            k += DataManager.INDICATORS_COUNT[i];
        }

        UpdatePageButtons();
        UpdateShowAllToggle();
    }

    private bool IsIndicatorRecommended(int group, int indicator)
    {
        // The text entry lists module 1 objective numbers separated by commas; for "1,3" the
        // indicator is recommended when objective 1 or 3 is selected. Entries that fail to parse
        // are skipped, so an entry with no numbers is never recommended.
        foreach (string objectiveText in TextManager.GetText($"MODULE2_INDICATORS_{group}_{indicator}_OBJECTIVES").Split(','))
            if (int.TryParse(objectiveText, out int objective) && DataManager.Instance.GetM1Objective(objective))
                return true;
        return false;
    }

    private void UpdateShowAllToggle()
    {
        // While show-all is on, any stored non-recommended selection locks the toggle and appends
        // a note, because switching show-all off would untick that selection in
        // OnShowAllToggleChanged.
        if (_showAllToggle.isOn)
        {
            _showAllText.text = TextManager.GetText("MODULE2_INDICATORS_SHOWALL_ON", highlighter: _showAllText.GetComponent<CustomHighlight>()?.Style);

            for (int i = 0; i < DataManager.INDICATORS_COUNT.Length; i++)
            {
                for (int j = 0; j < DataManager.INDICATORS_COUNT[i]; j++)
                {
                    // Checks the stored selections rather than the toggle states.
                    if (DataManager.Instance.GetM2Indicator(i + 1, j + 1) && !IsIndicatorRecommended(i + 1, j + 1))
                    {
                        _showAllToggle.interactable = false;
                        _showAllText.text += " " + TextManager.GetText("MODULE2_INDICATORS_SHOWALL_NONREC", highlighter: _showAllText.GetComponent<CustomHighlight>()?.Style);
                        return;
                    }
                }
            }
        }
        else
        {
            _showAllText.text = TextManager.GetText("MODULE2_INDICATORS_SHOWALL_OFF", highlighter: _showAllText.GetComponent<CustomHighlight>()?.Style);
        }
        // Reached when show-all is off, or when it is on with no selected non-recommended
        // indicator.
        _showAllToggle.interactable = true;
    }

    public void OnIndicatorToggleChanged(int index)
    {
        int group = 0;
        // Converts a flat position into group and indicator by subtracting group sizes. With sizes
        // {3, 4}, index 5 becomes indicator 2 of group 1 and is stored as group 2, indicator 3.
        int indicator = index;
        while (indicator >= DataManager.INDICATORS_COUNT[group])
            indicator -= DataManager.INDICATORS_COUNT[group++];
        DataManager.Instance.SetM2Indicator(group + 1, indicator + 1, _indicatorsToggles[index].isOn);

        UpdatePageButtons();
        UpdateShowAllToggle();
    }

    public override void OnNextButtonPressed()
    {
        switch(CurrentPage)
        {
            // Forward order is objectives, guidance, indicators, themes, then review; finishing
            // the review completes the module and opens module 3.
            case "MODULE2_OBJECTIVES":
                GoToPage("MODULE2_GUIDANCE");
                break;
            case "MODULE2_GUIDANCE":
                GoToPage("MODULE2_INDICATORS");
                break;
            case "MODULE2_INDICATORS":
                GoToPage("MODULE2_THEMES");
                break;
            case "MODULE2_THEMES":
                GoToPage("MODULE2_REVIEW");
                break;
            case "MODULE2_REVIEW":
                UIManager.Instance.SetModuleCompleted(MODULE);
                UIManager.Instance.ChangeModule(MODULE + 1, false);
                break;
            default:
                // Resumes at the indicators page until progress reaches the review.
                if (DataManager.Instance.GetModuleProgress(MODULE) < MAX_PROGRESS)
                    GoToPage("MODULE2_INDICATORS");
                else
                    GoToPage(MAX_PROGRESS);
                break;
        }
    }

    public override void OnBackButtonPressed()
    {
        if (_currentPage > 0)
        {
            // From the indicators page, back goes to guidance; from any other page after the
            // first, it goes to the indicators page. From the first page it leaves for the
            // VIDEO_STEP_2 link.
            if (CurrentPage == "MODULE2_INDICATORS")
                GoToPage("MODULE2_GUIDANCE");
            else
                GoToPage("MODULE2_INDICATORS");
        }
        else
            UIManager.Instance.GoToLink("VIDEO_STEP_2");
    }
}
